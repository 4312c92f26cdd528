// Working replacement for the product's DsProtectionIndex library, which is not available (DsProtectionIndex): written from what the program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using DsProtectionIndex.Core;
using DsProtectionIndex.ProtectionIndexItems;

namespace DsProtectionIndex
{
    // The protection score of the machine: the points earned by its protection items (at most 100).
    public class ProtectionIndex
    {
        private static readonly ProtectionIndex Instance = new ProtectionIndex();

        public static ICollection<ProtectionIndexItem> ProtectionIndexItems { get; internal set; }

        public int Index { get; private set; }

        public static ProtectionIndex GetInstance()
        {
            return Instance;
        }

        public void UpdateIndex()
        {
            this.Refresh(typeof(ProtectionIndexItem));
        }

        // Refreshes the items of the given kind, then the score.
        public void Refresh(Type itemType)
        {
            lock (Instance)
            {
                if (ProtectionIndexItems == null)
                {
                    ProtectionIndexHelper.InitiliazeItems();
                }

                foreach (var item in ProtectionIndexItems.Where(itemType.IsInstanceOfType))
                {
                    item.Refresh();
                }

                this.Index = ProtectionIndexItems.Sum(i => i.Point);
            }
        }
    }
}
