/*
 * Tracking contract recording each page change as a first-level and second-level page pair.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface INavigationBarDetectModule : IDetectModule
    {
        void PageChanged(string firstLevelPage, string secondLevelPage);
    }
}
