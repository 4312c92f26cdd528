// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.DataBackup): the data backup profile, kept as PROFILE.xml in the Profiles folder of the data folder. Its name is also the
// backup folder's under the destination, which the archive browser of the restore side lists as "PROFILE*".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using STUICore.Backup.Common;
using STUICore.Core;
using STUICore.Pulse;

namespace STUICore.Backup.DataBackup
{
    public static class ProfileManagement
    {
        private const string Name = "PROFILE";

        private static volatile bool updatePulseInProgress;

        // Name of the destination folder offered by default (set at start from the translations).
        public static string DestinationFolderName { get; set; }

        public static bool UpdatePulseInProgress
        {
            get { return updatePulseInProgress; }
        }

        public static string GetProfilesFolderPath()
        {
            var folder = DataFolder.Combine("Profiles");
            Directory.CreateDirectory(folder);
            return folder;
        }

        // The saved profile, or a new one with nothing selected and no destination.
        public static ProfileInfo LoadProfileInfo()
        {
            var profile = new ProfileInfo { ProfileName = Name };
            if (!File.Exists(profile.ProfileFilePath))
            {
                return profile;
            }

            var root = XElement.Load(profile.ProfileFilePath);
            profile.DestinationFolder = (string)root.Element("DestinationFolder");
            profile.VolumeMountPoint = (string)root.Element("VolumeMountPoint") ?? string.Empty;
            profile.IsPicture = (bool)root.Element("IsPicture");
            profile.IsAudio = (bool)root.Element("IsAudio");
            profile.IsVideo = (bool)root.Element("IsVideo");
            profile.IsDocument = (bool)root.Element("IsDocument");
            profile.IsEmail = (bool)root.Element("IsEmail");
            profile.IsFinancial = (bool)root.Element("IsFinancial");
            profile.ListFiles = ProfileSelection.Read(root);
            var schedule = root.Element("Schedule");
            profile.SchedulerInfo = new SchedulerInfo
            {
                Type = (ScheduleType)Enum.Parse(typeof(ScheduleType), (string)schedule.Attribute("Type")),
                Day = (int)schedule.Attribute("Day"),
                Time = (DateTime)schedule.Attribute("Time"),
                Last = (DateTime)schedule.Attribute("Last")
            };
            profile.SchedulerInfo.Next = SchedulerManagement.GetNextDate(profile.SchedulerInfo, DateTime.Now);
            return profile;
        }

        public static bool SaveProfileInfo(ProfileInfo profile)
        {
            var schedule = profile.SchedulerInfo ?? new SchedulerInfo();
            schedule.Next = SchedulerManagement.GetNextDate(schedule, DateTime.Now);
            new XElement(
                "Profile",
                new XElement("DestinationFolder", profile.DestinationFolder ?? string.Empty),
                new XElement("VolumeMountPoint", profile.VolumeMountPoint ?? string.Empty),
                new XElement("IsPicture", profile.IsPicture),
                new XElement("IsAudio", profile.IsAudio),
                new XElement("IsVideo", profile.IsVideo),
                new XElement("IsDocument", profile.IsDocument),
                new XElement("IsEmail", profile.IsEmail),
                new XElement("IsFinancial", profile.IsFinancial),
                new XElement(
                    "Schedule",
                    new XAttribute("Type", schedule.Type),
                    new XAttribute("Day", schedule.Day),
                    new XAttribute("Time", schedule.Time),
                    new XAttribute("Last", schedule.Last)),
                ProfileSelection.Write(profile.ListFiles)).Save(profile.ProfileFilePath);
            return true;
        }

        // Counts in the background the files and bytes the profile selects, for Pulse.
        public static void UpdatePulseInformation()
        {
            updatePulseInProgress = true;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var files = ProfileSelection.Files(LoadProfileInfo().ListFiles).ToList();
                    var pulseInfo = PulseXmlManager.GetInstance().PulseInfo;
                    pulseInfo.FfbNbFiles = files.Count;
                    pulseInfo.FfbSize = files.Sum(f => f.Length);
                    PulseXmlManager.GetInstance().SavePulseInfo();
                }
                finally
                {
                    updatePulseInProgress = false;
                }
            });
        }
    }
}
