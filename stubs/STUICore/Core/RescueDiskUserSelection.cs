// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using STUICore.Backup.SystemBackup;

    /// <summary>
    /// What the user chose for the rescue disk being created
    /// </summary>
    public class RescueDiskUserSelection
    {
        public BkpDrvInfo SelectedDrive { get; set; }

        /// <summary>
        /// Size (MB) of what goes on the rescue disk
        /// </summary>
        public long? ContentSize { get; set; }

        public bool? IsRecoveryPointsCreationRequested { get; set; }

        public bool? IsRecoveryPointsMoveRequested { get; set; }

        /// <summary>
        /// Forgets the previous choice
        /// </summary>
        public void Initialize()
        {
            this.SelectedDrive = null;
            this.ContentSize = null;
            this.IsRecoveryPointsCreationRequested = null;
            this.IsRecoveryPointsMoveRequested = null;
        }
    }
}
