using STUIMvvmCommon.View;

namespace STUIViews.Common.Burning
{
    /// <summary>
    /// Adds no members to ViewBase; references need the Common.Burning namespace to stay
    /// unambiguous.
    /// </summary>
    public class DriveSelectionView : ViewBase
    {
    }
}
