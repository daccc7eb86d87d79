/*
 * Describes one media file to share: the target platform, file name, full path, title, description
 * and file type.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Models.InGame
{
    class ShareMediaItem
    {
        public SharePlatform Platform { get; set; }
        public string FileName { get; set; }
        public string FullPath { get; set; }
        public string Title { get; set; }
        public string Descrption { get; set; }

        public ShareFileType FileType { get; set; }
    }
}
