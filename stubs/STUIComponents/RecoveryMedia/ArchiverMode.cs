// Stand-in for the burner and USB writer (STUIComponents.RecoveryMedia): written from what the program calls.
namespace STUIComponents.RecoveryMedia
{
    // What the burner writes: factory recovery media (Large, Bur, ArchiverModeWrite), Windows reinstallation media
    // (REMOTE_RECOVERY_MEDIA, ArchiverModeRead), applications and drivers (WinRE, MODE_ODM, Usb) or an archive of the
    // system backups (All, Archiving, Delete).
    public enum ArchiverMode
    {
        Large,
        Bur,
        ArchiverModeWrite,
        REMOTE_RECOVERY_MEDIA,
        ArchiverModeRead,
        WinRE,
        MODE_ODM,
        Usb,
        All,
        Archiving,
        Delete
    }
}
