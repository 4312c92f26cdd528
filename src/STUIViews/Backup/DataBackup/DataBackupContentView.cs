using STUIMvvmCommon.View;

namespace STUIViews.Backup.DataBackup
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class DataBackupContentView : ViewBase
    {
    }
}
