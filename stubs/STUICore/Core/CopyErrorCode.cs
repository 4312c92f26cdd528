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
