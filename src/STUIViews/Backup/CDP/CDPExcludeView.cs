using System.Windows.Controls;
using System.Windows.Data;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Backup.CDP
{
    public class CDPExcludeView : ViewBase
    {
        // ValidateCommand saves the view model's CurrentCDPExcludeInfo, which the layout does not show: its kinds of file,
        private readonly CheckBox excludePictures = ViewLayout.CheckField("CurrentCDPExcludeInfo.ExcludePictures");

        private readonly CheckBox excludeMusic = ViewLayout.CheckField("CurrentCDPExcludeInfo.ExcludeMusic");

        private readonly CheckBox excludeMovies = ViewLayout.CheckField("CurrentCDPExcludeInfo.ExcludeMovies");

        private readonly CheckBox excludeDocuments = ViewLayout.CheckField("CurrentCDPExcludeInfo.ExcludeDocuments");

        private readonly CheckBox excludeEmails = ViewLayout.CheckField("CurrentCDPExcludeInfo.ExcludeEmails");

        private readonly CheckBox excludeFinancial = ViewLayout.CheckField("CurrentCDPExcludeInfo.ExcludeFinancial");

        // and its extensions, which Add/RemoveExtensionCommand change; the layout's buttons pass the one chosen here.
        private readonly ItemsControl listExcludedExtensions;

        public CDPExcludeView()
        {
            // Made here because ExtensionList needs this view to hear its button clicks, and a
            // field initializer cannot use this.
            this.listExcludedExtensions = ViewLayout.ExtensionList(this, "CurrentCDPExcludeInfo.ListExcludedExtensions");
            // Set before any data context arrives, so the first layout already makes the buttons
            // pass the chosen extension instead of the first list's selection.
            this.CommandParameter = new Binding("SelectedItem") { Source = this.listExcludedExtensions };
        }
    }
}
