using STUIMvvmCommon.View;

namespace STUIViews.Backup.SystemBackup
{
    /// <summary>
    /// Adds no members to ViewBase. It shares its name with DataBackup.BackupProcessView.
    /// </summary>
    public class BackupProcessView : ViewBase
    {
    }
}
