// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Core;
using STUIViews;

namespace STUICore.RecoveryMedia
{
    public class RmcDrvInfo : DrvInfo
    {
        public RmcDrvInfo() { }
        public bool CompareDriveLetter(DrvInfo a0) { throw new NotImplementedException(); }
        public void NotifyProperties() { }
        public long Capacity { get; set; }
        public object DeviceIndex { get; set; }
        public string DriveLetter { get; set; }
        public string DriveName { get; set; }
        public bool MediaAllowed { get; set; }
        public MediaStatus MediaStatus { get; set; }
        public MediaType MediaType { get; set; }
        public object TotalMedia { get; set; }
    }
}
