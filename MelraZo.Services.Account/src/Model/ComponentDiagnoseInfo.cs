using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Services.Account.Model
{
    /// <summary>
    /// One entry of the component dependency list: where to get the file and how to check it.
    /// DownloadFileType is "BZ2", "ZIP", "Encrypt" or empty (plain file).
    /// </summary>
    public class ComponentDiagnoseInfo
    {
        public string Name { get; set; }
        public string MD5 { get; set; }
        public string Version { get; set; }
        public string DownloadUri { get; set; }
        public string FileDir { get; set; }
        public string DownloadFileType { get; set; }
        public ComponentTypes Type { get; set; }
    }
}
