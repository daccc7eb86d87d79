/*
 * Turns chat on or off for the selected streaming account, based on a "true"/"false" request
 * string. Turning it on needs a pro activation, a streaming wrapper and an account that passes
 * validation; then the wrapper's chat is started with the platform's cached info. Turning it off
 * closes chat on the wrapper if there is one. The account name is returned with success.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.StreamingWrappers;
using Ixtelin.GameCaster.Common.Stream;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetChatAvailableHandler : BaseHandler
    {
        public override string Command { get { return "SetChatAvailable"; } }
        /// <summary>
        /// Keeps its value between calls: it is only overwritten when the selected account is on
        /// Twitch or Picarto, so other platforms return whatever was stored before, or null.
        /// </summary>
        string userName;

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isShowChat;
            if (!bool.TryParse(json, out isShowChat))
            {
                return new HandleResult(false, null);
            }

            var wrapper = FPSService.Instance.GetSelectedAccountStreamingWrapper();
            var selectedAccount = FPSConfigManager.GetSelectedStreamingAccount();
            if (selectedAccount != null)
            {
                if (selectedAccount.Platform == StreamingPlatform.Twitch || selectedAccount.Platform == StreamingPlatform.Picarto)
                    userName = selectedAccount.Name;
            }
            if (isShowChat)
            {
                var activationInfo = await FPSService.Instance.GetActivationInfo();
                if (activationInfo.IsPro && wrapper != null)
                {
                    // An account that fails validation ends with a failed result before chat is
                    // started.
                    var accountInfoValid = await StreamManager.Instance.IsAccountValid(selectedAccount.Platform, selectedAccount.Info);
                    if (!accountInfoValid.Result)
                        return new HandleResult(false, null);

                    var result = await wrapper.InitChatAsync(StreamManager.Instance.GetCacheInfo(selectedAccount.Platform));
                    return new HandleResult(result, userName);
                }
            }
            else
            {
                if (wrapper != null)
                    await wrapper.CloseChatAsync();
                return new HandleResult(true, userName);
            }

            // Reached when chat is requested but the activation is not pro or no wrapper exists.
            return new HandleResult(false, null);
        }
    }
}
