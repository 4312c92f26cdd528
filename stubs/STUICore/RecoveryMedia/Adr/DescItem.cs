using System.Collections.Generic;

namespace STUICore.RecoveryMedia.Adr
{
    // An application or driver of the recovery partition (its folder name) and the times it was archived to media.
    public class DescItem
    {
        public DescItem()
        {
            this.ArchivingEvents = new List<ArchivingEvent>();
        }

        public string Desc { get; set; }

        public bool Deleted { get; set; }

        public List<ArchivingEvent> ArchivingEvents { get; set; }
    }
}
