/*
 * Offers two setups. The parameterless constructor wires commands that open the home, upgrade and
 * rescue-disk pages. The string constructor builds a yes/no prompt whose text and Yes action
 * depend on whether backup images and a rescue disk already exist. Yes opens the rescue-media page
 * and a process sub-view, writing the application-wide move-recovery-points flag before the
 * sub-view is built, and No returns home.
 */
using STUIComponents.RescueDisk;
using STUIMvvmCommon.ViewModel;
using System;
using System.Windows.Input;
using STUIViews.DiskMaster.Create;
using STUIViews.Upgrade;
using STUIViews;
using STUIViews.DiskMaster;
using STUIMvvmCommon.View;
using STUICore.Backup.SystemBackup;
using WeldeVia.Implementation.DiskMaster;
using WeldeVia.Implementation.DiskMaster.Create;
using WeldeVia.Implementation.Upgrade;

namespace WeldeVia.Implementation.QXHDD
{
    class QuantumViewModel : ViewModelBase
    {
        private string _text;

        public string Text
        {
            get { return _text; }
            // Raises change notification so that a bound view updates when the constructor sets
            // the prompt text.
            set { _text = value; OnPropertyChanged("Text"); }
        }
        public ICommand YesCommand { get; set; }
        public ICommand NoCommand { get; set; }
        public ICommand OpenBackCommand { get; private set; }
        public ICommand OpenUpgradePageCommand { get; set; }
        public ICommand OpenRescueDiskPageCommand { get; set; }

        /// <summary>
        /// Only the navigation commands are set here; YesCommand, NoCommand and Text stay null.
        /// </summary>
        public QuantumViewModel()
        {
            OpenUpgradePageCommand = new DelegateCommand<object>(OpenUpgradePage, OnCanOpenUpgradePage);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            OpenRescueDiskPageCommand = new DelegateCommand<object>(OpenRescueDiskPage, OnCanOpenRescueDiskPage);
        }

        private static void OpenBack(object o)
        {
            var view = new STUIViews.Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanOpenUpgradePage(object o)
        {
            return true;
        }

        private static void OpenUpgradePage(object o)
        {
            var view = new UpgradeMainView();
            ViewBase.ChangeMainView(view);
            view.VM = new UpgradeMainViewModel();
        }

        private static bool OnCanOpenRescueDiskPage(object o)
        {
            return true;
        }

        private static void OpenRescueDiskPage(object o)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel();
        }

        /// <summary>
        /// Whether images exist decides the Yes action: move them when at least one exists,
        /// otherwise just create the disk. An existing rescue disk changes only the prompt text.
        /// NoCommand is created without a can-execute predicate.
        /// </summary>
        public QuantumViewModel(String sd)
        {
            NoCommand = new DelegateCommand<object>(EndQXHDD);

            // With an image count of 0, the else branch is taken and the rescue disk is created
            // without moving anything.
            if (UserAlreadyCreatedFsb())
            {
                if (UserAlreadyCreatedRecueDisk())
                {
                    YesCommand = new DelegateCommand<object>(MoveFsbToQXHDD);
                    Text = "Ask the user if he wants to use thw QXHDD as rescue disk to replace the previous one....";

                }
                else
                {
                    YesCommand = new DelegateCommand<object>(MoveFsbToQXHDD);
                    Text = "Suggest the user to use the QXHDD as rescue disk and inform him that existing....";
                }
            }
            else
            {
                if (UserAlreadyCreatedRecueDisk())
                {
                    YesCommand = new DelegateCommand<object>(CreateRescueDisk);
                    Text = "Ask the uer if he wants to use the QXHDD as rescue disk to replace the previous one....";
                }
                else
                {
                    YesCommand = new DelegateCommand<object>(CreateRescueDisk);
                    Text = "Suggest the user to use the QXHDD as rescue disk....";
                }
            }
        }

        /// <summary>
        /// Opens the same page as MoveFsbToQXHDD but sets the move flag to false. The flag is
        /// written after the main view changes and before the process sub-view is created.
        /// </summary>
        private void CreateRescueDisk(object obj)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel();

            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested = false;
            var secondView = new ProcessView();
            secondView.VM = new ProcessViewModel();
            ViewBase.ChangeSubView(secondView, true);
        }

        private void EndQXHDD(object obj)
        {
            var view = new STUIViews.Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        /// <summary>
        /// Sets the move flag to true, after the main view changes and before the process sub-view
        /// is created.
        /// </summary>
        private void MoveFsbToQXHDD(object obj)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel();
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested = true;

            var secondView = new ProcessView();
            secondView.VM = new ProcessViewModel();
            ViewBase.ChangeSubView(secondView, true);
        }

        /// <summary>
        /// True for an image count of 1 or more.
        /// </summary>
        private bool UserAlreadyCreatedFsb()
        {
            return STImageManagement.GetFsbCount() > 0;
        }

        /// <summary>
        /// Creates a new helper on every call.
        /// </summary>
        private bool UserAlreadyCreatedRecueDisk()
        {
            var rescueDiskHelper = new StMasterDiskHelper();
            return rescueDiskHelper.IsThereAnStMasterDiskAlreadyMade();
        }
    }
}
