namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// 开始推流结果
    /// </summary>
    public enum StartStreamingResult : int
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
        /// 正在推流
        /// </summary>
        Streaming = 2,
        /// <summary>
        /// Token过期
        /// </summary>
        TokenExpired = 3,
        /// <summary>
        /// 无推流编码器
        /// </summary>
        NoEncoder = 4,
    }
}
