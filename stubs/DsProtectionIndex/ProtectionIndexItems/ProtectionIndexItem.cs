// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows;
using STUICore.Core;

namespace DsProtectionIndex.ProtectionIndexItems
{
    public class ProtectionIndexItem
    {
        public object AvailablePoint { get; set; }
        public bool IsAvailable { get; set; }
        public object Point { get; set; }
        public ProtectionIndexType Type { get; set; }
    }
}
