// Working replacement for the product's DsProtectionIndex library, which is not available (DsProtectionIndex.ProtectionIndexItems): written from what the program calls.
using System;
using STUICore.Core;

namespace DsProtectionIndex.ProtectionIndexItems
{
    // One recommended protection: the points it gives once done, whether this machine offers it, and the points earned now
    // (its share done, from 0 to 1, times its points).
    public class ProtectionIndexItem
    {
        private readonly Func<bool> isAvailable;

        private readonly Func<double> completion;

        public ProtectionIndexItem(ProtectionIndexType type, int availablePoint, Func<bool> isAvailable, Func<double> completion)
        {
            this.Type = type;
            this.AvailablePoint = availablePoint;
            this.isAvailable = isAvailable;
            this.completion = completion;
        }

        public ProtectionIndexType Type { get; private set; }

        public int AvailablePoint { get; private set; }

        public int Point { get; private set; }

        public bool IsAvailable { get; private set; }

        public void Refresh()
        {
            this.IsAvailable = this.isAvailable();
            this.Point = this.IsAvailable ? (int)Math.Round(this.AvailablePoint * this.completion()) : 0;
        }
    }
}
