// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public class DescItem
    {
        public List<ArchivingEvent> ArchivingEvents { get; set; }
        public string Desc { get; set; }
    }
}
