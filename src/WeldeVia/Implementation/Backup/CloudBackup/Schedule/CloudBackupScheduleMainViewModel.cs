/*
 * Shows the cloud profile's last and next backup times, its schedule text and its content
 * categories. It also exposes commands that switch to the edit, create and back views.
 * RefreshDataContent loads the profile and its scheduler info and renders the text properties on
 * the calling thread. It then queues network monitoring on the thread pool. Each network update
 * recomputes which actions are allowed and pushes the three dependency-property flags through the
 * WPF dispatcher. ClearEvent detaches the handler and stops monitoring on a pool thread, and
 * BgWorkerDoWork creates a new monitor if that one was cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using Action = System.Action;
using DbrResources;
using STUICore.Backup.Cloud;
using STUICore.Backup.Common;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.MonitorNetwork;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Common.Backup;
using STUIViews;
using STUIViews.Backup.CloudBackup;
using STUIViews.Backup.CloudBackup.Schedule;

namespace WeldeVia.Implementation.Backup.CloudBackup.Schedule
{
    public class CloudBackupScheduleMainViewModel : ViewModelBase
    {
        /// <summary>
        /// These properties are registered without metadata, so each flag starts false. Their
        /// accessors use GetValue/SetValue, which must run on the dispatcher thread.
        /// </summary>
        private static readonly DependencyProperty CanModifyOnlineSettingsProperty = DependencyProperty.Register("CanModifyOnlineSettings", typeof(Boolean), typeof(CloudBackupScheduleMainViewModel));

        private static readonly DependencyProperty ProfileIsValidProperty = DependencyProperty.Register("ProfileIsValid", typeof(Boolean), typeof(CloudBackupScheduleMainViewModel));

        /// <summary>
        /// Registered under the name IsSchedulingAllowed, matching the CLR property rather than the
        /// field.
        /// </summary>
        private static readonly DependencyProperty ScheduleIsAllowedProperty = DependencyProperty.Register("IsSchedulingAllowed", typeof(Boolean), typeof(CloudBackupScheduleMainViewModel));
        private string lastbackup;
        private String nextbackup;
        private string currentSchedule;
        private ObservableCollection<StringWrapper> backupContent;
        private CloudProfileInfo currentCloudProfile;
        /// <summary>
        /// Network monitor; CloseEvent sets it to null and BgWorkerDoWork recreates it when needed.
        /// </summary>
        private CheckNetworkStatus cns;
        public CloudBackupScheduleMainViewModel()
        {
            UILoger.Log("CloudBackupScheduleMainViewModel : Ctor enter");
            cns = new CheckNetworkStatus();
            cns.Caller = "CloudBackupScheduleMainViewModel";

            OpenEditContentCommand = new DelegateCommand<object>(OpenEditExclusion, OnCanOpenEditExclusion);
            OpenEditFrequencyCommand = new DelegateCommand<object>(OpenEditFrequency, OnCanOpenEditFrequency);
            OpenCreateCommand = new DelegateCommand<object>(OpenCreate, OnCanCreate);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            GoBackCommand = new DelegateCommand<Object>(GoBack, OnCanGoBack);
            BackupContent = new ObservableCollection<StringWrapper>();
            // Both gates start closed until the first network update computes them.
            BackupNowIsAllowed = false;
            IsSchedulingAllowed = false;
            // Loads and renders at once, then starts the background network check.
            RefreshDataContent();
        }

        public bool CanModifyOnlineSettings
        {
            get { return (bool)GetValue(CanModifyOnlineSettingsProperty); }
            set { SetValue(CanModifyOnlineSettingsProperty, value); }
        }

        public bool ProfileIsValid
        {
            get { return (bool)GetValue(ProfileIsValidProperty); }
            set { SetValue(ProfileIsValidProperty, value); }
        }

        public bool IsSchedulingAllowed
        {
            get { return (bool)GetValue(ScheduleIsAllowedProperty); }
            set { SetValue(ScheduleIsAllowedProperty, value); }
        }

        public string LastBackup
        {
            get { return lastbackup; }
            set
            {
                lastbackup = value;
                OnPropertyChanged("LastBackup");
            }
        }

        public String NextBackup
        {
            get { return nextbackup; }
            set
            {
                nextbackup = value;
                OnPropertyChanged("NextBackup");
            }
        }

        public string CurrentSchedule
        {
            get { return currentSchedule; }
            set
            {
                currentSchedule = value;
                OnPropertyChanged("CurrentSchedule");
            }
        }


        public ObservableCollection<StringWrapper> BackupContent
        {
            get { return backupContent; }
            set
            {
                backupContent = value;
                OnPropertyChanged("BackupContent");
            }
        }

        public ICommand OpenEditContentCommand { get; private set; }

        public ICommand OpenEditFrequencyCommand { get; private set; }

        public ICommand OpenBackCommand { get; private set; }

        public ICommand OpenCreateCommand { get; private set; }

        public ICommand GoBackCommand { get; private set; }

        public CloudProfileInfo CurrentCloudProfile
        {
            get { return currentCloudProfile; }
            set
            {
                // Raises a change only when the reference differs, so assigning the same instance
                // again is silent.
                if (currentCloudProfile != value)
                {
                    currentCloudProfile = value;
                    OnPropertyChanged("CurrentCloudProfile");
                }
            }
        }

        /// <summary>
        /// Set only in CnsNetworkUpdated: true when the profile has a non-empty MachineAuth and at
        /// least one entry in ListFiles.
        /// </summary>
        public bool BackupNowIsAllowed { get; private set; }

        public override void ClearEvent()
        {
            UILoger.Log("Clear Event");
            // Unsubscribes synchronously so no further network callbacks reach this instance;
            // stopping the check is queued through CloseEvent.
            if (cns != null)
            {
                cns.NetworkUpdated -= CnsNetworkUpdated;
            }
            ThreadPool.QueueUserWorkItem(CloseEvent);
        }

        public override void RefreshDataContent()
        {
            CurrentCloudProfile = CloudProfileManagement.LoadProfileInfo();
            if (CurrentCloudProfile != null)
            {
                // Scheduler info is loaded separately and attached to the loaded profile, because
                // RenderProfile reads CurrentCloudProfile.SchedulerInfo.
                CurrentCloudProfile.SchedulerInfo = CloudSchedulerManagement.LoadSchedulerInfo();
            }
            RenderProfile();
            // The network check starts on a pool thread so the caller is not blocked.
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
        }

        private static void OpenEditExclusion(object o)
        {
            // The current sub-view is passed as the parent of the content editor's view model.
            var parent = ViewBase.CurrentSubView as ViewBase;
            var viewModel = new CloudBackupScheduleContentViewModel(parent);
            var view = new CloudBackupScheduleContentView { VM = viewModel };
            ViewBase.ChangeSubView(view, true);
        }

        private static void OpenEditFrequency(object o)
        {
            var view = new FrequencyView { VM = new CloudBackupFrequencyViewModel() };
            ViewBase.ChangeSubView(view, true);
        }

        private static void GoBack(object o)
        {
            var backupMainView = new CloudBackupMainView();
            backupMainView.VM = new CloudBackupMainViewModel();
            ViewBase.ChangeSubView(backupMainView, true);
        }

        private static void OpenCreate(object o)
        {
            var parent = ViewBase.CurrentSubView as ViewBase;
            var viewModel = new CloudBackupCreateProcessViewModel(parent);
            var view = new CloudBackupProcessView { VM = viewModel };
            ViewBase.ChangeSubView(view, true);
        }

        private static void OpenBack(object o)
        {
            var homeView = new Home();
            homeView.VM = new HomeViewModel();
            // Unlike GoBack, which replaces only the sub-view, this replaces the main window
            // placeholder with the Home view using a BreakIn transition.
            AnimationHelper.ChangeView(MainWindow.GetInstance().Placeholder, homeView, true, AnimationHelper.TransitionChoose.BreakIn);
        }

        private static bool OnCanOpenBack(Object o)
        {
            return true;
        }

        private static bool OnCanGoBack(Object o)
        {
            return true;
        }

        private static bool OnCanCreate(Object o)
        {
            return true;
        }

        private static bool OnCanOpenEditExclusion(Object o)
        {
            return true;
        }

        private static bool OnCanOpenEditFrequency(Object o)
        {
            return true;
        }

        /// <summary>
        /// Runs on a thread-pool thread queued by RefreshDataContent.
        /// </summary>
        private void BgWorkerDoWork(Object state)
        {
            UILoger.Log("BgWorkerDoWork");
            // cns is null after CloseEvent, so a refresh after ClearEvent gets a new monitor.
            if (cns == null)
            {
                cns = new CheckNetworkStatus();
                cns.Caller = "CloudBackupScheduleMainViewModel";
            }
            cns.NetworkUpdated += CnsNetworkUpdated;
            cns.StartNetworkCheck();
            // Called once directly so the flags are computed without waiting for the first
            // NetworkUpdated event.
            CnsNetworkUpdated();
            UILoger.Log("StartNetworkCheck");
        }

        private void RenderProfile()
        {
            UILoger.Log("CloudBackupScheduleMainViewModel : Render profil enter");
            // Stays null when there is no profile, and RenderSchedule then receives null.
            SchedulerInfo schedule = null;
            if (CurrentCloudProfile == null)
            {
                LastBackup = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_044");
                NextBackup = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_045");
            }
            else
            {
                DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                // MinValue means no recorded cloud backup and selects the IDS_BACK_044 text below.
                DateTime lastbackupTime = DateTime.MinValue;
                if (dashBoardInfo.CloudDataBackup != null)
                {
                    lastbackupTime = dashBoardInfo.CloudDataBackup.Value;
                }

                UILoger.Log("RenderProfile : Profile info is not null");
                schedule = CurrentCloudProfile.SchedulerInfo;
                // For example, a last backup at 14:05 is shown through the IDS_BACK_047 format
                // with its short date and RenderHour(14, 5).
                LastBackup = lastbackupTime == DateTime.MinValue ?
                    TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_044") :
                    string.Format(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_047"),
                    lastbackupTime.ToShortDateString(),
                    SchedulePresenter.RenderHour(lastbackupTime.Hour, lastbackupTime.Minute));
                UILoger.Log("RenderProfile : LastBackup is assigned");
                if (schedule == null)
                {
                    NextBackup = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_045");
                }
                else
                {
                    // Random schedules and a Next of MinValue both show the IDS_BACK_045 text
                    // instead of a date.
                    if (schedule.Type == ESchedule.Random
                        || schedule.Next == DateTime.MinValue)
                    {
                        NextBackup = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_045");
                    }
                    else
                    {
                        NextBackup =
                        string.Format(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_047"),
                        schedule.Next.ToShortDateString(), SchedulePresenter.RenderHour(schedule.Next.Hour, schedule.Next.Minute));
                    }
                }
                UILoger.Log("RenderProfile : Next backup is assigned");
            }
            // Runs for both branches above, so the schedule text and content list are refreshed
            // even without a profile.
            CurrentSchedule = SchedulePresenter.RenderSchedule(schedule);
            RenderContent();
            UILoger.Log("CloudBackupScheduleMainViewModel : Render profil leave");
        }

        private void RenderContent()
        {
            // The old collection is emptied first, then replaced by a new one through the setter,
            // which raises BackupContent.
            BackupContent.Clear();
            ObservableCollection<StringWrapper> tmp = new ObservableCollection<StringWrapper>();
            // Adds one entry per enabled category, in fixed order; e.g. IsPicture and IsVideo true
            // with an empty ListFiles yields the IDS_BACK_010 and IDS_BACK_012 entries.
            if (CurrentCloudProfile != null)
            {
                if (CurrentCloudProfile.IsPicture)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_010") });
                }
                if (CurrentCloudProfile.IsAudio)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_011") });
                }
                if (CurrentCloudProfile.IsVideo)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_012") });
                }
                if (CurrentCloudProfile.IsDocument)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_048") });
                }
                if (CurrentCloudProfile.IsEmail)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_063") });
                }
                if (CurrentCloudProfile.IsFinancial)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_064") });
                }
                if (CurrentCloudProfile.ListFiles.Count > 0)
                {
                    tmp.Add(new StringWrapper { Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_065") });
                }
            }
            // With no profile or nothing selected, the list holds a single IDS_BKP_319 entry, so
            // it is never empty.
            if (tmp.Count == 0)
            {
                tmp.Add(new StringWrapper{Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BKP_319")});
            }
            BackupContent = tmp;
        }

        private void CnsNetworkUpdated()
        {
            UILoger.Log("Network Updated ");
            // Reset first; with no profile it stays false and the three bound flags keep their
            // previous values.
            BackupNowIsAllowed = false;
            if (CurrentCloudProfile != null)
            {
                if (!string.IsNullOrEmpty(CurrentCloudProfile.MachineAuth)
                    && CurrentCloudProfile.ListFiles.Count > 0)
                {
                    BackupNowIsAllowed = true;
                }
                // Dependency-property setters need the dispatcher thread, but this handler can run
                // on a pool thread, so the flag updates are queued with BeginInvoke at DataBind
                // priority.
                Action act = () =>
                {
                    IsSchedulingAllowed = !string.IsNullOrEmpty(CurrentCloudProfile.MachineAuth);
                    // cns is read when the action runs, so this is false if CloseEvent has already
                    // cleared it.
                    CanModifyOnlineSettings = cns != null && cns.OnlineNetWorkIsAvaible;
                    // Mirrors BackupNowIsAllowed as computed above on the calling thread.
                    ProfileIsValid = BackupNowIsAllowed;
                    OnPropertyChanged("CanModifyOnlineSettings");
                    OnPropertyChanged("ProfileIsValid");
                    OnPropertyChanged("IsSchedulingAllowed");
                    UILoger.LogVar(new { CanModifyOnlineSettings });
                    UILoger.LogVar(new { ProfileIsValid });
                    UILoger.LogVar(new { IsSchedulingAllowed });
                };
                Application.Current.Dispatcher.BeginInvoke(act, global::System.Windows.Threading.DispatcherPriority.DataBind);
            }
        }

        private void CloseEvent(Object state)
        {
            if (cns != null)
            {
                // Stops checking, removes the handler and drops the monitor, so the next
                // BgWorkerDoWork creates a new one.
                cns.StopNetworkCheck();
                cns.NetworkUpdated -= CnsNetworkUpdated;
                cns = null;
            }
        }
    }
}
