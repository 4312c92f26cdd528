using STUIMvvmCommon.View;

namespace STUIViews.Restore.AdrRestore
{
    /// <summary>
    /// Adds no members. It shares its name with DiskMaster.Create.MainView and
    /// MyTorritixDownload.MainView.
    /// </summary>
    public class MainView : ViewBase
    {
    }
}
