using STUIMvvmCommon.View;

namespace STUIViews
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class BrowseArchiveListView : ViewBase
    {
    }
}
