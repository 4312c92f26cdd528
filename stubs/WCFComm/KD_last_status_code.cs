// Working replacement for the product's WCFComm library, which is not available (WCFComm): written from what the program calls.
namespace WCFComm
{
    public enum KD_last_status_code
    {
        // a backup that went through: CloudBackupCreateProcessViewModel counts every code it does not test as a success
        OL_B_SUCCESS,
        OL_B_CLIENT_NOT_AUTHENTICATED_OR_REVIVABLE,
        OL_B_CLOUD_IN_MAINTENANCE_ONLY_RESUME_ALLOWED,
        OL_B_NETWORK_ERROR,
        OL_B_SERVER_IS_FULL,
        OL_B_USER_CANCELLED,
    }
}
