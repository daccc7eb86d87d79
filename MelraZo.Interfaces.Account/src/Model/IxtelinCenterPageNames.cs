namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Values start at 1, and 0 is not a valid page.
    /// </summary>
    public enum IxtelinCenterPageNames
    {
        /// <summary>
        /// 个人信息的展示及填写页面
        /// </summary>
        Profile = 1,
        /// <summary>
        /// 个人信息的编辑页面
        /// </summary>
        Profile_Edit = 2,
        /// <summary>
        /// 账号链接页面
        /// </summary>
        Account = 3,
        /// <summary>
        /// 更新信息页面
        /// </summary>
        Updates = 4,
        /// <summary>
        /// 反馈页面
        /// </summary>
        Feedback = 5,
        ChangePassword = 6,
    }
}
