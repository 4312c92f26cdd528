using STUIMvvmCommon.View;

namespace STUIViews.Backup.DataBackup
{
    public class DataBackupMainView : ViewBase
    {
    }
}
