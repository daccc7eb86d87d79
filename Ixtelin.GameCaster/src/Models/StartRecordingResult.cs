namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// 开始录制结果
    /// </summary>
    public enum StartRecordingResult : int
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
        /// 正在录制
        /// </summary>
        Recording = 2,

        /// <summary>
        /// 无录制编码器
        /// </summary>
        NoEncoder = 3,
    }
}
