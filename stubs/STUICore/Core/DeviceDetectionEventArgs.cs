// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;

    public class DeviceDetectionEventArgs : EventArgs
    {
        public DeviceDetectionEventArgs(DeviceEventType deviceEventType, DrvInfo drvInfo)
        {
            this.DeviceEventType = deviceEventType;
            this.DrvInfo = drvInfo;
        }

        public DeviceEventType DeviceEventType { get; private set; }

        public DrvInfo DrvInfo { get; private set; }
    }
}
