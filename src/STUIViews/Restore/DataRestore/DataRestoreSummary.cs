using STUIMvvmCommon.View;

namespace STUIViews.Restore.DataRestore
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class DataRestoreSummary : ViewBase
    {
    }
}
