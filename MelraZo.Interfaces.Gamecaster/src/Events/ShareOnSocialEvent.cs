/*
 * Prism pub/sub event carrying ShareOnSocialOperationInfo; UploadingObject.StartDownload publishes
 * it.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;
    using MelraZo.Interfaces.Gamecaster.Modes;

    public class ShareOnSocialEvent : PubSubEvent<ShareOnSocialOperationInfo>
    {
    }
}
