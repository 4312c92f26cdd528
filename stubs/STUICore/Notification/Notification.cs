// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Notification
{
    public class Notification
    {
        public DateTime CreationDate { get; set; }
        public CriticalityEnum Criticality { get; set; }
        public NotificationType Type { get; set; }
    }
}
