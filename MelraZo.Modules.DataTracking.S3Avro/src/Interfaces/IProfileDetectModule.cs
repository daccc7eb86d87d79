/*
 * Tracking contract that reports the shared user profile model once at init and again on change.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IProfileDetectModule : IDetectModule
    {
        void Init(MelraZo.Interfaces.Account.Model.UserProfile profile);
        void Change(MelraZo.Interfaces.Account.Model.UserProfile profile);
    }
}
