using STUIMvvmCommon.View;

namespace STUIViews.Backup.LocalDataBackup
{
    public class LocalDataBackupMainView : ViewBase
    {
    }
}
