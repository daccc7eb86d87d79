namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Icon shown on a tray toast.
    /// </summary>
    public enum IxtelinSystrayNotificationIcons
    {
        /// <summary>
        /// 无Icon
        /// </summary>
        None,
        /// <summary>
        /// Info
        /// </summary>
        Info,
        /// <summary>
        /// 警告
        /// </summary>
        Warning,
        /// <summary>
        /// 错误
        /// </summary>
        Error,
    }
}
