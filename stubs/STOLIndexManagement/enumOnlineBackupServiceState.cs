// Stand-in for the online backup engine (STOLIndexManagement): state of the online backup Windows service (stand-in: OLBackupServiceManager).
namespace STOLIndexManagement
{
    public enum enumOnlineBackupServiceState
    {
        OL_BK_SERVICE_STATE_STOPPED = 0,
        OL_BK_SERVICE_STATE_STARTED = 1,
        Running = OL_BK_SERVICE_STATE_STARTED,
    }
}
