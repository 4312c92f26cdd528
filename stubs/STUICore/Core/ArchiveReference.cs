// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
using System;

namespace STUICore.Core
{
    public class ArchiveReference
    {
        public DateTime ArchiveDate { get; set; }

        public string ArchiveDescription { get; set; }

        public string ArchiveFolderPath { get; set; }

        public bool? IsSelected { get; set; }

        public string SourceVolumeRoot { get; set; }
    }
}
