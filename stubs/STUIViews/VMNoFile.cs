// Working replacement for the product's STUIViews library, which is not available (STUIViews): the placeholder item of an empty file list.
namespace STUIViews
{
    public class VMNoFile : MVVMTreeViewItemBase
    {
    }
}
