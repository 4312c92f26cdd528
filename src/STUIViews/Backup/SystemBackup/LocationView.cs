using STUIMvvmCommon.View;

namespace STUIViews.Backup.SystemBackup
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class LocationView : ViewBase
    {
    }
}
