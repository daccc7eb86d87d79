namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// 截图结果
    /// </summary>
    public enum CaptureResult : int
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 失败
        /// </summary>
        Failure = 1,
        /// <summary>
        /// 正在截图
        /// </summary>
        Busy = 2,

        /// <summary>
        /// Values 3 and 4 are explicit, so results can be compared numerically with native codes.
        /// </summary>
        NoEncoder = 3,

        DriveNotExist = 4
    }
}
