/*
 * Error codes for activation results, numbered explicitly from 0 to 10. None = 0 is what an unset
 * ActivationData.Error reads as, so existing numbers should keep their values when codes are
 * added.
 */
namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// 激活错误类型
    /// </summary>
    public enum ActivationErrors
    {
        #region 空
        None = 0,
        #endregion

        #region Http错误
        HttpError = 1,
        #endregion

        #region 错误的KEY
        WrongKey = 2,
        #endregion

        #region 系统错误
        SystemException = 3,
        #endregion

        #region KEY已经被使用过
        KeyUsed = 4,
        #endregion

        #region 终生版KEY
        LifeTimeKeyExpired = 5,
        #endregion

        #region 到期时间，需要重新激活
        Beyond365DaysAfter = 6,
        #endregion

        #region 按正常的月份来，在一个月以内，但是使用我填写的天数，是在超时
        Beyond31DaysAfter = 7,
        #endregion

        /// <summary>
        /// Codes 8 to 10 carry no region notes; 9 and 10 differ only in the SingleMac versus PerMac
        /// suffix.
        /// </summary>
        ActiveFailedCardSuspended = 8,
        ActiveFailed_ThreeYearLimits_SingleMac = 9,
        ActiveFailed_ThreeYearLimits_PerMac = 10,
    }
}
