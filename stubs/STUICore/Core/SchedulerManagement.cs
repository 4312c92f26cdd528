// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml.Linq;
    using STUICore.Backup.Common;

    /// <summary>
    /// Schedule of the system backups, kept in Scheduler.xml in the data folder, and the next-date rules of every schedule.
    /// Week days are 1 (Monday) to 7 (Sunday), as the schedule screens list them (IDS_BKP_084..090); month days 1 to 28.
    /// </summary>
    public static class SchedulerManagement
    {
        public static string FilePath
        {
            get { return DataFolder.Combine("Scheduler.xml"); }
        }

        /// <summary>
        /// The saved schedule with its next date, null when none was saved
        /// </summary>
        public static SchedulerInfo LoadSchedulerInfo()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }

            var root = XDocument.Load(FilePath).Root;
            var info = new SchedulerInfo
            {
                Type = (ScheduleType)Enum.Parse(typeof(ScheduleType), (string)root.Element("Type")),
                Day = (int)root.Element("Day"),
                Time = (DateTime)root.Element("Time"),
                Last = (DateTime)root.Element("Last"),
            };
            info.Next = GetNextDate(info, DateTime.Now);
            return info;
        }

        public static void SaveSchedulerInfo(SchedulerInfo info)
        {
            new XElement(
                "Scheduler",
                new XElement("Type", info.Type.ToString()),
                new XElement("Day", info.Day),
                new XElement("Time", info.Time),
                new XElement("Last", info.Last)).Save(FilePath);
        }

        public static void UpdateLastBackupDate(DateTime date)
        {
            var info = LoadSchedulerInfo() ?? new SchedulerInfo { Type = ScheduleType.None };
            info.Last = date;
            SaveSchedulerInfo(info);
        }

        /// <summary>
        /// First date after now at the schedule's hour and minute that the schedule's type and day allow
        /// (DateTime.MinValue when nothing is scheduled)
        /// </summary>
        public static DateTime GetNextDate(SchedulerInfo info, DateTime now)
        {
            if (info == null)
            {
                return DateTime.MinValue;
            }

            var next = now.Date.AddHours(info.Time.Hour).AddMinutes(info.Time.Minute);
            switch (info.Type)
            {
                case ScheduleType.OneTime:
                    return info.Time > now ? info.Time : DateTime.MinValue;
                case ScheduleType.Daily:
                    return next > now ? next : next.AddDays(1);
                case ScheduleType.Weekly:
                    // Day: 1 Monday ... 7 Sunday, as the schedule screens list them
                    next = next.AddDays(((info.Day % 7) - (int)now.DayOfWeek + 7) % 7);
                    return next > now ? next : next.AddDays(7);
                case ScheduleType.AtEvery2Weeks:
                    if (info.Last == DateTime.MinValue)
                    {
                        return next > now ? next : next.AddDays(1);
                    }

                    next = info.Last.Date.AddHours(info.Time.Hour).AddMinutes(info.Time.Minute).AddDays(14);
                    while (next <= now)
                    {
                        next = next.AddDays(14);
                    }

                    return next;
                case ScheduleType.Monthly:
                    var day = Math.Max(1, Math.Min(28, info.Day));
                    next = new DateTime(now.Year, now.Month, day, info.Time.Hour, info.Time.Minute, 0);
                    return next > now ? next : next.AddMonths(1);
                default:
                    return DateTime.MinValue;
            }
        }
    }
}
