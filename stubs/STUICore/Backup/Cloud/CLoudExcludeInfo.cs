// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.Cloud
{
    public class CLoudExcludeInfo
    {
        public void SaveInfo(CloudProfileInfo a0) { }
        public List<string> ListExcludedExtensions { get; set; }
        public static CLoudExcludeInfo GetExcludeInfo() { throw new NotImplementedException(); }
    }
}
