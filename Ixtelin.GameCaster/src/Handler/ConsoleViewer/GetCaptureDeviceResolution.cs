/*
 * Serves GetCaptureDeviceResolution by awaiting the XSplitGameCasterEx singleton's resolution
 * query and wrapping its result. The pid and payload are unused.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler.ConsoleViewer
{
    [Export(typeof(IHandler))]
    class GetCaptureDeviceResolution : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "GetCaptureDeviceResolution";
            }
        }

        /// <summary>
        /// The constructor takes no parameters, so MEF can create the exported part without any
        /// imports.
        /// </summary>
        public GetCaptureDeviceResolution()
        {
        }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Always reports success. The resolution, or whatever the wrapper yields, goes back
            // unchanged as the payload.
            var ret = await SingletonBase<XSplitGameCasterEx>.Instance.GetCaptureDeviceResolution();
            return new HandleResult(true, ret);
        }
        #endregion
    }
}
