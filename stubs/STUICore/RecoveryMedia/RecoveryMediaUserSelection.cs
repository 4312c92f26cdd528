// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia): written from what the program calls.
namespace STUICore.RecoveryMedia
{
    // What the user chose for the recovery media being created: USB or optical, and the drive.
    public class RecoveryMediaUserSelection
    {
        public bool IsUsb { get; set; }

        public RmcDrvInfo SelectedDrive { get; set; }
    }
}
