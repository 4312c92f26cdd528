using STUIMvvmCommon.View;

namespace STUIViews.Backup.DataBackup
{
    /// <summary>
    /// Adds no members to ViewBase. It shares its name with SystemBackup.BackupProcessView.
    /// </summary>
    public class BackupProcessView : ViewBase
    {
    }
}
