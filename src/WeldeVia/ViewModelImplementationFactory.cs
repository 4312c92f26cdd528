/*
 * Maps each ViewModelEnum value to a new view model from the Implementation namespaces, behind a
 * lazily created single instance. The first GetInstance call runs the private constructor, which
 * registers the dialog service and the window mappings with the ServiceLocator. View models that
 * resolve IDialogService, such as the OsMedia MediaCreationViewModel, rely on that registration.
 * GetViewModel builds a fresh object on every call and returns null for unmapped values.
 */
namespace WeldeVia
{

    using STUIMvvmCommon;
    using STUIMvvmCommon.ViewModel;


    using WeldeVia.Implementation;
    using STUIMvvmCommon.Service;

    using WeldeVia.Simulation;

    /// <summary>
    /// The constructor is private, so ViewModelFactory can reach this class only through
    /// GetInstance.
    /// </summary>
    public class ViewModelImplementationFactory : IViewModelFactory
    {
        // Constructeurs - Destructeur

        #region Constructors and Destructor

        // Singleton pattern
        private ViewModelImplementationFactory()
        {
            // Registration sits in the constructor so that it runs only when the single instance
            // is first created.
            Init();
        }

        #endregion

        // Méthodes statiques
        #region Public Static Methods

        public static IViewModelFactory GetInstance()
        {
            // The null-coalescing assignment creates the instance on the first call and returns
            // the stored one afterwards.
            return instance ?? (instance = new ViewModelImplementationFactory());
        }

        #endregion

        // Méthodes
        #region Public Methods and Operators

        public ViewModelBase GetViewModel(ViewModelEnum viewModelType)
        {
            // Stays null when no case matches, and that null is what callers receive for unmapped
            // values.
            ViewModelBase viewModel = null;
            switch (viewModelType)
            {
                case ViewModelEnum.mainWindow:
                    {
                        viewModel = new MainWindowViewModel();
                        break;
                    }

                case ViewModelEnum.Exclusions:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.System.ExclusionsViewModel();
                        break;
                    }
                // Both home variants share one view model; this method does not distinguish
                // between them.
                case ViewModelEnum.HomeDiskMaster:
                case ViewModelEnum.Home:
                    {
                        viewModel = new WeldeVia.Implementation.HomeViewModel();
                        break;
                    }

                case ViewModelEnum.DataFrequency:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.Data.FrequencyViewModel();
                        break;
                    }

                case ViewModelEnum.SystemFrequency:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.System.FrequencyViewModel();
                        break;
                    }

                case ViewModelEnum.CloudFrequency:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.CloudBackup.Schedule.CloudBackupFrequencyViewModel();
                        break;
                    }

                // SystemMain, DataMain and CloudBackupMain reuse BackupMainViewModel with a
                // Features value that selects the area. BackupMain uses the constructor without
                // one.
                case ViewModelEnum.SystemMain:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.BackupMainViewModel(WeldeVia.Implementation.Backup.Features.System);
                        break;
                    }

                case ViewModelEnum.DataMain:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.BackupMainViewModel(WeldeVia.Implementation.Backup.Features.Data);
                        break;
                    }

                case ViewModelEnum.BackupMain:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.BackupMainViewModel();
                        break;
                    }
                case ViewModelEnum.SystemCreateProcess:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.System.CreateProcessViewModel();
                        break;
                    }

                case ViewModelEnum.DataCreateProcess:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.Data.CreateProcessViewModel();
                        break;
                    }

                case ViewModelEnum.DriveTypeSelectionViewModel:
                    {
                        viewModel = new WeldeVia.Implementation.RecoveryMedia.RMC.DeviceTypeSelectionViewModel();
                        break;
                    }

                case ViewModelEnum.ProtectionIndex:
                    {
                        viewModel = new WeldeVia.Implementation.ProtectionIndex.ProtectionIndexMainViewModel();
                        break;
                    }

                case ViewModelEnum.UpgradeMainViewModel:
                    {
                        viewModel = new WeldeVia.Implementation.Upgrade.UpgradeMainViewModel();
                        break;
                    }

                case ViewModelEnum.BackupSystemHome:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.System.SystemBackupMainViewModel();
                        break;
                    }

                case ViewModelEnum.USBRestoreMainViewModel:
                    {
                        viewModel = new WeldeVia.Implementation.RecoveryMedia.RMC.UsbDriveSelectionViewModel();
                        break;
                    }

                // This MediaCreationViewModel comes from RecoveryMedia.RMC in the Implementation
                // namespace, not from the OsMedia simulation class of the same name.
                case ViewModelEnum.USBRestoreSummaryViewModel:
                    {
                        viewModel = new WeldeVia.Implementation.RecoveryMedia.RMC.MediaCreationViewModel();
                        break;
                    }

                case ViewModelEnum.CloudBackupMain:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.BackupMainViewModel(WeldeVia.Implementation.Backup.Features.Cloud);
                        break;
                    }

                case ViewModelEnum.CloudCreateProcess:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.CloudBackup.CloudBackupCreateProcessViewModel();
                        break;
                    }

                case ViewModelEnum.Restore:
                    {
                        viewModel = new WeldeVia.Implementation.Restore.RestoreMainViewModel();
                        break;
                    }

                case ViewModelEnum.DataRestore:
                    {
                        viewModel = new WeldeVia.Implementation.Restore.Data.IndexContentViewModel();
                        break;
                    }

                case ViewModelEnum.NotificationMain:
                    {
                        viewModel = new WeldeVia.Implementation.Notification.NotificationMainViewModel();
                        break;
                    }

                case ViewModelEnum.OpenFileCloudHome:
                    {
                        viewModel = new WeldeVia.Implementation.Backup.CloudBackup.CloudBackupMainViewModel();
                        break;
                    }

                case ViewModelEnum.ActivityLogViewModel:
                    {
                        viewModel = new WeldeVia.Implementation.ActivityLog.ActivityLogViewModel();
                        break;
                    }

                case ViewModelEnum.AvailableQuantumVersionViewModel:
                    {
                        viewModel = new WeldeVia.Implementation.QXHDD.QuantumViewModel();
                        break;
                    }

                // Yields the Implementation DiskMasterMainViewModel, whereas the simulated home
                // page builds the Simulation one directly.
                case ViewModelEnum.RescueDiskMain:
                    {
                        viewModel = new WeldeVia.Implementation.DiskMaster.DiskMasterMainViewModel();
                        break;
                    }
            }

            return viewModel;
        }

        /// <summary>
        /// Returns the ApplicationEnvironment singleton; no state of this factory is involved.
        /// </summary>
        public ApplicationEnvironment GetApplicationEnvironment()
        {
            return ApplicationEnvironment.GetInstance();
        }
        #endregion

        #region Private Static Methods

        /// <summary>
        /// Called only from the private constructor, so these registrations run once for the single
        /// factory instance.
        /// </summary>
        private static void Init()
        {
            // Register dialog service
            ServiceLocator.RegisterSingleton<IDialogService, DialogService>();
            ServiceLocator.RegisterSingleton<IWindowViewModelMappings, WindowViewModelMappings>();
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Holds the single instance once it is created, typed as the interface that GetInstance
        /// returns.
        /// </summary>
        private static IViewModelFactory instance;

        #endregion
    }
}
