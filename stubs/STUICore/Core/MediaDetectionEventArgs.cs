// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using STUICore.RecoveryMedia;

    public class MediaDetectionEventArgs : EventArgs
    {
        public MediaDetectionEventArgs(DeviceEventType deviceEventType, RmcDrvInfo drvInfo)
        {
            this.DeviceEventType = deviceEventType;
            this.DrvInfo = drvInfo;
        }

        public DeviceEventType DeviceEventType { get; private set; }

        public RmcDrvInfo DrvInfo { get; private set; }
    }
}
