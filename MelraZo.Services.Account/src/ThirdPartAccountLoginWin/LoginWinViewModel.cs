/*
 * Keeps an RTMP address and stream key for a streaming-site dialog, with a new instance made for
 * each import, and lets the view end its hosting dialog by calling Close.
 */
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;

namespace MelraZo.Services.Account.ThirdPartAccountLoginWin
{
    /// <summary>
    /// Data of the streaming-site login dialogs. Close ends the dialog that hosts the view.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LoginWinViewModel : DialogBase
    {
        private string _rtmpURL;
        private string _streamKey;

        public string RtmpURL
        {
            get { return _rtmpURL; }
            set { SetProperty(ref _rtmpURL, value); }
        }

        public string StreamKey
        {
            get { return _streamKey; }
            set { SetProperty(ref _streamKey, value); }
        }

        public void Close()
        {
            // FinishInteraction may be unset, and then Close does nothing.
            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }
    }
}
