// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
using System.Collections.Generic;
using System.Linq;

namespace STUICore.RecoveryMedia.Adr
{
    // The applications and drivers of the recovery partition and their archiving to media (kept in the data folder).
    public class AdrArchivingInfos
    {
        public AdrArchivingInfos()
        {
            this.Items = new List<DescItem>();
        }

        public List<DescItem> Items { get; set; }

        // Items archived as often as allowed: they are no longer burnt, only their disk space can be recovered.
        public List<DescItem> GetOverArchiveLimitItems()
        {
            return this.Items.Where(i => !i.Deleted && i.ArchivingEvents.Count >= AdrArchiveCountManagement.ArchiveLimit).ToList();
        }
    }
}
