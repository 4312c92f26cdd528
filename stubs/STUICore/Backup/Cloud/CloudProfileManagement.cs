// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cloud): the cloud backup profile ("Cloud\CloudProfile.xml" in the data folder) and the session context built from it
// (WorkContext OLLogin / OLPassword / OLMachineID / OLUserID / OLServerURL / OLProxy*): the signed-in account's name
// and password come from the remembered credentials (registry "RememberID"), the machine from "MachineID".
namespace STUICore.Backup.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Threading;
    using System.Xml.Linq;
    using STCommonData.Context;
    using STOLIndexManagement;
    using STUICore.Backup.Common;
    using STUICore.Core;
    using STUICore.Pulse;

    public static class CloudProfileManagement
    {
        private const string CredentialsMarker = "%$!>Torrotix<%$!";

        private const string ProxyMarker = "%$!>Kin3t1k<%$!";

        private static readonly object Sync = new object();

        private static int filesWorking;

        private static int pulseWorking;

        /// <summary>
        /// Gets a value indicating whether the files selected for the cloud are being marked for the next backup
        /// </summary>
        public static bool UpdateFileWorkingProcess
        {
            get { return filesWorking > 0; }
        }

        public static bool UpdatePulseCloudDataBackupInProgress
        {
            get { return pulseWorking > 0; }
        }

        private static string ProfilePath
        {
            get { return Path.Combine(GetProfilesFolderPath(), "CloudProfile.xml"); }
        }

        public static string GetProfilesFolderPath()
        {
            string folder = DataFolder.Combine("Cloud");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static bool FileProfileIsPresent()
        {
            return File.Exists(ProfilePath);
        }

        public static CloudProfileInfo LoadProfileInfo()
        {
            var profile = new CloudProfileInfo();
            XElement root;
            lock (Sync)
            {
                if (!File.Exists(ProfilePath))
                {
                    return profile;
                }

                root = XDocument.Load(ProfilePath).Root;
            }

            Func<string, string> text = name => (string)root.Element(name) ?? string.Empty;
            Func<string, bool> flag = name => text(name) == bool.TrueString;
            profile.UserName = text("UserName");
            profile.MachineAuth = text("MachineAuth");
            profile.ServerURL = text("ServerURL");
            profile.CloudBackupEnabled = flag("CloudBackupEnabled");
            profile.CloudCPUAllocation = (CloudBackupCPUAllocation)int.Parse(text("CloudCPUAllocation"), CultureInfo.InvariantCulture);
            profile.EnableBrowser = text("EnableBrowser");
            profile.ListFiles = Paths(root.Element("ListFiles"));
            profile.FolderInfo = Paths(root.Element("FolderInfo"));
            profile.IsMultiplefiles = flag("IsMultiplefiles");
            profile.IsPicture = flag("IsPicture");
            profile.IsAudio = flag("IsAudio");
            profile.IsVideo = flag("IsVideo");
            profile.IsDocument = flag("IsDocument");
            profile.IsEmail = flag("IsEmail");
            profile.IsFinancial = flag("IsFinancial");
            profile.TempFolderPath = text("TempFolderPath");
            profile.VersionCount = int.Parse(text("VersionCount"), CultureInfo.InvariantCulture);
            profile.VersionDelayOF = int.Parse(text("VersionDelayOF"), CultureInfo.InvariantCulture);
            profile.hours = text("hours").Select(c => c == '1').ToArray();
            profile.UseProxy = text("UseProxy");
            profile.ProxyHost = text("ProxyHost");
            profile.ProxyPort = text("ProxyPort");
            profile.ProxyUserLogin = text("ProxyUserLogin");
            var schedule = root.Element("Schedule");
            if (schedule != null)
            {
                profile.SchedulerInfo = new SchedulerInfo
                {
                    Type = (ScheduleType)Enum.Parse(typeof(ScheduleType), (string)schedule.Attribute("Type")),
                    Day = (int)schedule.Attribute("Day"),
                    Time = (DateTime)schedule.Attribute("Time")
                };
            }

            profile.SchedulerInfo.Next = SchedulerManagement.GetNextDate(profile.SchedulerInfo, DateTime.Now);
            return profile;
        }

        /// <summary>
        /// Saves the profile (the passwords are not written: they are remembered in the registry)
        /// </summary>
        public static bool SaveProfileInfo(CloudProfileInfo profile)
        {
            if (profile == null)
            {
                return false;
            }

            var root = new XElement(
                "CloudProfile",
                new XElement("UserName", profile.UserName),
                new XElement("MachineAuth", profile.MachineAuth),
                new XElement("ServerURL", profile.ServerURL),
                new XElement("CloudBackupEnabled", profile.CloudBackupEnabled),
                new XElement("CloudCPUAllocation", (int)profile.CloudCPUAllocation),
                new XElement("EnableBrowser", profile.EnableBrowser),
                new XElement("ListFiles", profile.ListFiles.Select(f => new XElement("Path", f.FullName))),
                new XElement("FolderInfo", profile.FolderInfo.Select(f => new XElement("Path", f.FullName))),
                new XElement("IsMultiplefiles", profile.IsMultiplefiles),
                new XElement("IsPicture", profile.IsPicture),
                new XElement("IsAudio", profile.IsAudio),
                new XElement("IsVideo", profile.IsVideo),
                new XElement("IsDocument", profile.IsDocument),
                new XElement("IsEmail", profile.IsEmail),
                new XElement("IsFinancial", profile.IsFinancial),
                new XElement("TempFolderPath", profile.TempFolderPath),
                new XElement("VersionCount", profile.VersionCount),
                new XElement("VersionDelayOF", profile.VersionDelayOF),
                new XElement("hours", new string(profile.hours.Select(h => h ? '1' : '0').ToArray())),
                new XElement("UseProxy", profile.UseProxy),
                new XElement("ProxyHost", profile.ProxyHost),
                new XElement("ProxyPort", profile.ProxyPort),
                new XElement("ProxyUserLogin", profile.ProxyUserLogin));
            if (profile.SchedulerInfo != null)
            {
                profile.SchedulerInfo.Next = SchedulerManagement.GetNextDate(profile.SchedulerInfo, DateTime.Now);
                root.Add(new XElement("Schedule", new XAttribute("Type", profile.SchedulerInfo.Type), new XAttribute("Day", profile.SchedulerInfo.Day), new XAttribute("Time", profile.SchedulerInfo.Time)));
            }

            try
            {
                lock (Sync)
                {
                    root.Save(ProfilePath);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the profile's connection settings (proxy) to the session context used by the online backup service
        /// </summary>
        public static void UpdateProfileInfo(CloudProfileInfo profile)
        {
            var context = Context();
            if (context == null)
            {
                return;
            }

            context["OLUseProxy"] = profile.bUseProxy ? "1" : "0";
            context["OLProxyAddress"] = profile.ProxyHost ?? string.Empty;
            context["OLProxyPort"] = profile.ProxyPort ?? string.Empty;
            context["OLProxyLogin"] = profile.ProxyUserLogin ?? string.Empty;
            new OLBackupServiceManager().NotifySettingsUpdate();
        }

        /// <summary>
        /// Fills the session context from the profile and the remembered account (an empty name and password when none is
        /// remembered or signed in); true when an account (remembered or signed in during this session) is bound to this machine
        /// </summary>
        public static bool InitContext()
        {
            var context = Context();
            if (context == null)
            {
                return false;
            }

            var profile = LoadProfileInfo();
            // the account page wraps the remembered credentials in CredentialsMarker, the free-trial popup in ProxyMarker
            string[] credentials = Unwrap(ReadSecure("RememberID"), CredentialsMarker) ?? Unwrap(ReadSecure("RememberID"), ProxyMarker);
            string machineId = string.IsNullOrEmpty(profile.MachineAuth) ? Read("MachineID") : profile.MachineAuth;
            if (credentials != null)
            {
                context["OLLogin"] = credentials[0];
                context["OLPassword"] = credentials[1];
            }
            else if (!context.ContainsKey("OLLogin"))
            {
                context["OLLogin"] = context["OLPassword"] = string.Empty;
            }

            context["OLMachineID"] = machineId ?? string.Empty;
            context["OLUserID"] = Read("UserID") ?? string.Empty;
            string serverUrl;
            if (!context.TryGetValue("OLServerURL", out serverUrl) || string.IsNullOrEmpty(serverUrl))
            {
                context["OLServerURL"] = profile.ServerURL ?? string.Empty;
            }

            string login;
            return context.TryGetValue("OLLogin", out login) && !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(machineId);
        }

        /// <summary>
        /// Puts the remembered proxy settings (registry ProxyAddress, ProxyPort, RememberProxyID) in the session context
        /// </summary>
        public static void LoadCloudInformation()
        {
            var context = Context();
            if (context == null)
            {
                return;
            }

            string[] proxy = Unwrap(ReadSecure("RememberProxyID"), ProxyMarker);
            context["OLProxyAddress"] = Read("ProxyAddress") ?? string.Empty;
            context["OLProxyPort"] = Read("ProxyPort") ?? string.Empty;
            context["OLProxyLogin"] = proxy == null ? string.Empty : proxy[0];
            context["OLProxyPwd"] = proxy == null ? string.Empty : proxy[1];
        }

        public static void LaunchCheckCloudInfo()
        {
            ThreadPool.QueueUserWorkItem(state => InitContext());
        }

        /// <summary>
        /// True when the account's licence was moved to another machine
        /// </summary>
        public static bool IsLicenceIsMigrated()
        {
            if (!InitContext())
            {
                return false;
            }

            var manager = new OLAccountManager();
            manager.RefreshCurrentAccountInfoExtended(false);
            return manager.CurrentAccount.AccountIsMigrated;
        }

        public static bool CloudAccountFlagExist()
        {
            return File.Exists(Path.Combine(GetProfilesFolderPath(), "CloudAccount.flag"));
        }

        public static void CreateCloudAccountFlag()
        {
            File.WriteAllText(Path.Combine(GetProfilesFolderPath(), "CloudAccount.flag"), DateTime.Now.ToString("o"));
        }

        /// <summary>
        /// Writes the cloud machine id (the machine auth of this machine's account binding, registry MachineID, which the
        /// account page and the free-trial popup write just before, while the profile is saved after) for the online backup service
        /// </summary>
        public static void CreateCMID()
        {
            File.WriteAllText(Path.Combine(GetProfilesFolderPath(), "CMID"), Read("MachineID") ?? string.Empty);
        }

        public static string ConvertToUnsecureString(SecureString secure)
        {
            if (secure == null)
            {
                return string.Empty;
            }

            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// Marks the selected files (archive attribute) so that the next cloud backup sends them
        /// </summary>
        public static void LaunchUpdateFileAttribute(List<FileSystemInfo> selection)
        {
            Interlocked.Increment(ref filesWorking);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    foreach (var file in ProfileSelection.Files(selection))
                    {
                        file.Attributes |= FileAttributes.Archive;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Interlocked.Decrement(ref filesWorking);
                }
            });
        }

        /// <summary>
        /// Records in the Pulse information the number and size of the files of the scheduled cloud backup
        /// </summary>
        public static void UpdatePulseBackupInformation()
        {
            UpdatePulse(LoadProfileInfo().ListFiles);
        }

        public static void UpdatePulseCDPInformation()
        {
            UpdatePulse(LoadProfileInfo().FolderInfo);
        }

        private static void UpdatePulse(List<FileSystemInfo> selection)
        {
            Interlocked.Increment(ref pulseWorking);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var files = ProfileSelection.Files(selection).ToList();
                    var pulse = PulseXmlManager.GetInstance();
                    pulse.PulseInfo.CloudNbFiles = files.Count;
                    pulse.PulseInfo.CloudSize = files.Sum(f => f.Length);
                    pulse.SavePulseInfo();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Interlocked.Decrement(ref pulseWorking);
                }
            });
        }

        private static List<FileSystemInfo> Paths(XElement list)
        {
            return list.Elements("Path").Select(p => Directory.Exists(p.Value) ? (FileSystemInfo)new DirectoryInfo(p.Value) : new FileInfo(p.Value)).ToList();
        }

        private static Dictionary<string, string> Context()
        {
            return WorkContext.Instance == null ? null : WorkContext.Instance.ContextSettings;
        }

        /// <summary>
        /// Splits "marker + name + %$!% + password + marker" into name and password
        /// </summary>
        private static string[] Unwrap(string value, string marker)
        {
            if (string.IsNullOrEmpty(value) || !value.StartsWith(marker, StringComparison.Ordinal) || !value.EndsWith(marker, StringComparison.Ordinal) || value.Length < 2 * marker.Length)
            {
                return null;
            }

            string inner = value.Substring(marker.Length, value.Length - (2 * marker.Length));
            int separator = inner.IndexOf("%$!%", StringComparison.Ordinal);
            return separator < 0 ? null : new[] { inner.Substring(0, separator), inner.Substring(separator + 4) };
        }

        private static string Read(string name)
        {
            try
            {
                return RegistryHelper.ReadInRegistryDataSafe(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ReadSecure(string name)
        {
            try
            {
                return RegistryHelper.ReadSecureInRegistryDataSafe(name);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
