using STUIMvvmCommon.View;

namespace STUIViews.Restore.SystemRestore
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class SystemRestoreMain : ViewBase
    {
    }
}
