using STUIMvvmCommon.View;

namespace STUIViews.Notification
{
    public class NotificationMainView : ViewBase
    {
    }
}
