// Stand-in for the continuous-backup service CDPControler.exe (STCDPIndexManagement): state of the local CDP service (the callers name the running state in three ways).
namespace STCDPIndexManagement
{
    public enum enumCDPBackupServiceState
    {
        ServiceStopped = 0,
        ServiceRunning = 1,
        RUNNING = ServiceRunning,
        on = ServiceRunning,
    }
}
