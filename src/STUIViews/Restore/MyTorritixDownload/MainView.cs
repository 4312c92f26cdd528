using STUIMvvmCommon.View;

namespace STUIViews.Restore.MyTorritixDownload
{
    /// <summary>
    /// Adds no members. It shares its name with two other MainView classes.
    /// </summary>
    public class MainView : ViewBase
    {
    }
}
