namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Notifications status
    /// </summary>
    public enum IxtelinNotificationStatuses
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 未读
        /// </summary>
        New = 1,

        /// <summary>
        /// 已读
        /// </summary>
        Read = 2,

        /// <summary>
        /// 置顶
        /// </summary>
        Pinned = 3,

        /// <summary>
        /// 已关闭
        /// </summary>
        Dismissed = 4,

        /// <summary>
        /// 已归类
        /// </summary>
        Classified = 5,

        /// <summary>
        /// 已过期
        /// </summary>
        Expired = 6,

        Tasked = 7,
    }
}
