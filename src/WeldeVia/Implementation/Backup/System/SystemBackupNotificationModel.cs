/*
 * Backs a system backup notification screen with two commands. GoBack returns to the home view.
 * Redirection opens the backup main view with a system backup model and then a backup-creation
 * process sub view. IsNotRemindMe is a bindable flag that neither command reads.
 */
using System.Windows.Input;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using System.Windows.Controls;
using STUIViews.Backup.SystemBackup;

namespace WeldeVia.Implementation.Backup.System
{
    public class SystemBackupNotificationModel : ViewModelBase
    {
        private bool notRemindMe;

        public SystemBackupNotificationModel()
        {
            RedirCommand = new DelegateCommand<object>(Redirection);
            GoBackCommand = new DelegateCommand<object>(GoBack);
        }
        public ICommand GoBackCommand { get; set; }

        public bool IsNotRemindMe
        {
            get
            {
                return notRemindMe;
            }
            set
            {
                notRemindMe = value;
                OnPropertyChanged("IsNotRemindMe"); 
            }
        }
        public ICommand RedirCommand { get; set; }
        
        void GoBack(object o)
        {
            // Here the home view gets its view model only after it has become the main view.
            STUIViews.Home homeView = new STUIViews.Home();
            ViewBase.ChangeMainView(homeView,false);
            homeView.VM = new HomeViewModel();
        }

        void Redirection(object o)
        {
            BackupMainView backupMainView = new BackupMainView();
            backupMainView.VM = new SystemBackupMainViewModel();
            ViewBase.ChangeMainView(backupMainView, false);
            BackupProcessView backupProcessView = new BackupProcessView();
            // Each redirection builds a new CreateProcessViewModel for the process sub view.
            backupProcessView.VM =new CreateProcessViewModel();
            ViewBase.ChangeSubView(backupProcessView, false);


        }
		
    }
}
