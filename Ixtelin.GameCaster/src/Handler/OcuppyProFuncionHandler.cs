/*
 * Passes a driver-installed flag, parsed from the payload, to FPSService.InGameOcuppyProFuncion
 * and returns null.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class OcuppyProFuncionHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "OcuppyProFuncion";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool driverInstalled = false;
            // The TryParse result is ignored. A payload that is not "true" or "false" leaves
            // driverInstalled false, and the call still happens with false.
            bool.TryParse(json, out driverInstalled);
            await FPSService.Instance.InGameOcuppyProFuncion(driverInstalled);
            return null;
        }
    }
}
