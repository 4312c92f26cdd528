using STUIMvvmCommon.View;

namespace STUIViews.Manage.Cloud
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class CloudDeleteFileProcessView : ViewBase
    {
    }
}
