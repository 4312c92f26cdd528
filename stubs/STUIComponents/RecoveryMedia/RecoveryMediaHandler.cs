// Stand-in for the burning engine (optical burner) and the USB writer. The content of each kind of media is read in the
// folder that plays the recovery partition (see STUICore.RecoveryMedia.RecoveryPartition) or in the system backups;
// "writing" a medium copies that content as files to the chosen drive's folder (a USB drive is emptied first, as the
// real writer formats it), with the step and progress callbacks of the real engine; the first volume name goes to
// "volume.txt". An archive of the system backups puts the recovery points in "PRELOAD" with "Images.lst" and
// "MASTER.log", where the system restore looks for them. Drives are looked up in DriveInfo (removable drives as USB
// media, optical drives as DVD); a drive that is a plain folder takes the handler's device type.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using STUICore.Backup.SystemBackup;
using STUICore.RecoveryMedia;
using STUICore.RecoveryMedia.Adr;
using STUICore.RecoveryMedia.OsMedia;

namespace STUIComponents.RecoveryMedia
{
    public class RecoveryMediaHandler
    {
        private const MediaType Optical = MediaType.Dvd | MediaType.DVDPLUSRW;

        private const long Mb = 1024 * 1024;

        // Folder of the recovery points on an archive disc.
        private const string Preload = "PRELOAD";

        private DeviceType deviceType = DeviceType.Usb;

        private ArchiverMode detectionMode = ArchiverMode.Large;

        private string volumeName;

        private volatile bool aborted;

        public BurningNotifier BurningNotifier { get; set; }

        public void SetDeviceType(DeviceType type)
        {
            this.deviceType = type;
        }

        public void StartMediaDetection(ArchiverMode mode)
        {
            this.detectionMode = mode;
        }

        // Drives are read from the system at each request: nothing to refresh.
        public void RefreshDrives()
        {
        }

        public void SetVolumeName(ArchiverMode mode, object firstMedia, object nextMedia, object lastMedia)
        {
            this.volumeName = Convert.ToString(firstMedia);
        }

        // In MB, as drive capacities are.
        public long GetContentSize()
        {
            return (GetContent(this.detectionMode).Sum(c => new FileInfo(c.Key).Length) + Mb - 1) / Mb;
        }

        public uint GetDeviceMediaType(string driveLetter)
        {
            return (uint)(this.IsOptical(FindDrive(driveLetter)) ? Optical : MediaType.Usb);
        }

        public bool IsAllowedMedia(MediaType mediaType)
        {
            return (mediaType & (this.deviceType == DeviceType.Odd ? Optical : MediaType.Usb)) != 0;
        }

        public bool GetMediaInformation(ref RmcDrvInfo drive)
        {
            if (drive == null || string.IsNullOrEmpty(drive.DriveLetter))
            {
                return false;
            }

            var info = FindDrive(drive.DriveLetter);
            bool optical = this.IsOptical(info);
            bool present = info != null ? info.IsReady : Directory.Exists(drive.DriveLetter);
            long free = 0;
            try
            {
                free = present ? new DriveInfo(Path.GetPathRoot(Path.GetFullPath(drive.DriveLetter))).AvailableFreeSpace / Mb : 0;
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                present = false;
            }

            long content = 0;
            try
            {
                content = this.GetContentSize();
            }
            catch (IOException)
            {
            }

            drive.MediaType = !present ? MediaType.NoMedia : optical ? MediaType.Dvd : MediaType.Usb;
            drive.MediaStatus = !present ? MediaStatus.None : Directory.EnumerateFileSystemEntries(drive.DriveLetter).Any() ? MediaStatus.Written : MediaStatus.Blank;
            if (optical || drive.Capacity <= 0)
            {
                drive.Capacity = free;
            }

            drive.TotalMedia = drive.Capacity <= 0 ? 0 : optical ? (int)Math.Max(1, (content + drive.Capacity - 1) / drive.Capacity) : 1;
            drive.MediaAllowed = present && this.IsAllowedMedia(drive.MediaType)
                && (optical ? drive.MediaStatus == MediaStatus.Blank : drive.Capacity >= content);
            return true;
        }

        public void GetMediasInformation(ref ObservableCollection<RmcDrvInfo> drives)
        {
            foreach (var drive in drives)
            {
                var current = drive;
                this.GetMediaInformation(ref current);
            }
        }

        public void AbortProcess()
        {
            this.aborted = true;
        }

        public ErrorCode StartArchiving(RmcDrvInfo drive, ArchiverMode mode)
        {
            this.aborted = false;
            var notifier = this.BurningNotifier ?? new BurningNotifier();
            BurningNotifier.Raise(notifier.InitializingStartedHandler);
            List<KeyValuePair<string, string>> content;
            try
            {
                content = GetContent(mode);
            }
            catch (IOException)
            {
                return ErrorCode.Error;
            }

            if (drive == null || string.IsNullOrEmpty(drive.DriveLetter) || !Directory.Exists(drive.DriveLetter))
            {
                return ErrorCode.Error;
            }

            bool optical = this.deviceType == DeviceType.Odd;
            var written = new List<KeyValuePair<string, string>>();
            long total = Math.Max(1, content.Sum(c => new FileInfo(c.Key).Length));
            long perMedium = optical && drive.Capacity > 0 ? drive.Capacity * Mb : long.MaxValue;
            try
            {
                if (!optical)
                {
                    foreach (var entry in new DirectoryInfo(drive.DriveLetter).GetFileSystemInfos().Where(e => (e.Attributes & FileAttributes.System) == 0))
                    {
                        if (entry is DirectoryInfo)
                        {
                            ((DirectoryInfo)entry).Delete(true);
                        }
                        else
                        {
                            entry.Delete();
                        }
                    }
                }

                if (!string.IsNullOrEmpty(this.volumeName))
                {
                    File.WriteAllText(Path.Combine(drive.DriveLetter, "volume.txt"), this.volumeName);
                }

                BurningNotifier.Raise(notifier.InitializingFinishedHandler);
                BurningNotifier.Raise(notifier.CopyStartedHandler);
                long done = 0;
                long onMedium = 0;
                foreach (var file in content)
                {
                    if (this.aborted)
                    {
                        return ErrorCode.Aborted;
                    }

                    long length = new FileInfo(file.Key).Length;
                    if (onMedium > 0 && onMedium + length > perMedium)
                    {
                        // The next disc is in when the drive is blank again (the user's answer only cancels).
                        BurningNotifier.Raise(notifier.InsertNewMediaHandler);
                        onMedium = 0;
                        written.Clear();
                        while (!this.aborted && Directory.EnumerateFileSystemEntries(drive.DriveLetter).Any())
                        {
                            Thread.Sleep(500);
                        }

                        if (this.aborted)
                        {
                            return ErrorCode.Aborted;
                        }
                    }

                    var target = Path.Combine(drive.DriveLetter, file.Value);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    if (notifier.FileCopyProgression != null)
                    {
                        notifier.FileCopyProgression(0, file.Value);
                    }

                    File.Copy(file.Key, target, true);
                    done += length;
                    onMedium += length;
                    written.Add(file);
                    if (notifier.FileCopyProgression != null)
                    {
                        notifier.FileCopyProgression(100, file.Value);
                    }

                    if (notifier.CopyProgression != null)
                    {
                        notifier.CopyProgression((int)(done * 100 / total));
                    }
                }

                BurningNotifier.Raise(notifier.CopyFinishedHandler);
            }
            catch (IOException)
            {
                return ErrorCode.CopyFailed;
            }
            catch (UnauthorizedAccessException)
            {
                return ErrorCode.CopyFailed;
            }

            BurningNotifier.Raise(notifier.BurningStartedHandler);
            BurningNotifier.Raise(notifier.BurningFinishedHandler);
            if (optical)
            {
                BurningNotifier.Raise(notifier.ReInsertMediaForVerification);
            }

            BurningNotifier.Raise(notifier.VerifyingStartedHandler);
            if (written.Any(c => !File.Exists(Path.Combine(drive.DriveLetter, c.Value))
                || new FileInfo(Path.Combine(drive.DriveLetter, c.Value)).Length != new FileInfo(c.Key).Length))
            {
                return ErrorCode.Error;
            }

            BurningNotifier.Raise(notifier.VerifyingFinishedHandler);
            if (mode == ArchiverMode.REMOTE_RECOVERY_MEDIA)
            {
                OsMediaManagement.RecordCreation();
            }

            if (mode == ArchiverMode.All || mode == ArchiverMode.Archiving || mode == ArchiverMode.Delete)
            {
                // An archive disc: the list of its recovery points and the log of its creation.
                File.WriteAllLines(Path.Combine(drive.DriveLetter, "Images.lst"), Directory.CreateDirectory(Path.Combine(drive.DriveLetter, Preload)).GetDirectories().Select(d => d.Name));
                File.WriteAllText(Path.Combine(drive.DriveLetter, "MASTER.log"), DateTime.Now.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            }

            return ErrorCode.Success;
        }

        // Source file -> path on the medium, for each kind of media.
        private static List<KeyValuePair<string, string>> GetContent(ArchiverMode mode)
        {
            switch (mode)
            {
                case ArchiverMode.ArchiverModeRead:
                case ArchiverMode.REMOTE_RECOVERY_MEDIA:
                    return Relative(RecoveryPartition.OsMediaFolder, RecoveryPartition.OsMediaFiles(), string.Empty);
                case ArchiverMode.WinRE:
                case ArchiverMode.MODE_ODM:
                case ArchiverMode.Usb:
                    return AdrArchiveCountManagement.GetAdrArchivingInfos2Burn()
                        .SelectMany(i => Relative(RecoveryPartition.AdrFolder, Directory.GetFiles(AdrArchiveCountManagement.GetFolder(i), "*", SearchOption.AllDirectories), "ADR"))
                        .ToList();
                case ArchiverMode.Archiving:
                case ArchiverMode.All:
                case ArchiverMode.Delete:
                    return STImageManagement.LoadImageList().SelectMany(image => image.Chain)
                        .Select(point => Convert.ToString(point.Location))
                        .Where(Directory.Exists)
                        .SelectMany(folder => Relative(Path.GetDirectoryName(folder.TrimEnd('\\', '/')), Directory.GetFiles(folder, "*", SearchOption.AllDirectories), Preload))
                        .ToList();
                default:
                    return Relative(RecoveryPartition.Folder, RecoveryPartition.FactoryFiles(), string.Empty);
            }
        }

        private static List<KeyValuePair<string, string>> Relative(string root, IEnumerable<string> files, string prefix)
        {
            var start = root.TrimEnd('\\', '/').Length + 1;
            return files.Select(f => new KeyValuePair<string, string>(f, Path.Combine(prefix, f.Substring(start)))).ToList();
        }

        private static DriveInfo FindDrive(string driveLetter)
        {
            var name = (driveLetter ?? string.Empty).TrimEnd('\\', '/');
            return DriveInfo.GetDrives().FirstOrDefault(d => string.Equals(d.Name.TrimEnd('\\', '/'), name, StringComparison.OrdinalIgnoreCase) && name.Length > 0);
        }

        private bool IsOptical(DriveInfo info)
        {
            return info != null ? info.DriveType == DriveType.CDRom : this.deviceType == DeviceType.Odd;
        }
    }
}
