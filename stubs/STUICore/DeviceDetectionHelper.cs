// Stand-in for the low-level device notification hook: while disabled, SystemDeviceHelper raises no drive events
// (the changes are reported once enabled again).
namespace STUICore
{
    public class DeviceDetectionHelper
    {
        private static readonly DeviceDetectionHelper Instance = new DeviceDetectionHelper();

        private DeviceDetectionHelper()
        {
            this.IsEnabled = true;
        }

        public bool IsEnabled { get; private set; }

        public static DeviceDetectionHelper GetInstance()
        {
            return Instance;
        }

        public void DisableEvent()
        {
            this.IsEnabled = false;
        }

        public void EnableEvent()
        {
            this.IsEnabled = true;
        }
    }
}
