/*
 * Handles "StreamLogin" by reading a StreamingPlatform from the payload and awaiting
 * FPSService.LoginStreamingPlatformAsync for it.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class StreamLogin : IHandler
    {
        #region Properties

        public bool IsBusy { get; set; }

        public string Command
        {
            get
            {
                return "StreamLogin";
            }
        }

        public async Task<Ixtelin.GameCaster.Models.HandleResult> ExecuteAsync(int pid, string json)
        {
            IsBusy = true;
            StreamingPlatform platform = await JsonHelper.JsonDeserializeAsync<StreamingPlatform>(json);
            var loginRet = await SingletonBase<FPSService>.Instance.LoginStreamingPlatformAsync(platform);
            IsBusy = false;
            // The success flag is always true; the login call's own result is the data the caller
            // must inspect.
            return new HandleResult(true, loginRet);
        }
        #endregion
    }
}
