/*
 * Passes a game's activate or deactivate state and its pid to the service and, on activation,
 * returns the global object the service produces.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetGameActivateStateHandler : BaseHandler
    {
        public override string Command { get { return "SetGameActivateState"; } }

        /// <summary>
        /// Overrides ExecuteAsync itself, unlike the handlers here that override DoExecute or
        /// DoExecuteAsync.
        /// </summary>
        public async override Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            bool isActivate;
            // Unparseable input returns null before the service is called.
            if (!bool.TryParse(json, out isActivate))
                return null;

            GameCasterGlobalObject globalObject = await FPSService.Instance.SetGameActivateState(isActivate, pid);
            // Deactivation still calls the service but returns null instead of its object.
            if (isActivate)
                return new HandleResult(true, globalObject);
            else
                return null;
        }
    }
}
