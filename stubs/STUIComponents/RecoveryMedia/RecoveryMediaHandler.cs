// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using STUICore.RecoveryMedia;
using STUIViews;

namespace STUIComponents.RecoveryMedia
{
    public class RecoveryMediaHandler
    {
        public RecoveryMediaHandler() { }
        public void AbortProcess() { }
        public long GetContentSize() { throw new NotImplementedException(); }
        public uint GetDeviceMediaType(string a0) { throw new NotImplementedException(); }
        public bool GetMediaInformation(ref RmcDrvInfo a0) { throw new NotImplementedException(); }
        public void GetMediasInformation(ref ObservableCollection<RmcDrvInfo> a0) { }
        public bool IsAllowedMedia(MediaType a0) { throw new NotImplementedException(); }
        public void RefreshDrives() { }
        public void SetDeviceType(DeviceType a0) { }
        public void SetVolumeName(object a0, object a1, object a2, object a3) { }
        public object StartArchiving(RmcDrvInfo a0, object a1) { throw new NotImplementedException(); }
        public void StartMediaDetection(object a0) { }
        public BurningNotifier BurningNotifier { get; set; }
    }
}
