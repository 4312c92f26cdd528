using STUIMvvmCommon.View;

namespace STUIViews.DiskMaster.Create
{
    /// <summary>
    /// Adds no members. It shares its name with Restore.DataRestore.ProcessView.
    /// </summary>
    public class ProcessView : ViewBase
    {
    }
}
