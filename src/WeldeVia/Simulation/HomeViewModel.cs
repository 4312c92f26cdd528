/*
 * Drives the simulated home page. The parameterless constructor binds two commands, and each
 * command builds a fresh view and view model and hands the view to ViewBase.ChangeMainView.
 */
namespace WeldeVia.Simulation
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using STUIMvvmCommon.Service.FrameworkDialogs.OpenFile;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Backup;

    using DbrResources;

    public class HomeViewModel : ViewModelBase
    {
        #region Constructors

        public HomeViewModel()
        {
            this.OpenBackupPageCommand = new DelegateCommand<object>(OpenBackupPage, OnCanOpenBackupPage);
            this.OpenRescueDiskPageCommand = new DelegateCommand<object>(OpenRescueDiskPage, OnCanOpenRescueDiskPage);
        }

        public HomeViewModel(STUIMvvmCommon.Service.IDialogService dialogService, Func<IOpenFileDialog> openFileDialogFactory)
        {
        }

        #endregion

        #region Navigation

        public ICommand OpenBackupPageCommand { get; private set; }

        public ICommand OpenRescueDiskPageCommand { get; private set; }

        public ICommand OpenRecoveryMediaPageCommand { get; private set; }

        #endregion

        #region Command methods

        /// <summary>
        /// A new view and view model are created on every execution, so nothing from an earlier
        /// visit is reused.
        /// </summary>
        private static void OpenBackupPage(object o)
        {
            var view = new BackupMainView();
            ViewBase.ChangeMainView(view, false);
            view.VM = new BackupMainViewModel();
        }

        private static void OpenRescueDiskPage(object o)
        {
            // Uses the Simulation DiskMaster view model, not the Implementation one that
            // ViewModelImplementationFactory maps RescueDiskMain to.
            var view = new STUIViews.DiskMaster.RescueMediaMain();
            view.VM = new WeldeVia.Simulation.DiskMaster.DiskMasterMainViewModel();
            ViewBase.ChangeMainView(view, false);
        }

        /// <summary>
        /// Each can-execute handler returns true unconditionally, so these commands are always
        /// enabled.
        /// </summary>
        private static bool OnCanOpenBackupPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenRescueDiskPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenRecoveryMediaPage(object o)
        {
            return true;
        }

        #endregion
    }
}
