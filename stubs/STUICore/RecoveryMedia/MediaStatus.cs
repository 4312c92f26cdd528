// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia): written from what the program calls.
namespace STUICore.RecoveryMedia
{
    // State of the medium in a drive.
    public enum MediaStatus
    {
        None,
        Blank,
        Written
    }
}
