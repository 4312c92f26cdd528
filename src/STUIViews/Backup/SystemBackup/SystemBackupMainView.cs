using STUIMvvmCommon.View;

namespace STUIViews.Backup.SystemBackup
{
    public class SystemBackupMainView : ViewBase
    {
        /// <summary>
        /// Gated at construction, before BackupMainViewModel assigns VM after new.
        /// </summary>
        public SystemBackupMainView()
        {
            // System backup is Premium.
            this.GatePremium("IsUpgraded", "OpenCreateCommand", "OpenEditLocationCommand", "OpenEditFrequencyCommand", "OpenEditExclusionCommand");
        }
    }
}
