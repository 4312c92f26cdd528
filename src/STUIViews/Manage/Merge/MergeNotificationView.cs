using STUIMvvmCommon.View;

namespace STUIViews.Manage.Merge
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class MergeNotificationView : ViewBase
    {
    }
}
