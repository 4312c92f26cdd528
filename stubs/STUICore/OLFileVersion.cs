// Working replacement for the product's STUICore library, which is not available (STUICore): written from what the program calls.
namespace STUICore
{
    /// <summary>
    /// A version of a file kept in the cloud backups (the restore screens tell the cloud's versions by this type)
    /// </summary>
    public class OLFileVersion : STUIViews.LBFileVersion
    {
    }
}
