// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.Indexer
{
    public class IndexerHandler
    {
        public IndexerHandler() { }
        public object DeleteFullSystemBackup(string a0) { throw new NotImplementedException(); }
        public void IndexDataBackup(string a0) { }
        public void IndexFullSystemBackup(object a0) { }
        public void MergeFullSystemBackup() { }
        public void MoveFullSystemBackup(object a0, object a1) { }
        public Action<ErrorCode> IndexingDoneHandler { get; set; }
        public Action<int> IndexingProgressHandler { get; set; }
    }
}
