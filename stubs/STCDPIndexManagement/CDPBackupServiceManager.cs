// Stand-in for the local continuous data protection service (CDPControler.exe, not rebuilt). While it is
// started and local CDP is switched on (registry LocalCDPEnabled True) it copies, in this process and on a
// background timer, each file of the CDP profile that changed to <CDP destination folder>\<path of the file
// without the colon>, leaving out the excluded kinds and extensions, and notes each copy in localDB.db of the
// destination. It passes every 5 seconds when the profile keeps versions continuously, otherwise every
// DelayBetweenVersions hours. A file in use is copied at a later pass.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using STUICore.Backup.Cdp;
using STUICore.Backup.Common;
using STUICore.Core;

namespace STCDPIndexManagement
{
    public class CDPBackupServiceManager
    {
        private static readonly object Sync = new object();

        private static Timer timer;

        public CDPBackupServiceManager()
        {
        }

        public enumCDPBackupServiceState ServiceState
        {
            get
            {
                lock (Sync)
                {
                    return timer == null ? enumCDPBackupServiceState.ServiceStopped : enumCDPBackupServiceState.ServiceRunning;
                }
            }
        }

        public void StartService()
        {
            lock (Sync)
            {
                if (timer == null)
                {
                    timer = new Timer(state => Protect(), null, 0, Timeout.Infinite);
                }
            }
        }

        public void StopService()
        {
            lock (Sync)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        // The settings changed: a pass runs now with the saved profile.
        public void NotifySettingsUpdate()
        {
            lock (Sync)
            {
                if (timer != null)
                {
                    timer.Change(0, Timeout.Infinite);
                }
            }
        }

        private static void Protect()
        {
            var profile = CDPProfileManagement.LoadProfileInfo();
            var switchedOn = RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled") == bool.TrueString;
            lock (Sync)
            {
                if (timer == null)
                {
                    return;
                }

                if (switchedOn && !string.IsNullOrEmpty(profile.DestinationFolder) && Directory.Exists(profile.DestinationFolder))
                {
                    CopyChangedFiles(profile, new CdpExcludeInfo());
                }

                var delay = profile.DelayBetweenVersions > 0 ? TimeSpan.FromHours(profile.DelayBetweenVersions) : TimeSpan.FromSeconds(5);
                timer.Change(delay, TimeSpan.FromMilliseconds(-1));
            }
        }

        private static void CopyChangedFiles(CDPProfileInfo profile, CdpExcludeInfo exclusions)
        {
            foreach (var file in ProfileSelection.Files(profile.ListFiles).Where(f => !IsExcluded(f, exclusions)))
            {
                var copy = new FileInfo(Path.Combine(profile.DestinationFolder, StoreLayout.RelativePath(file.FullName)));
                if (copy.Exists && copy.Length == file.Length && copy.LastWriteTimeUtc == file.LastWriteTimeUtc)
                {
                    continue;
                }

                try
                {
                    Directory.CreateDirectory(copy.DirectoryName);
                    file.CopyTo(copy.FullName, true);
                    File.SetLastWriteTimeUtc(copy.FullName, file.LastWriteTimeUtc);
                    File.AppendAllText(
                        Path.Combine(profile.DestinationFolder, CDPProfileManagement.DatabaseFiles[0]),
                        file.FullName + "\t" + copy.FullName + "\t" + DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + Environment.NewLine);
                }
                catch (IOException)
                {
                    // in use or gone: copied at a next pass
                }
            }
        }

        private static bool IsExcluded(FileInfo file, CdpExcludeInfo exclusions)
        {
            var extension = file.Extension.ToLowerInvariant();
            return exclusions.ListExcludedExtensions.Any(e => string.Equals("." + e, extension, StringComparison.OrdinalIgnoreCase))
                || (exclusions.ExcludePictures && FileCategories.Pictures.Contains(extension))
                || (exclusions.ExcludeMusic && FileCategories.Audio.Contains(extension))
                || (exclusions.ExcludeMovies && FileCategories.Videos.Contains(extension))
                || (exclusions.ExcludeDocuments && FileCategories.Documents.Contains(extension))
                || (exclusions.ExcludeEmails && FileCategories.Emails.Contains(extension))
                || (exclusions.ExcludeFinancial && FileCategories.Financial.Contains(extension));
        }
    }
}
