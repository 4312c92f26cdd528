/*
 * Drives the first screen of application, driver and utility restore. On construction it clears
 * the shared restore selection held by ApplicationEnvironment and shows how many items of each
 * kind AppDrvHandler reports. Each of the three commands records the chosen RecoveryType in that
 * shared selection and then replaces the main view: applications and utilities go to an
 * AdrListView, while drivers go to a DriversCategoryView where a category is picked first. Later
 * screens read the selection from the same singleton, so the type is written before the next view
 * is built.
 */
using System.Windows.Input;
using STUIComponents.AppDrvRestore;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Restore.AdrRestore;

namespace WeldeVia.Implementation.Restore.Adr
{
    public class AdrRestoreMainViewModel : ViewModelBase
    {
        private int appsCount;
        private int driversCount;
        private int utilsCount;
        #region Constructor
        public AdrRestoreMainViewModel()
        {
            OpenAppsListCommand               = new DelegateCommand<object>(OpenAppsList, OnCanOpenAppsList);
            OpenDriversListCommand      = new DelegateCommand<object>(OpenDriversList, OnCanOpenDriversList);
            OpenUtilsListCommand             = new DelegateCommand<object>(OpenUtilsList, OnCanOpenUtilsList);

            // Clears any type, driver category or item left from an earlier pass, so coming back
            // to this screen starts a fresh selection.
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.Initialize();

            AppDrvHandler adrHandler = new AppDrvHandler();
            // Initialize runs before the count queries. The counts are read once here and are not
            // refreshed afterwards.
            adrHandler.Initialize();

            AppsCount = adrHandler.GetApplicationsCount();
            DriversCount = adrHandler.GetDriversCount();
            UtilsCount = adrHandler.GetUtilitiesCount();
        }
        #endregion

        #region Proprieties
        public ICommand OpenAppsListCommand { get; private set; }

        public ICommand OpenDriversListCommand { get; private set; }

        public ICommand OpenUtilsListCommand { get; private set; }

        public int AppsCount
        {
            get { return appsCount; }
            set
            {
                // PropertyChanged is raised only when the value differs, so assigning the same
                // count again does not refresh bindings.
                if (value != appsCount)
                {
                    appsCount = value;
                    OnPropertyChanged("AppsCount");
                }
            }
        }

        public int DriversCount
        {
            get { return driversCount; }
            set
            {
                if (value != driversCount)
                {
                    driversCount = value;
                    OnPropertyChanged("DriversCount");
                }
            }
        }

        public int UtilsCount
        {
            get { return utilsCount; }
            set
            {
                if (value != utilsCount)
                {
                    utilsCount = value;
                    OnPropertyChanged("UtilsCount");
                }
            }
        }

        
        #endregion

        private static void OpenAppsList(object o)
        {
            // The type is written before AdrListViewModel is constructed, so it is already in
            // place when the list view model is created.
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType = RecoveryType.Application;

            AdrListView adrListView = new AdrListView
                {
                    VM = new AdrListViewModel()
                };
            
            ViewBase.ChangeMainView(adrListView, true);
        }

        private static void OpenUtilsList(object o)
        {
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType = RecoveryType.Utility;

            AdrListView adrListView = new AdrListView
                {
                    VM = new AdrListViewModel()
                };

            ViewBase.ChangeMainView(adrListView, true);
        }

        private static void OpenDriversList(object o)
        {
            // Only RecoveryType is set here. DriverType stays Unknown until a category is chosen
            // on the next screen.
            ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType = RecoveryType.Driver;

            DriversCategoryView driversCategoryView = new DriversCategoryView
                {
                    VM = new DriversCategoryViewModel()
                };
            
            ViewBase.ChangeMainView(driversCategoryView, true);
        }
        /// <summary>
        /// All three can-execute checks return true, so the commands themselves never disable their
        /// buttons.
        /// </summary>
        private static bool OnCanOpenUtilsList(object o)
        {
            return true;
        }

        private static bool OnCanOpenAppsList(object o)
        {
            return true;
        }

        private static bool OnCanOpenDriversList(object o)
        {
            return true;
        }
    }
}
