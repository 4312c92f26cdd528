namespace STUIMvvmCommon.View
{
    public class BrowseArchiveContentView : ViewBase
    {
    }
}
