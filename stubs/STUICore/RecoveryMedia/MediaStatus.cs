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
