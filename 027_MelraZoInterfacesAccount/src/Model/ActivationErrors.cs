namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// 激活错误类型
    /// </summary>
    public enum ActivationErrors
    {
        #region 空
        /// <summary>
        /// Numeric values are fixed and may be persisted or sent, so they must not be renumbered.
        /// </summary>
        None = 0,
        #endregion

        #region Http错误
        Http = 1,
        #endregion

        #region 错误的KEY
        WrongKey = 2,
        #endregion

        #region 系统错误
        System = 3,
        #endregion

        #region KEY已经被使用过
        UsedKey = 4,
        #endregion

        #region 终生版KEY
        LifeTimeKey = 5,
        #endregion

        #region 到期时间，需要重新激活
        BeyondTime = 6,
        #endregion

        #region 按正常的月份来，在一个月以内，但是使用我填写的天数，是在超时
        BeyondTimeMonth = 7,
        #endregion
    }
}
