using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Backup.CloudBackup.CDP
{
    public class CloudBackupCDPSettingsView : ViewBase
    {
        // The delay between versions that ValidateCommand saves, the view model's CurrentCloudProfileInfo.VersionDelayOF,
        // which the layout does not show: 0 to DelaysBetweenVersions (the delays of setting DelaysBetweenVersions).
        private readonly Slider versionDelayOF = new Slider { IsSnapToTickEnabled = true, TickFrequency = 1, TickPlacement = TickPlacement.BottomRight, AutoToolTipPlacement = AutoToolTipPlacement.TopLeft };

        public CloudBackupCDPSettingsView()
        {
            // Snapping with TickFrequency 1 keeps the value whole and the minimum stays 0. With
            // DelaysBetweenVersions at 5, the slider gives 0, 1, … 5.
            this.versionDelayOF.SetBinding(RangeBase.MaximumProperty, "DelaysBetweenVersions");
            this.versionDelayOF.SetBinding(RangeBase.ValueProperty, new Binding("CurrentCloudProfileInfo.VersionDelayOF") { Mode = BindingMode.TwoWay });
        }
    }
}
