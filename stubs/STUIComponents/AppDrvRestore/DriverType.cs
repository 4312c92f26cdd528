// Stand-in for the reinstallation of applications, drivers and utilities (STUIComponents.AppDrvRestore): the driver categories of the recovery partition.
namespace STUIComponents.AppDrvRestore
{
    public enum DriverType
    {
        Unknown,
        Network,
        Input,
        Printer,
        Display,
        Sound,
        Others,
    }
}
