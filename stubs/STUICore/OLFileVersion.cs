namespace STUICore
{
    /// <summary>
    /// A version of a file kept in the cloud backups (the restore screens tell the cloud's versions by this type)
    /// </summary>
    public class OLFileVersion
    {
    }
}
