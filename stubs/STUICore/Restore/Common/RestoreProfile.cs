// Working replacement for the product's STUICore library, which is not available (STUICore.Restore.Common): written from what the program calls.
using System.Collections.Generic;
using STUICore.Core;

namespace STUICore.Restore.Common
{
    // What the user chose to restore from the data backup, and where to.
    public class RestoreProfile
    {
        public RestoreProfile()
        {
            this.ListFiles = new List<object>();
        }

        public string DestinationFolder { get; set; }

        public bool IsAudio { get; set; }

        public bool IsDocument { get; set; }

        public bool IsEmail { get; set; }

        public bool IsFinancial { get; set; }

        public bool IsPicture { get; set; }

        public bool IsVideo { get; set; }

        public List<object> ListFiles { get; set; }

        public string ProfileFilePath
        {
            get { return DataFolder.Combine("Profiles", "Restore.xml"); }
        }
    }
}
