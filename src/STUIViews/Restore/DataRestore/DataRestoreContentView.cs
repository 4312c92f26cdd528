using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using STUIMvvmCommon.View;
using WeldeVia.Implementation.Restore.Data;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Restore.DataRestore
{
    public class DataRestoreContentView : ViewBase
    {
        // What to restore is in the view model's ProfileInfo (ListFiles and the kinds of files), which the layout does not
        // show: the files checked in the tree become ProfileInfo.ListFiles.
        private readonly ItemViewModel root = new ItemViewModel();

        /// <summary>
        /// Assigned in the constructor because its binding source is this instance's root, which a
        /// field initializer cannot reference.
        /// </summary>
        private readonly ItemsControl listFiles;

        private readonly CheckBox isDocument = ViewLayout.CheckField("ProfileInfo.IsDocument");

        private readonly CheckBox isPicture = ViewLayout.CheckField("ProfileInfo.IsPicture");

        private readonly CheckBox isAudio = ViewLayout.CheckField("ProfileInfo.IsAudio");

        private readonly CheckBox isVideo = ViewLayout.CheckField("ProfileInfo.IsVideo");

        private readonly CheckBox isEmail = ViewLayout.CheckField("ProfileInfo.IsEmail");

        private readonly CheckBox isFinancial = ViewLayout.CheckField("ProfileInfo.IsFinancial");

        public DataRestoreContentView()
        {
            // The tree has a single top-level item, root, and the checked files are gathered from
            // it.
            this.listFiles = ViewLayout.Items(typeof(ItemViewModel), new Binding { Source = new[] { this.root } }, null, null);
            // Clicks from any button inside the list, check boxes included, bubble up to here, so
            // ListFiles is rebuilt after every click.
            this.listFiles.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                var viewModel = this.VM as ContentViewModel;
                // Both lists start null and GetSelectedItems fills them through ref.
                List<FileSystemInfo> selected = null, partly = null;
                this.root.GetSelectedItems(ref selected, ref partly);
                // Without a ContentViewModel or its ProfileInfo, the gathered selection is
                // dropped.
                if (viewModel != null && viewModel.ProfileInfo != null)
                {
                    // A new list replaces the previous one on every click instead of being merged
                    // into it.
                    viewModel.ProfileInfo.ListFiles = selected.Cast<object>().ToList();
                }
            }));
        }
    }
}
