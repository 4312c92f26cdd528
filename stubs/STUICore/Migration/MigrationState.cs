// Working replacement for the product's STUICore library, which is not available (STUICore.Migration): written from what the program calls.
namespace STUICore.Migration
{
    /// <summary>
    /// The choice of the migration wizard: free space by deleting the old recovery points (Downsize)
    /// or archive them (Archive).
    /// </summary>
    public enum MigrationState
    {
        Downsize,
        Archive,
    }
}
