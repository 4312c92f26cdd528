// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.RecoveryMedia;

namespace STUICore.Core
{
    public class MediaDetectionEventArgs
    {
        public DeviceEventType DeviceEventType { get; set; }
        public RmcDrvInfo DrvInfo { get; set; }
    }
}
