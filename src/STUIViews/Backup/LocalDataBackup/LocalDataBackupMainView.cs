using STUIMvvmCommon.View;

namespace STUIViews.Backup.LocalDataBackup
{
    public class LocalDataBackupMainView : ViewBase
    {
        /// <summary>
        /// Gated at construction, before BackupMainViewModel assigns VM after new.
        /// </summary>
        public LocalDataBackupMainView()
        {
            // Local continuous data protection is Premium.
            this.GatePremium("CDPIsAllowed", "OpenEditCDPSettingsCommand", "OpenEditExclusionCDPCommand", "EnableDisableCDPCommand");
        }
    }
}
