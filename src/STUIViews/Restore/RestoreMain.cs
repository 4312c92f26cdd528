using STUIMvvmCommon.View;

namespace STUIViews.Restore
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class RestoreMain : ViewBase
    {
    }
}
