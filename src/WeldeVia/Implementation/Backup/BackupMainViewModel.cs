using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TranslateFrmk;
using STUIComponents.Upgrade;
using STUICore.Core;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Backup.CloudBackup;
using WeldeVia.Implementation.Backup.Data;
using WeldeVia.Implementation.Backup.System;
using WeldeVia.Implementation.Upgrade;
using STUIViews;
using STUIViews.Backup.CloudBackup;
using STUIViews.Backup.LocalDataBackup;
using STUIViews.Backup.SystemBackup;

namespace WeldeVia.Implementation.Backup
{
    /// <summary>
    /// Backup screen: keeps the selected tab index and puts the matching backup view into the
    /// sub-view.
    /// </summary>
    public class BackupMainViewModel : ViewModelBase, STUIMvvmCommon.UI.IInteractModelView
    {
        #region Fields

        /// <summary>
        /// Records the starting tab index, and it is set once in each constructor.
        /// </summary>
        private readonly int previousIndex;

        private int selectedFeatureIndex;

        private string _tooltipString;

        #endregion
       
        #region Constructors

        public BackupMainViewModel()
        {
            this.OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            // The command's argument is ignored, because the handler reads SelectedFeatureIndex,
            // which must be set before the command runs.
            this.FonctionalityChangedCommand = new DelegateCommand<object>(FunctionalityChanged, OnCanFunctionalityChanged);

            // Opens on tab 0 (system backup) only when the system is upgraded, and otherwise on
            // tab 1 (local data backup).
            this.SelectedFeatureIndex = UpgradeHandler.IsSystemUpgraded() ? 0 : 1;
            this.previousIndex = this.SelectedFeatureIndex;

            // The tooltip is chosen once here from the recovery environment check and is not
            // refreshed later.
            if (SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                ToolTipString = GenericTranslateManager.GetInstance().getValueByKey("IDS_2ND_DROP_032"); 
            }
            else
            {
                ToolTipString = "Your recovery environment is missing, this feature is not available";
            }

            // Shows the starting tab's view right away, without waiting for a click.
            FunctionalityChanged(this.SelectedFeatureIndex);
        }

        /// <summary>
        /// Initializes backup main view model 
        /// </summary>
        public BackupMainViewModel(Features feature)
        {
            this.OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            this.FonctionalityChangedCommand = new DelegateCommand<object>(FunctionalityChanged,
                OnCanFunctionalityChanged);

            // The Features value is used directly as the tab index, so its numbering must match
            // the switch in FunctionalityChanged (0 system, 1 local data, 2 cloud).
            this.SelectedFeatureIndex = (int) feature;
            this.previousIndex = (int) feature;

            if (SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                ToolTipString = GenericTranslateManager.GetInstance().getValueByKey("IDS_2ND_DROP_032");
            }
            else
            {
                ToolTipString = "Your recovery environment is missing, this feature is not available";
            }

            FunctionalityChanged(this.SelectedFeatureIndex);
        }
        #endregion

        /// <summary>
        /// Gets or sets the tooltip used to display the not available efi text.
        /// </summary>
        public string ToolTipString
        {
            get { return _tooltipString; }
            set
            {
                // Raises PropertyChanged on every set, even when the text is unchanged.
                _tooltipString = value;
                OnPropertyChanged("ToolTipString");
            }
        }

        /// <summary>
        /// A plain auto-property that raises no PropertyChanged, so bindings never see a later
        /// change.
        /// </summary>
        public Visibility VisibleComponent { get; set; } = Visibility.Visible;

        #region Commands

        /// <summary>
        /// Gets or sets a reference to the command that is called when we click on the fonctionnality list.
        /// </summary>
        public ICommand FonctionalityChangedCommand { get; private set; }

        /// <summary>
        /// Gets or sets a reference to the command that is called when we click on the press back button
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }
        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the index of the selected functionality
        /// </summary>
        public int SelectedFeatureIndex
        {
            get { return this.selectedFeatureIndex; }
            set
            {
                // Only stores the index and notifies; it does not swap the view, which is left to
                // FunctionalityChanged.
                if (value != this.selectedFeatureIndex)
                {
                    this.selectedFeatureIndex = value;
                    OnPropertyChanged("SelectedFeatureIndex");
                }
            }
        }
        #endregion

        private static void OpenBack(object o)
        {
			// Builds a new Home view and view model on every back press.
			var view = new Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        /// <summary>
        /// Can open back
        /// </summary>
        private static bool OnCanOpenBack(object o)
        {
            // Always true, so the back command is never disabled.
            return true;
        }

        /// <summary>
        /// Can ensure the functionality changed 
        /// </summary>
        private static bool OnCanFunctionalityChanged(object o)
        {
            // Always true, so the tab command is never disabled.
            return true;
        }

        /// <summary>
        /// When the functionality changed so change the content of the bottom frame
        /// </summary>
        private void FunctionalityChanged(object obj)
        {
            ViewBase newView = null;
            // Only indexes 0 to 2 produce a view. Index 3 or any other value leaves the current
            // sub-view as it is.
            switch (SelectedFeatureIndex)
            {
                case 0:
                    var systemBackupMainView = new SystemBackupMainView();
                    systemBackupMainView.VM = new SystemBackupMainViewModel();
                    newView = systemBackupMainView;
                    break;
                case 1:
                    var localDataBackupMainView = new LocalDataBackupMainView();
                    localDataBackupMainView.VM = new LocalDataBackupMainViewModel();
                    newView = localDataBackupMainView;
                    break;
                case 2:
                    var cloudBackupMainView = new CloudBackupMainView();
                    cloudBackupMainView.VM = new CloudBackupMainViewModel();
                    newView = cloudBackupMainView;
                    break;
                case 3:
                    break;
            }
            if (newView == null)
            {
                return;
            }
            
            // We do not want to come back to the previous view when we change the backup tab
            ViewBase.ChangeSubView(newView, false);
        }
    }
}
