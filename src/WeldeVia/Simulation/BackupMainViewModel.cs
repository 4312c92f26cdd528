/*
 * Exposes five navigation commands whose can-execute callbacks all return true, so none of them is
 * ever disabled. OpenBack builds a fresh Home view with a new HomeViewModel and hands it to
 * ViewBase.ChangeMainView, so nothing from this screen is carried back to Home.
 */
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIViews;
using ViewBase = STUIMvvmCommon.View.ViewBase;


namespace WeldeVia.Simulation
{
    public class BackupMainViewModel : ViewModelBase
    {
        #region [ Contructors ]

        public BackupMainViewModel()
        {
            // initialize commands
            OpenEditExclusionCommand = new DelegateCommand<object>(OpenEditExclusion, OnCanOpenEditExclusion);
            OpenEditFrequencyCommand = new DelegateCommand<object>(OpenEditFrequency, OnCanOpenEditFrequency);
            OpenEditLocationCommand = new DelegateCommand<object>(OpenEditLocation, OnCanOpenEditLocation);
            // OpenBackupCommand and OpenBackCommand share the OpenBack handler and the same
            // can-execute check, so either binding returns to the Home view.
            OpenBackupCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
        }


        #endregion

        #region [ Commands ]

        public ICommand OpenEditExclusionCommand { get; private set; }
        public ICommand OpenEditFrequencyCommand { get; private set; }
        public ICommand OpenEditLocationCommand { get; private set; }
        public ICommand OpenBackupCommand { get; private set; }
        public ICommand OpenBackCommand { get; private set; }



        #endregion

        #region [ CommandMethods ]


        private static void OpenEditExclusion(object o)
        {
        }

        private static void OpenEditFrequency(object o)
        {
        }

        private static void OpenEditLocation(object o)
        {
        }

        private static void OpenBack(object o)
        {
            // A new view and view model are created on each call, and VM is assigned before the
            // swap so the Home view already has it when ChangeMainView receives it.
            var main = new STUIViews.Home();
            main.VM = new Home.HomeViewModel();
            // The second argument is false here, while DiskMasterMainViewModel.OpenBack passes
            // true for the same Home navigation.
            ViewBase.ChangeMainView(main, false);
        }


        #endregion

        #region [ CanMethods ]
        /// <summary>
        /// Each can-execute callback ignores its argument and returns true.
        /// </summary>
        private static bool OnCanOpenEditExclusion(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditFrequency(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditLocation(object o)
        {
            return true;
        }


        private static bool OnCanOpenBack(object o)
        {
            return true;
        }



        #endregion

    }
}
