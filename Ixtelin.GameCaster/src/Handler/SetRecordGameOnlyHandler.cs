/*
 * Sets whether only the game is captured, from a "true"/"false" string, and reports success for
 * every input.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetRecordGameOnlyHandler : BaseHandler
    {
        public override string Command { get { return "SetRecordGameOnly"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool isRecordGameOnly = false;
            if (!string.IsNullOrEmpty(json))
            {
                // Both sides are lower-cased, so "TRUE" enables it and any other text, null or
                // empty disables it.
                isRecordGameOnly = bool.TrueString.ToLower() == json.ToLower();
            }

            FPSConfigManager.AllConfig.CommonConfig.OnlyCaptureGame = isRecordGameOnly;
            return new HandleResult(true, null);
        }

    }
}
