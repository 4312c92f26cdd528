// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace WCFComm
{
    public class CloudRestoreFilesInfo
    {
        public CloudRestoreFilesInfo() { }
        public object ComponentID { get; set; }
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public bool Success { get; set; }
        public ulong TotalSize { get; set; }
        public int nbFile { get; set; }
    }
}
