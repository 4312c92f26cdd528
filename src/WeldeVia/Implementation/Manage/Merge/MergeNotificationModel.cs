/*
 * Backs the merge reminder screen: IsNotRemindMe mirrors the inverse of the stored merge alert
 * setting, and its commands either return home or open the manage screen on the merge process.
 */
using STUICore.Backup.SystemBackup;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Manage;
using STUIViews.Manage.Merge;

namespace WeldeVia.Implementation.Manage.Merge
{
    public class MergeNotificationModel:ViewModelBase
    {
        private bool notRemindMe;

        public MergeNotificationModel()
        {
            IsNotRemindMe = !UserCfgTool.GetShowMergeAlert();
            RedirCommand = new DelegateCommand<object>(Redirection);
            GoBackCommand = new DelegateCommand<object>(GoBack);
        }

        /// <summary>
        /// The setter writes the inverted value to user config on each change. Example: if the
        /// stored alert flag is false, the constructor sets true over the default false, so false
        /// is written back.
        /// </summary>
        public bool IsNotRemindMe
        {
            get { return notRemindMe; }
            set
            {
                if (value != notRemindMe)
                {
                    notRemindMe = value;
                    UserCfgTool.UpdateShowMergeAlert(!notRemindMe);
                    OnPropertyChanged("IsNotRemindMe");
                }
            }
        }

        public System.Windows.Input.ICommand RedirCommand { get; private set; }

        public System.Windows.Input.ICommand GoBackCommand { get; private set; }

        private static void GoBack(object o)
        {
            var viewHome = new Home();
            ViewBase.ChangeMainView(viewHome, false);
            //VM is set after the view change.
            viewHome.VM = new HomeViewModel();
        }

        /// <summary>
        /// The ManageMainViewModel constructor already shows a sub view for Merge; the
        /// MergeProcessView set here replaces it, and its view model is assigned after the change.
        /// </summary>
        private static void Redirection(object o)
        {
            //Need to stack in memory manage before the merge.
            var mergeView = new ManageMainView { VM = new ManageMainViewModel(Features.Merge) };
            ViewBase.ChangeMainView(mergeView, showNewWindow: false);

            var mergeSubView = new MergeProcessView();
            ViewBase.ChangeSubView(mergeSubView, false);
            mergeSubView.VM = new MergeProcessViewModel();
        }
    }
}
