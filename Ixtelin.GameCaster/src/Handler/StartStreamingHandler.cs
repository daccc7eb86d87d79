/*
 * Handles "StartStreaming". It resolves the game window for the pid and reads an optional platform
 * parameter and a trigger type from the same payload. It then starts streaming through FPSService
 * and returns the outcome with the current account's share link. A game with no window name fails
 * with StartStreamingResult.Failure before the payload is read.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.StreamingWrappers;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class StartStreamingHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "StartStreaming";
            }
        }
        #endregion

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            XsplitGame xsplitGame = await SingletonBase<XSplitGameCasterEx>.Instance.GetXsplitGame(pid);

            if (xsplitGame == null || string.IsNullOrEmpty(xsplitGame.wndname))
            {
                return new HandleResult(false, StartStreamingResult.Failure);
            }

            object parameter = null;
            // The payload is first tried as a YoutubeBroadcastEvent. An empty payload, or an
            // exception during deserialization, leaves parameter null.
            try
            {
                if (!string.IsNullOrEmpty(json))
                {
                    parameter = JsonHelper.JsonDeserialize<StreamingWrappers.YoutubeBroadcastEvent>(json);
                }
            }
            catch (Exception)
            { }
            var acount = FPSConfigManager.GetSelectedStreamingAccount();
            if (parameter == default(object))
            {
                // Without a parameter, streaming only goes ahead when an account is selected and
                // it is not a Youtube one. A Youtube start therefore needs broadcast event data in
                // the payload.
                if (acount == null || acount.Platform == StreamingPlatform.Youtube)
                {
                    return new HandleResult(false, null);
                }
            }
            TriggerType triggerType = TriggerType.CORTEX;
            // The payload is reread as a TriggerType only when no broadcast event was parsed;
            // otherwise the trigger stays CORTEX.
            if (parameter == default(object))
            {
                triggerType = await JsonHelper.JsonDeserializeAsync<TriggerType>(json);
            }

            var startRet = await SingletonBase<FPSService>.Instance.StartStreamingAsync(xsplitGame, parameter, triggerType);
            // Streaming also counts as success, so a start request while already live reports
            // success.
            bool success = startRet == StartStreamingResult.Success || startRet == StartStreamingResult.Streaming;

            //get share stream link
            string shareLink = null;
            var shareAcc = SingletonBase<FPSService>.Instance.CurrentStreamingAccount;
            if (shareAcc != default(StreamingAccount))
            {
                shareLink = shareAcc.ShareLink;
            }
            var returnObj = new StartStreamingResultObj();
            // A null or whitespace-only share link is sent as null.
            returnObj.LiveLink = string.IsNullOrWhiteSpace(shareLink) ? null : shareLink;
            returnObj.Result = startRet;
            returnObj.Parameter = parameter;
            return new HandleResult(success, returnObj);
        }
    }
}
