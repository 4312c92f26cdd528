using STUIMvvmCommon.View;

namespace STUIViews.DiskMaster
{
    /// <summary>
    /// Adds no members to ViewBase. It shares its name with Common.Burning.DriveSelectionView.
    /// </summary>
    public class DriveSelectionView : ViewBase
    {
    }
}
