using STUIMvvmCommon.View;

namespace STUIViews.Backup.SystemBackup
{
    public class SystemBackupMainView : ViewBase
    {
        public SystemBackupMainView()
        {
            // A1-A3: system backup is Premium.
            this.GatePremium("IsUpgraded", "OpenCreateCommand", "OpenEditLocationCommand", "OpenEditFrequencyCommand", "OpenEditExclusionCommand");
        }
    }
}
