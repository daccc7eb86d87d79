namespace MelraZo.Common.Common
{
    /// <summary>
    /// Which system notifications may pop up: all of them (Enabled), those about ZSilver rewards,
    /// and those about launched games. Every kind is on until the user turns it off.
    /// </summary>
    public class SystemNotificationSettings
    {
        public bool Enabled { get; set; } = true;

        public bool ZSilverRelatedEnabled { get; set; } = true;

        public bool GameLaunchRelatedEnabled { get; set; } = true;
    }
}
