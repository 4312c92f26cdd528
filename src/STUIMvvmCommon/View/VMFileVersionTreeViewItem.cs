namespace STUIMvvmCommon.View
{
    using STUIViews;

    /// <summary>
    /// A version of a file in the tree of restorable items.
    /// </summary>
    public class VMFileVersionTreeViewItem : MVVMTreeViewItemBase
    {
        public IFileVersion Version { get; set; }
    }
}
