using System;

namespace STUICore.RecoveryMedia.Adr
{
    // One archiving of an application or driver to a medium.
    public class ArchivingEvent
    {
        public DateTime Date { get; set; }
    }
}
