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
