// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.Cdp
{
    public class CdpExcludeInfo
    {
        public CdpExcludeInfo() { }
        public void SaveInfo() { }
        public bool ExcludeByExtension { get; set; }
        public bool ExcludeDocuments { get; set; }
        public bool ExcludeEmails { get; set; }
        public bool ExcludeFinancial { get; set; }
        public bool ExcludeMovies { get; set; }
        public bool ExcludeMusic { get; set; }
        public bool ExcludePictures { get; set; }
        public List<string> ListExcludedExtensions { get; set; }
        public static CdpExcludeInfo GetExcludeInfo() { throw new NotImplementedException(); }
    }
}
