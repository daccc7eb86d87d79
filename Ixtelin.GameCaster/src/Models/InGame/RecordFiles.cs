/*
 * Lists file names in one directory for a media type, together with a separately stored total
 * count.
 */
using System.Collections.Generic;

namespace Ixtelin.GameCaster.Models.InGame
{
    class RecordFiles
    {     
        public string DirectoryPath { get; set; }

        public List<string> FileNames { get; set; }

        public MediaTypes MediaTypes { get; set; }

        public int TotalCount { get; set; }
    }
}
