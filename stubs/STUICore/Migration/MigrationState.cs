namespace STUICore.Migration
{
    /// <summary>
    /// The choice of the migration wizard: free space by deleting the old recovery points (Downsize),
    /// archive them (Archive), or start a new backup chain (NewBackupChain, the wizard's other branch).
    /// </summary>
    public enum MigrationState
    {
        Downsize,
        Archive,
        NewBackupChain,
    }
}
