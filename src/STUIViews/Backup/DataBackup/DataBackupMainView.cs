using STUIMvvmCommon.View;

namespace STUIViews.Backup.DataBackup
{
    public class DataBackupMainView : ViewBase
    {
        /// <summary>
        /// Gated at construction, before any caller assigns VM to the view.
        /// </summary>
        public DataBackupMainView()
        {
            // Scheduling data backups is Premium.
            this.GatePremium("IsSchedulingAllowed", "OpenEditFrequencyCommand");
        }
    }
}
