// Working replacement for the product's WCFComm library, which is not available (WCFComm): step of a cloud file restore reported by OnlineRecoveryHandler.OnFileRestoreProgress.
namespace WCFComm
{
    public enum RestoreStep
    {
        PREPARE_FILE,
        RESTORE_FILE,
    }
}
