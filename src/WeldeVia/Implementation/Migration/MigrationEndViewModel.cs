/*
 * Ends the migration flow. Both commands first write CurrentWindows and delete
 * CurrentMigrationStep in the registry. HomePageCommand then goes to the home view.
 * ContinueCommand goes to the upgrade screen when the system is not upgraded, or otherwise to the
 * backup view with the system backup sub-view.
 */
using WeldeVia.Implementation.Backup.System;
using STUIViews.Backup.SystemBackup;
using STUIViews.Upgrade;

namespace WeldeVia.Implementation.Migration
{
    using System.Windows.Input;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;

    public class MigrationEndViewModel : ViewModelBase
    {
        private bool _isUpgrade;

        public ICommand ContinueCommand { get; set; }

        public ICommand HomePageCommand { get; set; }

        public bool IsUpgrade
        {
            get
            {
                return _isUpgrade;
            }

            set
            {
                _isUpgrade = value;
                OnPropertyChanged("IsUpgrade");
            }
        }

        public MigrationEndViewModel()
        {
            ContinueCommand = new DelegateCommand<object>(Continue);
            HomePageCommand = new DelegateCommand<object>(GoToHome);
            // Read once here; later changes to the system are not reflected while this screen is
            // shown.
            IsUpgrade = STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded();
        }

        /// <summary>
        /// Called by both commands before they navigate, so either way out of this screen records
        /// the same registry state.
        /// </summary>
        private static void UpdateRegistryEntriesForMigration()
        {
            STUICore.Core.RegistryHelper.WriteInRegistryDataSafe("CurrentWindows", "WIN8");
            STUICore.Core.RegistryHelper.DeleteInRegistryDataSafe("CurrentMigrationStep");
        }

        private void GoToHome(object obj)
        {
            UpdateRegistryEntriesForMigration();
            Home home = new Home { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(home, true);
        }

        private void Continue(object obj)
        {
            UpdateRegistryEntriesForMigration();
            // A system that is not upgraded goes to the upgrade screen; an upgraded one goes to
            // the backup screens.
            if (!IsUpgrade)
            {
                var view = new UpgradeMainView { VM = new WeldeVia.Implementation.Upgrade.UpgradeMainViewModel() };
                ViewBase.ChangeMainView(view, true);
            }
            else
            {
                var view = new STUIViews.Backup.BackupMainView { VM = new WeldeVia.Implementation.Backup.BackupMainViewModel() };
                ViewBase.ChangeMainView(view, true);
                // The system backup sub-view is set only after the backup main view has replaced
                // the main view.
                var subView = new SystemBackupMainView { VM = new SystemBackupMainViewModel() };
                ViewBase.ChangeSubView(subView, true);
            }
        }
    }
}
