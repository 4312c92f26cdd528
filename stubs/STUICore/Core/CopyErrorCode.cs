// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    public enum CopyErrorCode
    {
        CopyCancelled,
        CopyCompleted,
        SourceNotExist,
        TargetOutOfSpace,
    }
}
