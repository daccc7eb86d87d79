/*
 * In-game shortcut actions, numbered by declaration order from ShowHideOverlay (0) to
 * ClickableOverlay (15). Inserting or moving a member shifts the value of every member after it.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    public enum ShortcutKeyType
    {
        ShowHideOverlay,
        ShowHideCursor,
        ShowHideWebcam,
        ShowHideAnnotation,
        ShowHideFps,
        ShowHideTwitchChat,
        ShowHideTwitchCommercial,
        StartTalk,
        StopTalk,
        OpenCloseMic,
        OpenCloseSystemAudio,
        StartStopVideoCapture,
        StartStopStreaming,
        CaptureImage,
        ShowHideBRB,
        ClickableOverlay
    }
}
