/*
 * Adds no members; a screen type deriving from ViewBase.
 */
using STUIMvvmCommon.View;

namespace STUIViews.ActivityLog
{
    public class ActivityLogMainView : ViewBase
    {
    }
}
