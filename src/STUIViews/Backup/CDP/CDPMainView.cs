using System.Windows.Controls;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Backup.CDP
{
    public class CDPMainView : ViewBase
    {
        // The number of versions and the delay between them are in the view model's ProfileInfo, which the layout does not show.
        private readonly TextBox versionsToSave = ViewLayout.TextField("ProfileInfo.VersionsToSave");

        /// <summary>
        /// Binds two-way on each keystroke. Text that does not convert to the property's type is
        /// not written back.
        /// </summary>
        private readonly TextBox delayBetweenVersions = ViewLayout.TextField("ProfileInfo.DelayBetweenVersions");
    }
}
