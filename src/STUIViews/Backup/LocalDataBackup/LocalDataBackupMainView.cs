using STUIMvvmCommon.View;

namespace STUIViews.Backup.LocalDataBackup
{
    public class LocalDataBackupMainView : ViewBase
    {
        public LocalDataBackupMainView()
        {
            // B5, B6: local continuous data protection is Premium.
            this.GatePremium("CDPIsAllowed", "OpenEditCDPSettingsCommand", "OpenEditExclusionCDPCommand", "EnableDisableCDPCommand");
        }
    }
}
