// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
using System.Collections.Generic;

namespace STUICore.RecoveryMedia.Adr
{
    // An application, driver or utility of the recovery partition (its name and its folder under "ADR") and the times
    // it was archived to media.
    public class DescItem
    {
        public DescItem()
        {
            this.ArchivingEvents = new List<ArchivingEvent>();
        }

        public string Desc { get; set; }

        public string Folder { get; set; }

        public bool Deleted { get; set; }

        public List<ArchivingEvent> ArchivingEvents { get; set; }
    }
}
