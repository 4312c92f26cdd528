// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using STUICore.Backup.SystemBackup;
using STUICore.RecoveryMedia;
using STUIViews;
using eu_me_UserControlWPF.Core;

namespace STUICore.Core
{
    public class SystemDeviceHelper
    {
        public event SystemDeviceHelper.DeviceDetectionEventHandler ExternalDriveDetectionEvent;
        public event SystemDeviceHelper.DeviceDetectionEventHandler FixedDriveDetectionEvent;
        public event EventHandler LocalBackupVolumeMountPointUpdated;
        public event EventHandler LocalCDPBackupVolumeMountPointUpdated;
        public event SystemDeviceHelper.DeviceDetectionEventHandler OpticalDriveDetectionEvent;
        public event EventHandler<MediaDetectionEventArgs> OpticalMediaDetectionEvent;
        public event SystemDeviceHelper.DeviceDetectionEventHandler RemovableDriveDetectionEvent;
        public void DeviceDetectionHelperDiskDriveDetectionEvent(object a0, DeviceDetectionEventArgs a1) { }
        public bool IsDriveSdCard(string a0) { throw new NotImplementedException(); }
        public void ResetAllDrives() { }
        public void RetrieveAllDrivesInfo() { }
        public void RetrieveOpticalDrives() { }
        public List<BkpDrvInfo> RetrieveUserNetworkMapDrive() { throw new NotImplementedException(); }
        public STUIViews.ObservableCollectionEx<BkpDrvInfo> ExternalHardDiskMediaList { get; set; }
        public List<BkpDrvInfo> FixedHardDiskMediaList { get; set; }
        public List<object> FixedHardDiskMediaPnpIdList { get; set; }
        public ObservableCollection<RmcDrvInfo> OpticalDriveList { get; set; }
        public ObservableCollection<RmcDrvInfo> RemovableMediaList { get; set; }
        public static long GetDriveFreeSpace(string a0) { throw new NotImplementedException(); }
        public static SystemDeviceHelper GetInstance() { throw new NotImplementedException(); }

        public delegate void DeviceDetectionEventHandler(object a0, DeviceDetectionEventArgs a1);
    }
}
