// Stand-in for the burner and USB writer (STUIComponents.RecoveryMedia): result codes of the handler, compared by reference (the view models read them with "as DeviceType").
namespace STUIComponents.RecoveryMedia
{
    public sealed class DeviceType : NamedCode
    {
        public static readonly DeviceType Odd = new DeviceType("Odd");

        public static readonly DeviceType Usb = new DeviceType("Usb");

        private DeviceType(string name)
            : base(name)
        {
        }
    }
}
