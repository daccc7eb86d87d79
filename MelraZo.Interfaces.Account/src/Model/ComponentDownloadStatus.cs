namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Success and Failed are terminal states.
    /// </summary>
    public enum ComponentDownloadStatus
    {
        /// <summary>
        /// 正在下载
        /// </summary>
        Downloading,

        /// <summary>
        /// 下载成功
        /// </summary>
        Success,

        /// <summary>
        /// 下载失败
        /// </summary>
        Failed,
    }
}
