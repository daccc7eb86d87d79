/*
 * Registers the console viewer. It stores the viewer's pid and window handles from the payload on
 * XSplitGameCasterEx and forwards both handles through FPSManagerWrapper. It then sets the
 * viewer's language through FPSService and returns null.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Native;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetConsoleViewerHandle : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetConsoleViewerHandle";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            Models.HandleResult result = null;
            // The payload is deserialized as dynamic, so Pid, ViewPortWnd and OutputWnd are read
            // by name with no compile-time check.
            dynamic d = JsonHelper.JsonDeserialize<dynamic>(json);
            string viewPortHandle = d.ViewPortWnd;
            string outputHanle = d.OutputWnd;
            XSplitGameCasterEx.Instance.ConsoleViewPid = d.Pid;
            XSplitGameCasterEx.Instance.ConsoleViewPortHandle = d.ViewPortWnd;
            XSplitGameCasterEx.Instance.ConsoleViewOutputWnd = outputHanle;
            // The message joins both handles with a semicolon, output handle first. For example,
            // OutputWnd "A" and ViewPortWnd "B" give "A;B".
            await FPSManagerWrapper.NotifyInGameAsync("ConsoleViewOutputWnd", $"{outputHanle};{viewPortHandle}");
            // The language is set only after the handles have been sent.
            await FPSService.Instance.SetConsoleViewerLanguage();
            return result;
        }
    }
}
