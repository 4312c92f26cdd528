using STUIMvvmCommon.View;

namespace STUIViews.Manage
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class ManageMainView : ViewBase
    {
    }
}
