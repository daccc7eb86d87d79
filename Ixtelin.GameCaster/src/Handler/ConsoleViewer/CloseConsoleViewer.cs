/*
 * Answers the CloseConsoleViewer command by awaiting the FPSService singleton's close call.
 * Neither the process id nor the payload is read.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using System.Net.Http;

namespace Ixtelin.GameCaster.Handler.ConsoleViewer
{
    /// <summary>
    /// The MEF Export attribute makes this class available as an IHandler part.
    /// </summary>
    [Export(typeof(IHandler))]
    class CloseConsoleViewer : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "CloseConsoleViewer";
            }
        }

        protected override async Task<Ixtelin.GameCaster.Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Passes false to the service's close call. This handler returns null whatever
            // happens.
            await SingletonBase<FPSService>.Instance.CloseConsoleViewerAsync(false);
            // Null comes back only after the close call completes. An exception from that call
            // faults the returned task instead.
            return null;
        }
        #endregion
    }
}
