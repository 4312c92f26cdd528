// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using DsProtectionIndex.ProtectionIndexItems;

namespace DsProtectionIndex
{
    public class ProtectionIndex
    {
        public void Refresh(Type a0) { }
        public void UpdateIndex() { }
        public int Index { get; set; }
        public static ProtectionIndex GetInstance() { throw new NotImplementedException(); }
        public static ICollection<ProtectionIndexItem> ProtectionIndexItems { get; set; }
    }
}
