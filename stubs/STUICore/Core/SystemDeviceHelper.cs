// Stand-in for the machine's drives and its device notifications: the drives are those System.IO.DriveInfo lists,
// with their real sizes and kinds; between Start and Stop the list is polled every 2 s and the arrival / removal
// events are raised when it changes (a removable drive is also reported as an external one). What DriveInfo
// cannot tell comes from app settings: "ExternalDrives" (roots of fixed drives that are external hard disks) and
// "SdCardDrives" (roots of removable drives that are SD cards), ';'-separated.
namespace STUICore.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using STUICore.Backup.SystemBackup;
    using STUICore.Logging;
    using STUICore.RecoveryMedia;

    public class SystemDeviceHelper
    {
        private static readonly object Sync = new object();

        private static SystemDeviceHelper instance;

        private Dictionary<string, string> known;

        private Timer timer;

        private SystemDeviceHelper()
        {
            this.FixedHardDiskMediaList = new List<BkpDrvInfo>();
            this.FixedHardDiskMediaPnpIdList = new List<object>();
            this.ExternalHardDiskMediaList = new STUIViews.ObservableCollectionEx<BkpDrvInfo>();
            this.RemovableMediaList = new ObservableCollection<RmcDrvInfo>();
            this.OpticalDriveList = new ObservableCollection<RmcDrvInfo>();
            this.known = Scan();
            this.RetrieveAllDrivesInfo();
            this.RetrieveOpticalDrives();
        }

        public delegate void DeviceDetectionEventHandler(object sender, DeviceDetectionEventArgs args);

        public event DeviceDetectionEventHandler FixedDriveDetectionEvent;

        public event DeviceDetectionEventHandler ExternalDriveDetectionEvent;

        public event DeviceDetectionEventHandler RemovableDriveDetectionEvent;

        public event DeviceDetectionEventHandler OpticalDriveDetectionEvent;

        public event EventHandler<MediaDetectionEventArgs> OpticalMediaDetectionEvent;

        public event EventHandler LocalBackupVolumeMountPointUpdated;

        public event EventHandler LocalCDPBackupVolumeMountPointUpdated;

        public List<BkpDrvInfo> FixedHardDiskMediaList { get; private set; }

        /// <summary>
        /// One ID per internal fixed drive
        /// </summary>
        public List<object> FixedHardDiskMediaPnpIdList { get; private set; }

        public STUIViews.ObservableCollectionEx<BkpDrvInfo> ExternalHardDiskMediaList { get; private set; }

        public ObservableCollection<RmcDrvInfo> RemovableMediaList { get; private set; }

        public ObservableCollection<RmcDrvInfo> OpticalDriveList { get; private set; }

        public static SystemDeviceHelper GetInstance()
        {
            lock (Sync)
            {
                return instance ?? (instance = new SystemDeviceHelper());
            }
        }

        /// <summary>
        /// Free space in bytes of the drive holding the path
        /// </summary>
        public static long GetDriveFreeSpace(string path)
        {
            var drive = VolumeDataEx.FindDrive(path);
            return drive != null && drive.IsReady ? drive.AvailableFreeSpace : 0;
        }

        public bool IsDriveSdCard(string driveLetter)
        {
            return Setting("SdCardDrives").Any(new DrvInfo { DriveLetter = driveLetter }.CompareDriveLetter);
        }

        public void ResetAllDrives()
        {
            lock (Sync)
            {
                this.FixedHardDiskMediaList.Clear();
                this.FixedHardDiskMediaPnpIdList.Clear();
                this.ExternalHardDiskMediaList.Clear();
                this.RemovableMediaList.Clear();
                this.OpticalDriveList.Clear();
            }
        }

        public void RetrieveAllDrivesInfo()
        {
            lock (Sync)
            {
                this.FixedHardDiskMediaList.Clear();
                this.FixedHardDiskMediaPnpIdList.Clear();
                this.ExternalHardDiskMediaList.Clear();
                this.RemovableMediaList.Clear();
                foreach (var drive in ReadyDrives())
                {
                    switch (KindOf(drive))
                    {
                        case "Fixed":
                            this.FixedHardDiskMediaList.Add(ToBkpDrvInfo(drive));
                            this.FixedHardDiskMediaPnpIdList.Add(drive.RootDirectory.FullName);
                            break;
                        case "External":
                            this.ExternalHardDiskMediaList.Add(ToBkpDrvInfo(drive));
                            break;
                        case "Removable":
                            this.RemovableMediaList.Add(ToRmcDrvInfo(drive));
                            break;
                    }
                }
            }
        }

        public void RetrieveOpticalDrives()
        {
            lock (Sync)
            {
                this.OpticalDriveList.Clear();
                foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.CDRom))
                {
                    this.OpticalDriveList.Add(ToRmcDrvInfo(drive));
                }
            }
        }

        public List<BkpDrvInfo> RetrieveUserNetworkMapDrive()
        {
            return ReadyDrives().Where(d => d.DriveType == DriveType.Network).Select(ToBkpDrvInfo).ToList();
        }

        /// <summary>
        /// A drive event seen by a caller: the lists are read again
        /// </summary>
        public void DeviceDetectionHelperDiskDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            this.RetrieveAllDrivesInfo();
        }

        internal void Start()
        {
            lock (Sync)
            {
                if (this.timer == null)
                {
                    this.known = Scan();
                    this.timer = new Timer(state => this.SafePoll(), null, 2000, 2000);
                }
            }
        }

        internal void Stop()
        {
            lock (Sync)
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }
            }
        }

        private void SafePoll()
        {
            try
            {
                this.Poll();
            }
            catch (Exception e)
            {
                UILoger.Log("Device detection: " + e.Message);
            }
        }

        /// <summary>
        /// Compares the drives with the last look and raises the events of what changed
        /// </summary>
        private void Poll()
        {
            if (!DeviceDetectionHelper.GetInstance().IsEnabled)
            {
                return;
            }

            Dictionary<string, string> previous;
            var current = Scan();
            lock (Sync)
            {
                previous = this.known;
                this.known = current;
            }

            var removed = previous.Where(p => !current.ContainsKey(p.Key) || current[p.Key] != p.Value).ToList();
            var added = current.Where(p => !previous.ContainsKey(p.Key) || previous[p.Key] != p.Value).ToList();
            if (removed.Count == 0 && added.Count == 0)
            {
                return;
            }

            this.RetrieveAllDrivesInfo();
            this.RetrieveOpticalDrives();
            foreach (var change in removed.Select(p => Tuple.Create(p, DeviceEventType.Removed))
                .Concat(added.Select(p => Tuple.Create(p, DeviceEventType.Added))))
            {
                this.Raise(change.Item1.Key, change.Item1.Value, change.Item2);
            }

            if (removed.Concat(added).Any(p => p.Value != "Optical" && p.Value != "OpticalMedia"))
            {
                this.LocalBackupVolumeMountPointUpdated?.Invoke(this, EventArgs.Empty);
                this.LocalCDPBackupVolumeMountPointUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Raise(string root, string kind, DeviceEventType eventType)
        {
            var media = NewRmcDrvInfo(root.Split('|')[0]);
            DrvInfo info = kind == "Fixed" || kind == "External" ? new BkpDrvInfo { DriveLetter = root, DriveName = root } : media;
            DeviceDetectionEventHandler handler = null;
            switch (kind)
            {
                case "Fixed":
                    handler = this.FixedDriveDetectionEvent;
                    break;
                case "External":
                    handler = this.ExternalDriveDetectionEvent;
                    break;
                case "Removable":
                    handler = (DeviceDetectionEventHandler)Delegate.Combine(this.RemovableDriveDetectionEvent, this.ExternalDriveDetectionEvent);
                    break;
                case "Optical":
                    handler = this.OpticalDriveDetectionEvent;
                    break;
                case "OpticalMedia":
                    this.OpticalMediaDetectionEvent?.Invoke(this, new MediaDetectionEventArgs(eventType, media));
                    return;
            }

            if (handler != null)
            {
                handler(this, new DeviceDetectionEventArgs(eventType, info));
            }
        }

        /// <summary>
        /// Root of each drive with its kind; an optical drive holding a medium is also listed as "OpticalMedia"
        /// </summary>
        private static Dictionary<string, string> Scan()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var drive in DriveInfo.GetDrives())
            {
                var root = drive.RootDirectory.FullName;
                if (drive.DriveType == DriveType.CDRom)
                {
                    result[root] = "Optical";
                    if (IsReady(drive))
                    {
                        result[root + "|media"] = "OpticalMedia";
                    }
                }
                else if (IsReady(drive) && KindOf(drive) != null)
                {
                    result[root] = KindOf(drive);
                }
            }

            return result;
        }

        private static IEnumerable<DriveInfo> ReadyDrives()
        {
            return DriveInfo.GetDrives().Where(IsReady).ToList();
        }

        private static bool IsReady(DriveInfo drive)
        {
            try
            {
                return drive.IsReady && drive.TotalSize > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string KindOf(DriveInfo drive)
        {
            switch (drive.DriveType)
            {
                case DriveType.Fixed:
                    return Setting("ExternalDrives").Any(new DrvInfo { DriveLetter = drive.RootDirectory.FullName }.CompareDriveLetter)
                        ? "External"
                        : "Fixed";
                case DriveType.Removable:
                    return "Removable";
                case DriveType.Network:
                    return "Network";
                default:
                    return null;
            }
        }

        private static IEnumerable<string> Setting(string name)
        {
            return (ConfigurationManager.AppSettings[name] ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
        }

        private static BkpDrvInfo ToBkpDrvInfo(DriveInfo drive)
        {
            var volume = new VolumeDataEx();
            volume.Initialize(drive.RootDirectory.FullName);
            return new BkpDrvInfo
            {
                DriveLetter = drive.RootDirectory.FullName,
                DriveName = string.IsNullOrEmpty(drive.VolumeLabel) ? drive.Name : drive.VolumeLabel,
                TotalSpace = (int)(drive.TotalSize / 1024 / 1024),
                FreeSpace = (int)(drive.AvailableFreeSpace / 1024 / 1024),
                ExtendedVolumeData = volume,
                Type = BkpDrvInfo.TypeOf(drive),
                MediaAllowed = true,
            };
        }

        private static RmcDrvInfo ToRmcDrvInfo(DriveInfo drive)
        {
            var ready = IsReady(drive);
            var info = NewRmcDrvInfo(drive.RootDirectory.FullName);
            info.DriveName = ready && !string.IsNullOrEmpty(drive.VolumeLabel) ? drive.VolumeLabel : drive.Name;
            info.Capacity = ready ? drive.TotalSize / 1024 / 1024 : 0;
            return info;
        }

        private static RmcDrvInfo NewRmcDrvInfo(string root)
        {
            return new RmcDrvInfo { DriveLetter = root, DriveName = root };
        }
    }
}
