/*
 * Backs the rescue media start screen. CreateRescueDisk swaps the sub view to RescueMediaCreation
 * backed by a new DiskMasterCreationViewModel, and that view model's cancel command builds this
 * screen again, so the two screens form a round trip with fresh instances each way. Both commands
 * report that they can always execute.
 */
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIViews.DiskMaster;
using ViewBase = STUIMvvmCommon.View.ViewBase;


namespace WeldeVia.Simulation.DiskMaster
{
    public class DiskMasterCreateNewViewModel : ViewModelBase
    {
        #region [ Contructors ]

        public DiskMasterCreateNewViewModel()
        {
            // initialize commands
            OpenCreateRescueDiskCommand = new DelegateCommand<object>(CreateRescueDisk, OnCanCreateRescueDisk);
            OpenChangeDriveCommand = new DelegateCommand<object>(ChangeDrive, OnCanChangeDrive);                        
        }


        #endregion

        #region [ Commands ]
        public ICommand OpenCreateRescueDiskCommand { get; private set; }
        public ICommand OpenChangeDriveCommand { get; private set; }



        #endregion

        #region [ CommandMethods ]


        private static void CreateRescueDisk(object o)
        {
            // This view model holds no state, and a new one is built on the way back, so nothing
            // travels between the two screens.
            var sub = new RescueMediaCreation(); 
            sub.VM = new DiskMasterCreationViewModel();
            ViewBase.ChangeSubView(sub, true);
        }

        private static void ChangeDrive(object o)
        {
            
        }


        #endregion



        #region [ CanMethods ]

        private static bool OnCanCreateRescueDisk(object o)
        {
            return true;
        }

        private static bool OnCanChangeDrive(object o)
        {
            return true;
        }

        #endregion

    }
}
