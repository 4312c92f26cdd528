using STUIMvvmCommon.View;

namespace STUIViews.Upgrade
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class UpgradeMainView : ViewBase
    {
    }
}
