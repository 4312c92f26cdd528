// Working replacement for the product's DsProtectionIndex library, which is not available (DsProtectionIndex.ProtectionIndexItems): written from what the program calls.
using System;
using STUICore.Core;

namespace DsProtectionIndex.ProtectionIndexItems
{
    // The cloud backup account activated on this machine.
    public class CloudActivationProtectionIndeItem : ProtectionIndexItem
    {
        public CloudActivationProtectionIndeItem(int availablePoint, Func<bool> isAvailable, Func<double> completion)
            : base(ProtectionIndexType.CloudActivation, availablePoint, isAvailable, completion)
        {
        }
    }
}
