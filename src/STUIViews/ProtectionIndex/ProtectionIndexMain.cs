using STUIMvvmCommon.View;

namespace STUIViews.ProtectionIndex
{
    /// <summary>
    /// Adds no members to ViewBase; all of its behaviour is inherited.
    /// </summary>
    public class ProtectionIndexMain : ViewBase
    {
    }
}
