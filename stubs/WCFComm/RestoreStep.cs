// Step of a cloud file restore reported by OnlineRecoveryHandler.OnFileRestoreProgress.
namespace WCFComm
{
    public enum RestoreStep
    {
        PREPARE_FILE,
        RESTORE_FILE,
    }
}
