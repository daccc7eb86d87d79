namespace Ixtelin.GameCaster.Models.InGame
{
    /// <summary>
    /// Progress of one share operation: bytes processed so far out of the total, a completion flag
    /// and any error text.
    /// </summary>
    class ShareProcessInfo
    {
        public bool IsCompleted { get; set; }

        public string FullPath { get; set; }

        public long TotalBytes { get; set; }

        public long ProgressTotalBytes { get; set; }

        public string ErrorMessage { get; set; }
    }
}
