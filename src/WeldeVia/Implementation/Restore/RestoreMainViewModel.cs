using System;
using System.Configuration;
using System.Linq;
using System.Windows.Input;
using STUICore.Core;
using STUICore.Logging;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.DbrPartNumber;
using STUIViews;
using STUIViews.Restore.AdrRestore;
using STUIViews.Restore.DataRestore;
using STUIViews.Restore.MyTorritixDownload;
using STUIViews.Restore.SystemRestore;
using STUIComponents.AppDrvRestore;

// Ignore Spelling: Fsb

namespace WeldeVia.Implementation.Restore
{
    /// <summary>
    /// Hosts the restore tabs and swaps in the sub view for the selected DataFeature.
    /// </summary>
    public class RestoreMainViewModel : ViewModelBase
    {
        private int selectedFeatureIndex;
        private Helper.Functionality selectedFeature;
        private bool isAdrRestoreAvailable;
        private bool isDataRestoreAvailable;
        private bool isMyTorritixDw;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreMainViewModel"/> class.
        /// </summary>
        public RestoreMainViewModel()
        {
            // The field already holds 0, so no change notification is raised here. Init still
            // loads the matching sub view.
            SelectedFeatureIndex = 0;
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreMainViewModel"/> class.
        /// </summary>
        /// <param name="tabSelected">The tab selected.</param>
        public RestoreMainViewModel(DataFeature tabSelected)
        {
            // Stores the enum's numeric value as the tab index. For example, a feature whose value
            // is 2 selects the third tab.
            SelectedFeatureIndex = (int)tabSelected;
            Init();
        }

        /// <summary>
        /// Gets the command linked to the main consumer control.
        /// </summary>
        public ICommand FonctionalityChangedCommand { get; private set; }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }

        /// <summary>
        /// Gets or sets the selected tab index.
        /// </summary>
        public int SelectedFeatureIndex
        {
            get
            {
                return selectedFeatureIndex;
            }
            set
            {
                if (value != selectedFeatureIndex)
                {
                    selectedFeatureIndex = value;
                    OnPropertyChanged("SelectedFeatureIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected feature.
        /// </summary>
        public Helper.Functionality SelectedFeature
        {
            get
            {
                return selectedFeature;
            }
            set
            {
                // Unlike the index setter, this raises PropertyChanged even when the value is
                // unchanged.
                selectedFeature = value;
                OnPropertyChanged("SelectedFeature");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ad r restore available].
        /// </summary>
        public bool IsAdrRestoreAvailable
        {
            get
            {
                return isAdrRestoreAvailable;
            }
            set
            {
                isAdrRestoreAvailable = value;
                OnPropertyChanged("IsAdrRestoreAvailable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is data restore available.
        /// </summary>
        public bool IsDataRestoreAvailable
        {
            get
            {
                return isDataRestoreAvailable;
            }
            set
            {
                if (value != isDataRestoreAvailable)
                {
                    isDataRestoreAvailable = value;
                    OnPropertyChanged("IsDataRestoreAvailable");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether MyTorritixDownload feature is enabled
        /// </summary>
        public bool IsMyTorritixDw
        {
            get
            {
                return isMyTorritixDw;
            }
            set
            {
                if (value != isMyTorritixDw)
                {
                    isMyTorritixDw = value;
                    OnPropertyChanged("IsMyTorritixDw");
                }
            }
        }

        /// <summary>
        /// Go back to the home view
        /// </summary>
        /// <param name="o">The o.</param>
        private static void OpenBack(object o)
        {
            // Each back navigation builds a new Home view with a fresh HomeViewModel.
            var mainView = new Home { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(mainView);
        }

        /// <summary>
        /// Always true, so the functionality command is never disabled.
        /// </summary>
        private static bool OnCanFunctionalityChanged(object o)
        {
            return true;
        }

        /// <summary>
        /// Called to know whether the back command can be executed.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>Boolean indicating whether it is possible to execute the command.</returns>
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Init()
        {
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            FonctionalityChangedCommand = new DelegateCommand<object>(FunctionalityChanged, OnCanFunctionalityChanged);
            // Defaults to true. The DbrDwPartNumbers section must exist and be a
            // DbrPartNumberConfigSection for the flag to be replaced by CheckSdrFile over its part
            // number values.
            IsMyTorritixDw = true;
            DbrPartNumberConfigSection dbrPartNumber = ConfigurationManager.GetSection("DbrDwPartNumbers") as DbrPartNumberConfigSection;
            if (dbrPartNumber != null)
            {
                DbrPartNumberCollection elements = dbrPartNumber.DbrPartNumberCollection;
                IsMyTorritixDw = STUICore.Core.Helper.CheckSdrFile(elements.Cast<DbrPartNumberElement>().Select(value => value.Value).ToList());
            }

            AppDrvHandler adrHandler = new AppDrvHandler();
            adrHandler.Initialize();
            // Available when at least one application, driver or utility was found. If all three
            // counts are zero, it is disabled.
            IsAdrRestoreAvailable =  adrHandler.GetApplicationsCount() > 0 || adrHandler.GetDriversCount() > 0 || adrHandler.GetUtilitiesCount() > 0;

            // The argument is ignored and the view is chosen from SelectedFeatureIndex. Both
            // constructors must therefore set the index before calling Init, or the wrong first
            // tab is shown.
            FunctionalityChanged(SelectedFeatureIndex);
            IsDataRestoreAvailable = true;
        }

        /// <summary>
        /// Updates the main consumer control given the tab selected.
        /// </summary>
        /// <param name="o">The o.</param>
        private void FunctionalityChanged(object o)
        {
            ViewBase subView = null;

            // The index is cast straight to DataFeature, so tab positions must match the enum's
            // numeric values. An index with no case leaves subView null, and the current sub view
            // stays in place.
            switch ((DataFeature)SelectedFeatureIndex)
            {
                case DataFeature.SystemRestore:

                    // System restore
                    var subViewSr = new SystemRestoreMain { VM = new System.SystemRestoreMainViewModel() };
                    subView = subViewSr;
                    break;
                case DataFeature.DataRestore:

                    // Data restore
                    var subViewDr = new DataRestoreMain { VM = new Data.DataRestoreMainViewModel() };
                    subView = subViewDr;
                    break;
                case DataFeature.AdrRestore:

                    // Application drivers utilities restore
                    var subViewAdr = new STUIViews.Restore.AdrRestore.MainView { VM = new Adr.AdrRestoreMainViewModel() };
                    subView = subViewAdr;
                    break;
                 case DataFeature.MyTorritixDownload:

                    // MyTorritixDownload
                    var subViewMdd = new STUIViews.Restore.MyTorritixDownload.MainView { VM = new Mdd.MddMainViewModel() };
                    subView = subViewMdd;
                    break;
            }

            if (subView == null)
            {
                return;
            }

            ViewBase.ChangeSubView(subView);
        }
    }
}
