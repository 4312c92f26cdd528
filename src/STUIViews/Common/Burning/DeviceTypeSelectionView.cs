using STUIMvvmCommon.View;

namespace STUIViews.Common.Burning
{
    /// <summary>
    /// Adds no members to ViewBase. It shares its name with DiskMaster.DriveSelectionView.
    /// </summary>
    public class DeviceTypeSelectionView : ViewBase
    {
    }
}
