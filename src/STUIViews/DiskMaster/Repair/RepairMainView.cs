using STUIMvvmCommon.View;

namespace STUIViews.DiskMaster.Repair
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class RepairMainView : ViewBase
    {
    }
}
