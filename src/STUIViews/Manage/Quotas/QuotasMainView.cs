using STUIMvvmCommon.View;

namespace STUIViews.Manage.Quotas
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class QuotasMainView : ViewBase
    {
    }
}
