// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Restore.Common
{
    public class RestoreProfile
    {
        public RestoreProfile() { }
        public string DestinationFolder { get; set; }
        public bool IsAudio { get; set; }
        public bool IsDocument { get; set; }
        public bool IsEmail { get; set; }
        public bool IsFinancial { get; set; }
        public bool IsPicture { get; set; }
        public bool IsVideo { get; set; }
        public List<object> ListFiles { get; set; }
        public string ProfileFilePath { get; set; }
    }
}
