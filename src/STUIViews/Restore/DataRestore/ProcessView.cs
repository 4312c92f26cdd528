using STUIMvvmCommon.View;

namespace STUIViews.Restore.DataRestore
{
    /// <summary>
    /// Adds no members. It shares its name with DiskMaster.Create.ProcessView.
    /// </summary>
    public class ProcessView : ViewBase
    {
    }
}
