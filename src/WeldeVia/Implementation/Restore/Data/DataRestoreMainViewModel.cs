/*
 * Backs the data-restore landing screen with commands that start a restore flow. Each one resets
 * the application's shared restore profile and swaps the main view. One opens the backed-up
 * content browser tagged as coming from this screen; another opens the index search view with this
 * object as its caller.
 */
using System.Windows.Input;
using STUICore.Backup;
using STUICore.Restore.Common;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Restore.DataRestore;
using STUIComponents.SelectiveRecovery;
using STDataManagementLogic.ViewModels;
using STUIViews;

namespace WeldeVia.Implementation.Restore.Data
{
    public class DataRestoreMainViewModel : ViewModelBase
    {
        public DataRestoreMainViewModel()
        {
            this.OpenBackedUpDataContentCommand = new DelegateCommand<object>(OpenBackedUpDataContent, OnCanOpenBackedUpDataContent);
            this.OpenBackedUpDataFromRepoContentCommand = new DelegateCommand<object>(OpenBackedUpDataFromRepoContent, OnCanOpenBackedUpDataFromRepoContent);
             this.OpenIndexContentCommand = new DelegateCommand<object>(OpenIndexContent, OnCanOpenIndexContent);
           
        }

        #region ICommands
        public ICommand OpenBackedUpDataContentCommand { get; set; }
        public ICommand OpenBackedUpDataFromRepoContentCommand { get; set; }
        public ICommand OpenIndexContentCommand { get; set; }
     
        #endregion

        #region Command relaying
        private void OpenBackedUpDataContent(object o)
        {
            // A fresh RestoreProfile replaces whatever an earlier flow left in the process-wide
            // environment, so earlier selections do not carry over; RestoreProcessViewModel later
            // reads this same profile.
            ApplicationEnvironment.GetInstance().RestoreProfile = new RestoreProfile();
            DataRestoreContentView dataRestoreContentView = new DataRestoreContentView();
            dataRestoreContentView.VM = new ContentViewModel() { VMFrom = ContentViewModel.WindowFrom.DataMainView };
            ViewBase.ChangeMainView(dataRestoreContentView, true);
        }

        private void OpenBackedUpDataFromRepoContent(object o)
        {
          
        }

        private void OpenIndexContent(object o)
        {
            ApplicationEnvironment.GetInstance().RestoreProfile = new RestoreProfile();

            IndexContentViewModel icVm = new IndexContentViewModel();
            // Setting Caller links the search view model back to the screen that opened it.
            icVm.Caller = this;

           DataIndexRestoreContentView dataRestoreContentView = new DataIndexRestoreContentView();
           dataRestoreContentView.VM = icVm;
           ViewBase.ChangeMainView(dataRestoreContentView, true);
        }
   
        #endregion
        #region Enable commands
        /// <summary>
        /// All three enable checks return true, so each command is always available.
        /// </summary>
        private static bool OnCanOpenBackedUpDataContent(object o)
        {
            return true;
        }

        private static bool OnCanOpenBackedUpDataFromRepoContent(object o)
        {
            return true;
        }

        private static bool OnCanOpenIndexContent(object o)
        {
            return true;
        }
        #endregion
    }
}
