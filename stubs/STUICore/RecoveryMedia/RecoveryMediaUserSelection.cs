namespace STUICore.RecoveryMedia
{
    // What the user chose for the recovery media being created: USB or optical, and the drive.
    public class RecoveryMediaUserSelection
    {
        public bool IsUsb { get; set; }

        public RmcDrvInfo SelectedDrive { get; set; }
    }
}
