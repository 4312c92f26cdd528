using STUIMvvmCommon.View;

namespace STUIViews.Backup.DataBackup
{
    public class DataBackupMainView : ViewBase
    {
        public DataBackupMainView()
        {
            // B3: scheduling data backups is Premium.
            this.GatePremium("IsSchedulingAllowed", "OpenEditFrequencyCommand");
        }
    }
}
