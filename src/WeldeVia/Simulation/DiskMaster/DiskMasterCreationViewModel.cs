/*
 * Backs the rescue media creation screen with one command. Cancelling rebuilds the
 * RescueMediaCreateNew view with a new DiskMasterCreateNewViewModel and swaps it in through
 * ViewBase.ChangeSubView.
 */
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIViews.DiskMaster;
using ViewBase = STUIMvvmCommon.View.ViewBase;


namespace WeldeVia.Simulation.DiskMaster
{
    public class DiskMasterCreationViewModel : ViewModelBase
    {
        #region [ Contructors ]

        public DiskMasterCreationViewModel()
        {
            // initialize commands
            CancelRescueDiskCreationCommand = new DelegateCommand<object>(CancelCreation, OnCanCancelCreation);
        }


        #endregion

        #region [ Commands ]

        public ICommand CancelRescueDiskCreationCommand { get; private set; }



        #endregion

        #region [ CommandMethods ]

        private static void CancelCreation(object o)
        {
            // A new view model is built on each cancel, so the start screen begins from its
            // constructor state.
            var drive = new RescueMediaCreateNew();
            drive.VM = new DiskMasterCreateNewViewModel();
            ViewBase.ChangeSubView(drive, true);
        }


        #endregion

        #region [ CanMethods ]

        private static bool OnCanCancelCreation(object o)
        {
            return true;
        }

        #endregion

    }
}
