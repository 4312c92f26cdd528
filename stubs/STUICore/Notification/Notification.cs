// Working replacement for the product's STUICore library, which is not available (STUICore.Notification): written from what the program calls.
using System;

namespace STUICore.Notification
{
    public class Notification
    {
        public DateTime CreationDate { get; set; }

        public CriticalityEnum Criticality { get; set; }

        public NotificationType Type { get; set; }

        public bool IsViewed { get; set; }
    }
}
