/*
 * Backs the archive reminder notice. IsNotRemindMe mirrors the inverse of the stored
 * show-archive-alert setting and writes every change back. RedirCommand opens the manage page with
 * its archive sub-page, and GoBackCommand returns to Home.
 */
using System.Windows.Input;
using STUICore.Backup.SystemBackup;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;

namespace WeldeVia.Implementation.Manage.Archive
{
    public class ArchiveNotificationModel : ViewModelBase
    {
        public bool IsNotRemindMe
        {
            get
            {
                return notRemindMe;
            }
            set
            {
                if (value != notRemindMe)
                {
                    notRemindMe = value;
                    UserCfgTool.UpdateShowArchiveAlert(!notRemindMe);
                    OnPropertyChanged("IsNotRemindMe");
                }
            }
        }

        public ArchiveNotificationModel()
        {
            // If the stored flag is false, the property changes from its default false to true,
            // which also writes false back; if the flag is true, nothing is written.
            IsNotRemindMe = !UserCfgTool.GetShowArchiveAlert();
            RedirCommand = new DelegateCommand<object>(Redirection);
            GoBackCommand = new DelegateCommand<object>(GoBack);
        }

        private static void GoBack(object o)
        {
            var view = new STUIViews.Home();
            ViewBase.ChangeMainView(view, false);
            view.VM = new HomeViewModel();
        }


        private static void Redirection(object o)
        {
            var view = new STUIViews.Manage.ManageMainView { VM = new ManageMainViewModel(Features.Archive) };
            ViewBase.ChangeMainView(view);
            // Set after the main view; constructing ArchiveMainViewModel starts its repository
            // lookup at once.
            var v = new STUIViews.Manage.Archive.ArchiveMainView { VM = new ArchiveMainViewModel() };
            ViewBase.ChangeSubView(v, true);
        }

        #region Properties For Commands

        public ICommand RedirCommand { get; private set; }
        public ICommand GoBackCommand { get; private set; }

        #endregion

        #region Variables

        private bool notRemindMe;

        #endregion
    }
}
