// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Notification
{
    public class NotificationManager
    {
        public void AddNotif(NotificationType a0) { }
        public bool DeleteNotif(NotificationType a0, DateTime a1) { throw new NotImplementedException(); }
        public void EraseOldNotifs() { }
        public int GetNbNotif() { throw new NotImplementedException(); }
        public List<Notification> GetNewNotifs() { throw new NotImplementedException(); }
        public List<Notification> GetNotifs() { throw new NotImplementedException(); }
        public bool IsAlreadyNotif(NotificationType a0) { throw new NotImplementedException(); }
        public void MarkAsViewed() { }
        public static NotificationManager Instance { get; set; }
    }
}
