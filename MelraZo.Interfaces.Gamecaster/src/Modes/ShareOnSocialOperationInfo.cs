/*
 * Payload of ShareOnSocialEvent; UploadingObject fills Platform from SharePlatform.ToString().
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    public class ShareOnSocialOperationInfo
    {
        public bool IsVideo { get; set; }

        public string Platform { get; set; }

        public string GameName { get; set; }
    }
}
