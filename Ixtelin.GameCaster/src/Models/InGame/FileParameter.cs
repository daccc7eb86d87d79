/*
 * Selects one page of files of a media type by page index and page size.
 */
using System;

namespace Ixtelin.GameCaster.Models.InGame
{
    class FileParameter
    {
        public MediaTypes Type { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}
