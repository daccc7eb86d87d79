namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// 反馈类型
    /// </summary>
    public enum UserFeedbackCategories
    {
        /// <summary>
        /// Undefined, 0, is the default for a category that was never set.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// 一般
        /// </summary>
        General = 1,
        /// <summary>
        /// 特性请求
        /// </summary>
        FeatureRequest = 2,
        /// <summary>
        /// bug报告
        /// </summary>
        BugReport = 3,
        CrashReport = 4,
        ZsilverCategory = 5,
    }
}
