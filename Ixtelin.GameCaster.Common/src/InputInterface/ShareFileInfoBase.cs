namespace Ixtelin.GameCaster.Common.InputInterface
{
    /// <summary>
    /// The setters are internal, so only this assembly can update the progress fields; other code
    /// only reads them.
    /// </summary>
    public class ShareFileInfoBase
    {
        public string ErrorMessage { get; internal set; }
        public string FullPath { get; internal set; }
        public long ProgressTotalBytes { get; internal set; }
        public long TotalBytes { get; internal set; }
        public long TransferredBytes { get; internal set; }
    }
}
