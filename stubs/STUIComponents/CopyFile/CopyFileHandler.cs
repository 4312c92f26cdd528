// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Core;

namespace STUIComponents.CopyFile
{
    public class CopyFileHandler
    {
        public CopyFileHandler() { }
        public void CancelCopy() { }
        public void Cleanup(List<string> a0, string a1) { }
        public long GetTotalSize(List<string> a0, string a1) { throw new NotImplementedException(); }
        public void StartCopy(List<string> a0, string a1, string a2) { }
        public Action<CopyErrorCode> NotifyCopyEnd { get; set; }
        public Action<int, string> NotifyFileProgress { get; set; }
        public Action<int> NotifyOverallProgress { get; set; }
    }
}
