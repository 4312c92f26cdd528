// The placeholder item of an empty file list.
namespace STUIViews
{
    public class VMNoFile : MVVMTreeViewItemBase
    {
    }
}
