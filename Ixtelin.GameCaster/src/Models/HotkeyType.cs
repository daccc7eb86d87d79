/*
 * Hotkey kinds, numbered by declaration order from Screenshot (0) to BRB (13).
 */
namespace Ixtelin.GameCaster.Models
{
    public enum HotkeyType
    {
        Screenshot,
        VideoCapture,
        ClickableOverlay,
        Mic,
        SystemAudio,
        PushToTalk,
        Annotation,
        FPS,
        Overlay,
        Chat,
        Streaming,
        Webcam,
        Commercial,
        BRB
    }
}
