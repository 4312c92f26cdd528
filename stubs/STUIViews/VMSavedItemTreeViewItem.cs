// Working replacement for the product's STUIViews library, which is not available (STUIViews): an item of the search result tree: a source of saved files (Version null) or one saved file version.
namespace STUIViews
{
    public class VMSavedItemTreeViewItem : MVVMTreeViewItemBase
    {
        public IFileVersion Version { get; set; }
    }
}
