/*
 * Describes one chunk (Index out of TotalCount) and the whole file it belongs to; FileSize is an
 * int, so it cannot exceed int.MaxValue.
 */
using System;
using System.Web;

namespace DorvoMex.Models
{
    public class ChunkMetadata  
    {
        public int Index { get; set; }
        public int TotalCount { get; set; }
        public int FileSize { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileGuid { get; set; }
    }
}
