/*
 * Enumerates the sources stored in GamecasterOperationInfo.Trigger for an operation.
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    public enum GamecasterEventTrigger
    {
        Hotkey,
        InGame,
        MainUI,
        SystemNotification,
        GameExit,
        Unexplained,
        Webcam
    }
}
