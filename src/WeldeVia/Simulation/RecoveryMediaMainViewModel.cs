/*
 * Presents five translated features as a list. Any change of the list's current item, and any run
 * of the selection command, opens the simulated OS media device selection. The chosen item is
 * never inspected, so every path leads to the same sub-view. The back command returns to the
 * simulated home page.
 */
namespace WeldeVia.Simulation
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Input;

    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using TranslateFrmk;
    using STUIViews;
    using STUIViews.Backup;

    using DbrResources;

    public class RecoveryMediaMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the default view of DiskMasterFunctionalities so that its CurrentChanged handler
        /// stays attached. CollectionViewSource.GetDefaultView returns the same view that list
        /// controls bound directly to the collection use.
        /// </summary>
        private readonly ICollectionView itemsCollectionView;
        // Public Methods

        #region Constructors and Destructor

        public RecoveryMediaMainViewModel()
        {
            this.OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            this.SelectionChangedCommand = new DelegateCommand<object>(this.FunctionalityChanged, OnCanFunctionalityChanged);

            // Titles and descriptions are looked up once, here, so each item keeps the strings
            // that the translation manager returned at construction.
            this.DiskMasterFunctionalities = new ObservableCollection<FunctionalityListBoxItem>
                {
                   new FunctionalityListBoxItem { Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_001"), Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_002") },
                     new FunctionalityListBoxItem { Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_004"), Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_005") },
                      new FunctionalityListBoxItem { Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_006"), Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_007") },
                       new FunctionalityListBoxItem { Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_008"), Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_009") },
                        new FunctionalityListBoxItem { Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_010"), Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_011") }
                };

            this.itemsCollectionView = CollectionViewSource.GetDefaultView(this.DiskMasterFunctionalities);
            // Every move of the current item triggers navigation, whichever item became current.
            this.itemsCollectionView.CurrentChanged += (o, e) => this.myListSelectionChanged(o, e);
        }

        #endregion

        // Command Methods
        #region Navigation

        public ICommand SelectionChangedCommand { get; private set; }

        public ICommand OpenBackCommand { get; private set; }

        #endregion

        // Properties
        #region Properties

        public ObservableCollection<FunctionalityListBoxItem> DiskMasterFunctionalities { get; set; }

        /// <summary>
        /// Items and SelectedItem are plain auto-properties that raise no change notification.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FunctionalityListBoxItem> Items { get; set; }

        public FunctionalityListBoxItem SelectedItem { get; set; }
        #endregion

        #region Command methods

        #region Command Methods

        /// <summary>
        /// Goes back to the Simulation HomeViewModel, whose parameterless constructor wires up the
        /// page commands.
        /// </summary>
        private static void OpenBack(object o)
        {
            var view = new STUIViews.Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        #endregion

        private static bool OnCanFunctionalityChanged(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private void myListSelectionChanged(object sender, EventArgs e)
        {
            ViewBase view = new STUIViews.Common.MediaDeviceSelection();
            view.VM = new OsMedia.MediaDeviceSelectionViewModel();
            
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// Passes nulls because myListSelectionChanged ignores its arguments.
        /// </summary>
        private void FunctionalityChanged(object o)
        {
            this.myListSelectionChanged(null, null);
        }

        #endregion
    }
}
