/*
 * Drive selection screen whose validate and cancel commands take the same route: each rebuilds
 * RescueMediaCreateNew with a new DiskMasterCreateNewViewModel and shows it as the sub view.
 * Neither command reads its parameter, so no chosen drive is passed on to the next screen.
 */
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIViews.DiskMaster;
using ViewBase = STUIMvvmCommon.View.ViewBase;


namespace WeldeVia.Simulation.DiskMaster
{
    public class DiskMasterDriveSelectionViewModel : ViewModelBase
    {
        #region [ Contructors ]

        public DiskMasterDriveSelectionViewModel()
        {
            // initialize commands
            ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
            CancelDriveCommand = new DelegateCommand<object>(CancelDriveSelection, OnCanCancelDriveSelection);
        }


        #endregion

        #region [ Commands ]

        public ICommand ValidateDriveCommand { get; private set; }
        public ICommand CancelDriveCommand { get; private set; }



        #endregion

        #region [ CommandMethods ]


        private static void ValidateDriveSelection(object o)
        {
            // Identical to CancelDriveSelection, so a change to the target screen has to be made
            // in both handlers.
            var sub = new RescueMediaCreateNew();
            sub.VM = new DiskMasterCreateNewViewModel();
            ViewBase.ChangeSubView(sub, true);
        }


        private static void CancelDriveSelection(object o)
        {
            var sub = new RescueMediaCreateNew();
            sub.VM = new DiskMasterCreateNewViewModel();
            ViewBase.ChangeSubView(sub, true);
        }


        #endregion

        #region [ CanMethods ]
        /// <summary>
        /// The callback returns true whatever argument the command receives.
        /// </summary>
        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelDriveSelection(object o)
        {
            return true;
        }



        #endregion

    }
}
