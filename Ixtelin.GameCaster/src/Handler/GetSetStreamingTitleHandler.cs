/*
 * Reads, resets or sets the streaming title for the game run by the calling process. The game is
 * looked up by pid and the payload is deserialized to GameTitleInfo, whose ActionType picks the
 * branch. The result carries either FPSService's last title info or the caller's own info.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class GetSetStreamingTitleHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetSetStreamingTitle";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            var game = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            var info = JsonHelper.JsonDeserialize<GameTitleInfo>(json);
            // If the pid has no known game, or the payload does not deserialize, the command ends
            // with a null result.
            if(info==null || game==null)
            {
                return null;
            }
            if(info.ActionType== ActionType.Get || info.ActionType==ActionType.Reset)
            {
                // Reset first writes a title whose GameName and Status are both the game's window
                // name. It then falls through and reads the title back, exactly as Get does.
                if(info.ActionType== ActionType.Reset)
                {
                    var changeInfo = new GameTitleInfo { GameName = game.wndname, Status = game.wndname };
                    await FPSService.Instance.SetStreamingTitle(game.wndname, changeInfo);
                }
                info = FPSService.Instance.LastGameTitleInfo;
            }
            else if(info.ActionType==ActionType.Set)
            {
                await FPSService.Instance.SetStreamingTitle(game.wndname, info);
                // Only the console viewer process is told about the new game name, and only when
                // it is the caller.
                if(pid == XSplitGameCasterEx.Instance.ConsoleViewPid)
                {
                    await FPSService.Instance.NotifyConsoleViewer("ChangeTitle", info.GameName);
                }
            }
            // For any action type other than Get, Reset or Set, the payload info is returned
            // unchanged.
            return new Models.HandleResult(true,info);
        }
    }
}
