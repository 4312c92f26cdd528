using System.Windows.Controls;
using System.Windows.Data;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Manage
{
    /// <summary>
    /// The result list comes from a field initializer, so each instance builds its own list when it
    /// is created.
    /// </summary>
    public class CloudDataManageContentView : ViewBase
    {
        // The cloud files to check for deletion are in the view model's VMIndexManagement, which the layout does not show.
        private readonly ItemsControl searchResult = ViewLayout.Items(typeof(VMSavedItemTreeViewItem), new Binding("VMIndexManagement.SearchResult"), null, null);
    }
}
