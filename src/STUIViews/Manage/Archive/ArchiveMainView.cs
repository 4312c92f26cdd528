using STUIMvvmCommon.View;

namespace STUIViews.Manage.Archive
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class ArchiveMainView : ViewBase
    {
    }
}
