using System.Windows.Controls;
using System.Windows.Data;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Restore.DataRestore
{
    public class DataIndexRestoreContentView : ViewBase
    {
        // The search text and the found files to check are in the view model's VMIndexManagement, which the layout does not show.
        private readonly TextBox searchText = ViewLayout.TextField("VMIndexManagement.SearchRoot.Query.FileNameConstraint");

        /// <summary>
        /// Uses the same source path and item type as CloudDataManageContentView's result list, so
        /// both show the same search results.
        /// </summary>
        private readonly ItemsControl searchResult = ViewLayout.Items(typeof(VMSavedItemTreeViewItem), new Binding("VMIndexManagement.SearchResult"), null, null);
    }
}
