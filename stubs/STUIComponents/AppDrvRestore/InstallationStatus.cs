// Stand-in for the reinstallation of applications, drivers and utilities (STUIComponents.AppDrvRestore): how an application / driver / utility installation ended (Error until one reports otherwise).
namespace STUIComponents.AppDrvRestore
{
    public enum InstallationStatus
    {
        Error,
        Installed,
        Unknown,
    }
}
