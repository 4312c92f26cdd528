// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class PartitionInfo
    {
        public void InitLetter() { }
        public bool IsAvailable { get; set; }
        public string Letter { get; set; }
        public string GetLetterPath() { throw new NotImplementedException(); }
    }
}
