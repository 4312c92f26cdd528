// Working replacement for the product's STUICore library, which is not available (STUICore): written from what the program calls.
namespace STUICore
{
    /// <summary>
    /// A version of a file kept both in the cloud and on a local drive (the restore screens tell the cloud's versions by this type)
    /// </summary>
    public class OLHybridFileVersion
    {
    }
}
