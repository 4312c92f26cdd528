// Result codes of the handler, compared by reference (the view models read them with "as DeviceType").
namespace STUIComponents.RecoveryMedia
{
    public sealed class DeviceType
    {
        public static readonly DeviceType Odd = new DeviceType("Odd");

        public static readonly DeviceType Usb = new DeviceType("Usb");

        private readonly string name;

        private DeviceType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
