/*
 * Drives the migration notification screen. On construction it switches the app into migration
 * mode, writes "0" to the CurrentMigrationStep registry value when that value is absent, starts in
 * the Downsize state and asks a LocalBackupHandler for the backup location. That lookup reports
 * back through a callback, which shows the break option only when the repository location is found
 * on a network drive. ChooseCommand runs RedirAction, which picks the next screen from
 * CurrentMigrationState: the delete view for Downsize, the archive view for Archive, and otherwise
 * the end view after a new repository chain is created and the step is set to "1".
 */
using System;
using System.Windows;
using System.Windows.Input;
using STUIViews.Manage.Archive;
using STUIViews.Manage.Delete;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIComponents.SystemBackup;
using STUICore.Backup.SystemBackup;
using STUIViews.Migration;
using WeldeVia.Implementation.Manage.Archive;
using WeldeVia.Implementation.Manage.Delete;
using STUICore.Migration;
using STUICore;
using TranslateFrmk;
using System.Windows.Threading;
using STUICore.Core;

namespace WeldeVia.Implementation.Migration
{
    public class MigrationNotificationViewModel : ViewModelBase
    {
        #region Properties

        private MigrationState _currentMigrationState;
        public MigrationState CurrentMigrationState
        {
            get { return _currentMigrationState; }
            set
            {
                _currentMigrationState = value;
                // Raises the change notification so that bound views pick up the new state.
                OnPropertyChanged("CurrentMigrationState");
            }
        }

        private bool _isBreakVisible;
        public bool IsBreakVisible
        {
            get { return _isBreakVisible; }
            set
            {
                _isBreakVisible = value;
                OnPropertyChanged("IsBreakVisible");
            }
        }

        public ICommand ChooseCommand
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        public MigrationNotificationViewModel()
        {
            MigrationSingleton.Instance.IsMigrationMode = true;
            string currentmigrationstep = RegistryHelper.ReadInRegistryDataSafe("CurrentMigrationStep");

            // Only a missing or empty value is seeded with "0", so a step already stored is kept.
            if (string.IsNullOrEmpty(currentmigrationstep))
            {
                RegistryHelper.WriteInRegistryDataSafe("CurrentMigrationStep", "0");
            }

            // The state always starts at Downsize, whatever step the registry holds.
            CurrentMigrationState = MigrationState.Downsize;

            ChooseCommand = new DelegateCommand<object>(RedirAction);

            IsBreakVisible = false;
            GetFsbLocation();
        }

        #endregion

        #region private
        void GetFsbLocation()
        {
            // The handler is created once and reused, and its callback is assigned before the
            // lookup starts.
            if (_lbh == null)
            {
                _lbh = new LocalBackupHandler();
                _lbh.GetFsbLocationDoneFunc = GetFsbLocationDone;
            }
            _lbh.GetFsbLocation();
        }

        LocalBackupHandler _lbh;

        /// <summary>
        /// When the repository location is missing, nothing changes and IsBreakVisible stays false.
        /// </summary>
        void GetFsbLocationDone(bool isrepolocationmissing, BkpDrvInfo drvinfo)
        {
            if (!isrepolocationmissing)
            {
                if (drvinfo.Type.Equals(DriveTypeEnum.Network))
                {
                    // Invoke runs the setter on the UI thread, whatever thread reports the lookup
                    // result.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            IsBreakVisible = true;
                        }));
                }
            }
        }

        /// <summary>
        /// The argument is ignored; only CurrentMigrationState decides the target screen.
        /// </summary>
        private void RedirAction(object obj)
        {
            if (CurrentMigrationState.Equals(MigrationState.Downsize))
            {
                //Redirect to Delete
                string maintitle = GenericTranslateManager.GetInstance().getValueByKey("IDS_MNGE_002");
                var migrationmainview = new MigrationMainView();
                var migrationmainviewmodel = new MigrationMainViewModel(maintitle);
                migrationmainview.VM = migrationmainviewmodel;
                // The main view is replaced first, and the delete screen is then shown as its sub
                // view.
                ViewBase.ChangeMainView(migrationmainview, true);

                var deletemainview = new DeleteMainView();
                deletemainview.VM = new DeleteMainViewModel();
                ViewBase.ChangeSubView(deletemainview, true);
            }
            else if (CurrentMigrationState.Equals(MigrationState.Archive))
            {
                //Redirect to Archive
                string maintitle = GenericTranslateManager.GetInstance().getValueByKey("IDS_MNGE_004");
                var migrationmainview = new MigrationMainView();
                var migrationmainviewmodel = new MigrationMainViewModel(maintitle);
                migrationmainview.VM = migrationmainviewmodel;
                // The archive branch uses the same two-step swap, with a different title key and
                // the archive screen as the sub view.
                ViewBase.ChangeMainView(migrationmainview, true);

                var archivemainview = new ArchiveMainView();
                archivemainview.VM = new ArchiveMainViewModel();
                ViewBase.ChangeSubView(archivemainview, true);
            }
            else
            {
                //Redirect to MigrationEndView
                LocalBackupHandler.CreateNewRepoChain();

                // The step is set to "1" only after the new repository chain has been created.
                RegistryHelper.WriteInRegistryDataSafe("CurrentMigrationStep", "1");
                MigrationEndView endview = new MigrationEndView();
                endview.VM = new MigrationEndViewModel();
                ViewBase.ChangeMainView(endview, true);
            }
        }
        #endregion
    }
}
