// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Core;

namespace STUICore.Backup.SystemBackup
{
    public class BkpDrvInfo : DrvInfo
    {
        public BkpDrvInfo() { }
        public BkpDrvInfo Clone() { throw new NotImplementedException(); }
        public string DriveName { get; set; }
        public VolumeDataEx ExtendedVolumeData { get; set; }
        public int FreeSpace { get; set; }
        public string FullPathRepoLocation { get; set; }
        public bool IsFsbOnMasterDisk { get; set; }
        public bool IsMasterDisk { get; set; }
        public bool IsMasterDiskOfCurrentComputer { get; set; }
        public string MasterDiskPath { get; set; }
        public bool MediaAllowed { get; set; }
        public int TotalSpace { get; set; }
        public long Type { get; set; }
    }
}
