namespace STUICore
{
    /// <summary>
    /// A version of a file kept both in the cloud and on a local drive (the restore screens tell the cloud's versions by this type)
    /// </summary>
    public class OLHybridFileVersion
    {
    }
}
