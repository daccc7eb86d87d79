namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Progress report raised through IShareClient.ShareProgressChanged.
    /// </summary>
    public class ShareProgress
    {
        public double TotalBytes { get; set; }
        public double TransferedBytes { get; set; }
        public int Percentage { get; set; }
    }
}
