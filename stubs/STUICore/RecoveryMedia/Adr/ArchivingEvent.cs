// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
using System;

namespace STUICore.RecoveryMedia.Adr
{
    // One archiving of an application or driver to a medium.
    public class ArchivingEvent
    {
        public DateTime Date { get; set; }
    }
}
