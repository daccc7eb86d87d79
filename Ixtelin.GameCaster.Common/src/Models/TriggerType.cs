/*
 * Action trigger sources, numbered Ingame 0 through Webcam 6.
 */
namespace Ixtelin.GameCaster.Common.Models
{
    public enum TriggerType
    {
        Ingame,
        Hotkey,
        Other,
        CORTEX,
        System,
        Duration,
        Webcam
    }
}
