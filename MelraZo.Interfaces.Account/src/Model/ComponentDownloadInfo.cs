namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Payload of ComponentDownlaodInfoChangedEvent. DownloadProgress is a percentage.
    /// </summary>
    public class ComponentDownloadInfo
    {
        /// <summary>
        /// 组件类型
        /// </summary>
        public ComponentTypes ComponentType { get; set; }

        /// <summary>
        /// 下载状态
        /// </summary>
        public ComponentDownloadStatus Status { get; set; }

        /// <summary>
        /// 下载百分比
        /// </summary>
        public int DownloadProgress { get; set; }
    }
}
