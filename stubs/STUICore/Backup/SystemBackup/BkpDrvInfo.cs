// Stand-in for the backup engine's drive description: a drive (or folder) that can hold the system-backup
// chain, filled from System.IO.DriveInfo. Sizes are in MB.
using System;
using System.IO;
using STUICore.Core;

namespace STUICore.Backup.SystemBackup
{
    public class BkpDrvInfo : DrvInfo
    {
        public BkpDrvInfo()
        {
        }

        public string DriveName { get; set; }

        public VolumeDataEx ExtendedVolumeData { get; set; }

        public int FreeSpace { get; set; }

        public int TotalSpace { get; set; }

        public long Type { get; set; }

        public bool IsFsbOnMasterDisk { get; set; }

        public bool IsMasterDisk { get; set; }

        public bool IsMasterDiskOfCurrentComputer { get; set; }

        public string MasterDiskPath { get; set; }

        public bool MediaAllowed { get; set; }

        // The folder of the system-backup chain: "FSB" on the drive, or "System Recovery" in this computer's
        // folder of a rescue disk.
        public string FullPathRepoLocation
        {
            get
            {
                if (this.IsFsbOnMasterDisk && !string.IsNullOrEmpty(this.MasterDiskPath))
                {
                    return Path.Combine(this.MasterDiskPath, "System Recovery");
                }

                return Path.Combine(this.DriveLetter ?? string.Empty, "FSB");
            }
        }

        public BkpDrvInfo Clone()
        {
            return (BkpDrvInfo)this.MemberwiseClone();
        }

        internal bool IsReady
        {
            get { return !string.IsNullOrEmpty(this.DriveLetter) && Directory.Exists(this.DriveLetter); }
        }

        internal static BkpDrvInfo FromPath(string root)
        {
            var info = new BkpDrvInfo { DriveLetter = root, MediaAllowed = true };
            if (info.IsReady)
            {
                var drive = new DriveInfo(root);
                info.DriveName = drive.VolumeLabel;
                info.TotalSpace = (int)(drive.TotalSize / (1024 * 1024));
                info.FreeSpace = (int)(drive.AvailableFreeSpace / (1024 * 1024));
                info.Type = TypeOf(drive);
                info.ExtendedVolumeData = new VolumeDataEx();
                info.ExtendedVolumeData.Initialize(drive.RootDirectory.FullName);
            }

            return info;
        }

        internal static long TypeOf(DriveInfo drive)
        {
            switch (drive.DriveType)
            {
                case DriveType.Network:
                    return DriveTypeEnum.Network;
                case DriveType.CDRom:
                    return DriveTypeEnum.Media;
                case DriveType.Removable:
                    return DriveTypeEnum.USBKey;
            }

            var systemRoot = Path.GetPathRoot(string.IsNullOrEmpty(Environment.SystemDirectory) ? Path.GetTempPath() : Environment.SystemDirectory);
            return string.Equals(drive.RootDirectory.FullName, systemRoot, StringComparison.OrdinalIgnoreCase)
                ? DriveTypeEnum.Internal
                : DriveTypeEnum.Fixed;
        }
    }
}
