/*
 * Handles "ShareMedia". The JSON payload is deserialized into a ShareMediaItem and passed to
 * FPSService.ShareMediaAsync, and the tuple it returns becomes the HandleResult. If the item comes
 * back null, the handler returns null without attempting to share.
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

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class ShareMediaHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "ShareMedia";
            }
        }
        #endregion
        #region Method

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var shareItem = JsonHelper.JsonDeserialize<Models.InGame.ShareMediaItem>(json);
            if (shareItem == null)
                return null;

            // Item1 becomes the success flag. A non-null Item2 is turned into a string URL and
            // wrapped in a ShareLoginUrl together with the item's platform. When Item2 is null, no
            // payload is returned.
            var loginResult = await SingletonBase<FPSService>.Instance.ShareMediaAsync(shareItem);

            var resultObj = loginResult.Item2 == null ? null : new Models.InGame.ShareLoginUrl()
            {
                Url = loginResult.Item2.ToString(),
                Platform = shareItem.Platform
            };
            return new HandleResult(loginResult.Item1, resultObj);
        }

        #endregion
    }
}
