using STUIMvvmCommon.View;

namespace STUIViews.DiskMaster.Manage
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class ManageView : ViewBase
    {
    }
}
