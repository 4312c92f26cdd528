using STUIMvvmCommon.View;

namespace STUIViews.DiskMaster.Create
{
    /// <summary>
    /// Adds no members. Two other MainView classes exist under Restore, so qualify references.
    /// </summary>
    public class MainView : ViewBase
    {
    }
}
