// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class DeviceDetectionEventArgs
    {
        public DeviceEventType DeviceEventType { get; set; }
        public DrvInfo DrvInfo { get; set; }
    }
}
