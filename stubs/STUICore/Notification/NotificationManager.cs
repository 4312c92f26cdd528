// Working replacement for the product's STUICore library, which is not available (STUICore.Notification): written from what the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using STUICore.ActivityLog;
using STUICore.Core;

namespace STUICore.Notification
{
    /// <summary>
    /// The notifications shown to the user, newest first, kept in the file Notifications.xml of the data
    /// folder until the user deletes them or they are older than MaxAgeDays.
    /// </summary>
    public class NotificationManager
    {
        public const string FileName = "Notifications.xml";

        public const int MaxAgeDays = 30;

        private static readonly NotificationManager instance = new NotificationManager();

        private static readonly object Sync = new object();

        /// <summary>
        /// The types that the backup, restore and cloud processes raise, shown as the notification of the screen.
        /// </summary>
        private static readonly Dictionary<NotificationType, NotificationType> ShownAs = new Dictionary<NotificationType, NotificationType>
        {
            { NotificationType.BACKUP_ERROR_DEVICE_FULL, NotificationType.BackupError },
            { NotificationType.RestoreFail, NotificationType.RestoreError },
            { NotificationType.RestoreFailed, NotificationType.RestoreError },
            { NotificationType.RestoreTargetMissing, NotificationType.RestoreError },
            { NotificationType.RestoreCanceled, NotificationType.RestoreError },
            { NotificationType.SERVER_STROAGE_IS_FULL, NotificationType.CloudFull },
            { NotificationType.SERVER_MAINTENANCE, NotificationType.CloudMaintenance },
        };

        private static readonly NotificationType[] Critical =
        {
            NotificationType.BackupError, NotificationType.RestoreError, NotificationType.CloudFull,
            NotificationType.AccountSuspended, NotificationType.UpdateFailed,
        };

        private static readonly NotificationType[] Informative =
        {
            NotificationType.Welcome, NotificationType.Overview, NotificationType.TipsTricks, NotificationType.HelpSupport,
            NotificationType.PremiumUpsell, NotificationType.CloudUpsell, NotificationType.CloudCreationSuccess,
            NotificationType.CloudProtectionAvailable,
        };

        public static NotificationManager Instance
        {
            get { return instance; }
        }

        public void AddNotif(NotificationType type)
        {
            type = Shown(type);
            lock (Sync)
            {
                var notifs = Load();
                notifs.Add(new Notification
                {
                    Type = type,
                    CreationDate = DateTime.Now,
                    Criticality = Critical.Contains(type) ? CriticalityEnum.High
                        : Informative.Contains(type) ? CriticalityEnum.Low : CriticalityEnum.Medium,
                });
                Save(notifs);
            }
        }

        public bool DeleteNotif(NotificationType type, DateTime creationDate)
        {
            lock (Sync)
            {
                var notifs = Load();
                var removed = notifs.RemoveAll(n => n.Type == type && n.CreationDate == creationDate) > 0;
                Save(notifs);
                return removed;
            }
        }

        public void EraseOldNotifs()
        {
            lock (Sync)
            {
                var notifs = Load();
                notifs.RemoveAll(n => n.CreationDate < DateTime.Now.AddDays(-MaxAgeDays));
                Save(notifs);
            }
        }

        public int GetNbNotif()
        {
            return this.GetNotifs().Count;
        }

        public List<Notification> GetNewNotifs()
        {
            return this.GetNotifs().Where(n => !n.IsViewed).ToList();
        }

        public List<Notification> GetNotifs()
        {
            lock (Sync)
            {
                return Load();
            }
        }

        public bool IsAlreadyNotif(NotificationType type)
        {
            type = Shown(type);
            return this.GetNotifs().Any(n => n.Type == type);
        }

        public void MarkAsViewed()
        {
            lock (Sync)
            {
                var notifs = Load();
                notifs.ForEach(n => n.IsViewed = true);
                Save(notifs);
            }
        }

        private static NotificationType Shown(NotificationType type)
        {
            NotificationType shown;
            return ShownAs.TryGetValue(type, out shown) ? shown : type;
        }

        private static List<Notification> Load()
        {
            var notifs = new List<Notification>();
            var path = DataFolder.Combine(FileName);
            if (File.Exists(path))
            {
                foreach (var element in XDocument.Load(path).Root.Elements("Notification"))
                {
                    var notif = new Notification();
                    RecordXml.Read(element, notif);
                    notifs.Add(notif);
                }
            }

            return notifs.OrderByDescending(n => n.CreationDate).ToList();
        }

        private static void Save(List<Notification> notifs)
        {
            new XElement("Notifications", notifs.Select(n => RecordXml.Write("Notification", n))).Save(DataFolder.Combine(FileName));
        }
    }
}
