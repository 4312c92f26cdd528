/*
 * Loads the recoverable drivers, applications or utilities for the recovery type held in the
 * shared application environment and lets the user pick one to install. The constructor hooks a
 * single completion callback to the handler's three done events and then starts the matching
 * fetch. That callback fills ItemsList and preselects its first entry. The install command writes
 * the selection back into the shared user selection before showing the restore process view. The
 * back command leaves for the driver category view or the restore main view, depending on the same
 * recovery type.
 */
using System.Collections.Generic;
using STUICore.RecoveryMedia.Adr;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using System.Collections.ObjectModel;
using STUIViews.Restore.AdrRestore;
using STUIComponents.AppDrvRestore;

namespace WeldeVia.Implementation.Restore.Adr
{
    /// <summary>
    /// Represents AdrListViewModel
    /// </summary>
	public class AdrListViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced with a new instance on every load rather than cleared.
        /// </summary>
        private ObservableCollection<RecoveryItem> itemsList;
        private RecoveryItem selectedItem;
        private bool isSelectionStarted;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdrListViewModel()
        {
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            OpenInstallAdrCommand = new DelegateCommand<object>(OpenInstallAdr, OnCanOpenInstallAdr);
            IsSelectionStarted = false;
            AppDrvHandler handler = new AppDrvHandler();
            // All three done events go to one callback because each fetch yields the same list of
            // items. They are hooked before any fetch starts, so a result raised during the call
            // itself is still received.
            handler.GetUtilitiesInfosDoneFunc += new AppDrvHandler.GetRecoveryInfosDoneFunction(GetAppDrvInfosDone);
            handler.GetApplicationsInfosDoneFunc += new AppDrvHandler.GetRecoveryInfosDoneFunction(GetAppDrvInfosDone);
            handler.GetDriversInfosDoneFunc += new AppDrvHandler.GetRecoveryInfosDoneFunction(GetAppDrvInfosDone);
            // Only the driver, application and utility types are handled; any other value leaves
            // Title null and requests no list.
            switch (ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType)
            {
                case RecoveryType.DRIVER:
                    Title = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_INSTALL_APP_LIST");
                    // Drivers are narrowed further by the driver type from the same shared
                    // selection.
                    handler.GetDrivers(ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.DriverType);
                    break;
                case RecoveryType.APPLICATION:
                    Title = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_INSTALL_APP_LIST");
                    handler.GetApplications();
                    break;
                case RecoveryType.UTILITY:
                    Title = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_INSTALL_APP_LIST");
                    handler.GetUtilities();
                    break;
            }
        }

        /// <summary>
        /// Handles open back command
        /// </summary>
        public global::System.Windows.Input.ICommand OpenBackCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Handles open install application or driver command
        /// </summary>
        public global::System.Windows.Input.ICommand OpenInstallAdrCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the items list loaded
        /// </summary>
        public ObservableCollection<RecoveryItem> ItemsList
        {
            get { return itemsList; }
            set
            {
                itemsList = value;
                OnPropertyChanged("ItemsList");
            }
        }

        /// <summary>
        /// Gets or sets the selected item
        /// </summary>
        public RecoveryItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Gets or sets if the selection is allowed
        /// </summary>
        public bool IsSelectionStarted
        {
            get { return isSelectionStarted; }

            // Notifies only on an actual change, so assigning the same value again raises nothing.
            set
            {
                if (value != isSelectionStarted)
                {
                    isSelectionStarted = value;
                    OnPropertyChanged("IsSelectionStarted");
                }
            }
        }

        /// <summary>
        /// Gets or sets the view title
        /// </summary>
        public string Title
        {
            // Set only in the constructor and raises no change notification.
            get;
            set;
        }

        private static void OpenBack(object o)
        {
            // Drivers return to their category view; every other type rebuilds the restore main
            // view and its sub view.
            if (ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType == RecoveryType.DRIVER)
            {
                DriversCategoryView driversCategoryView = new DriversCategoryView();
                driversCategoryView.VM = new DriversCategoryViewModel();
                ViewBase.ChangeMainView(driversCategoryView, true);
            }
            else
            {
                RestoreMainViewModel restoreMainViewModel = new RestoreMainViewModel();
                STUIViews.Restore.RestoreMain restoreMainView = new STUIViews.Restore.RestoreMain();
                restoreMainView.VM = restoreMainViewModel;
                ViewBase.ChangeMainView(restoreMainView, true);
                // The feature index is set only after the main view is installed, and the sub view
                // is changed after that.
                restoreMainViewModel.SelectedFeatureIndex = 2;

                MainView mainView = new MainView();
                mainView.VM = new AdrRestoreMainViewModel();
                ViewBase.ChangeSubView(mainView, true);
            }
        }

        /// <summary>
        /// Both can-execute checks return true, so the commands stay enabled even when nothing is
        /// selected.
        /// </summary>
        private static bool OnCanOpenInstallAdr(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private void GetAppDrvInfosDone(List<RecoveryItem> recoveryItems)
        {
            // Assigning a fresh collection raises the ItemsList notification once; the Add calls
            // that follow notify through the collection itself.
            ItemsList = new ObservableCollection<RecoveryItem>();

            foreach (RecoveryItem item in recoveryItems)
            {
                ItemsList.Add(item);
            }

            // With an empty result, SelectedItem keeps whatever it held before.
            if (ItemsList.Count > 0)
            {
                SelectedItem = ItemsList[0];
            }
        }

        private void OpenInstallAdr(object o)
        {
            // Stored in the shared selection before the process view model is created; if nothing
            // was loaded, this stores null.
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RestoreItem = SelectedItem;
            RestoreProcessView restoreProcessView = new RestoreProcessView();
            restoreProcessView.VM = new RestoreProcessViewModel();
            ViewBase.ChangeMainView(restoreProcessView, true);
        }
    }
}
