// Working replacement for the product's DsProtectionIndex library, which is not available (DsProtectionIndex.ProtectionIndexItems): written from what the program calls.
using System;
using STUICore.Core;

namespace DsProtectionIndex.ProtectionIndexItems
{
    // A recovery media item (factory recovery media, Windows reinstallation media, applications and drivers archive).
    public class RmcProtectionIndexItem : ProtectionIndexItem
    {
        public RmcProtectionIndexItem(ProtectionIndexType type, int availablePoint, Func<bool> isAvailable, Func<double> completion)
            : base(type, availablePoint, isAvailable, completion)
        {
        }
    }
}
