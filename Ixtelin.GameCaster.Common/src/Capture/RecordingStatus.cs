/*
 * Two recording states: Started is 0 and Stopped is 1.
 */
namespace Ixtelin.GameCaster.Common.Capture
{
    public enum RecordingStatus
    {
        Started = 0,
        Stopped
    }
}
