using STUIMvvmCommon.View;

namespace STUIViews.Backup.CloudBackup.CDP
{
    public class CloudBackupCDPSettingsView : ViewBase
    {
    }
}
