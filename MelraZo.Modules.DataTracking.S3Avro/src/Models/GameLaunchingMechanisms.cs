/*
 * Where a game launch started: in the software, the systray mini window, or externally.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameLaunchingMechanisms
    {
        Software,
        SystrayMiniWindow,
        Externally
    }
}
