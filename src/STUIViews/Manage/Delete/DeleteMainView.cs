using STUIMvvmCommon.View;

namespace STUIViews.Manage.Delete
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class DeleteMainView : ViewBase
    {
    }
}
