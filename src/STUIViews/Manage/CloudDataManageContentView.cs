using STUIMvvmCommon.View;

namespace STUIViews.Manage
{
    public class CloudDataManageContentView : ViewBase
    {
    }
}
