// Stand-in for the reinstallation of applications, drivers and utilities (STUIComponents.AppDrvRestore): the kind of item reinstalled from the recovery partition (both spellings are used by the view models).
namespace STUIComponents.AppDrvRestore
{
    public enum RecoveryType
    {
        None,
        Application,
        Driver,
        Utility,
        APPLICATION = Application,
        DRIVER = Driver,
        UTILITY = Utility,
    }
}
