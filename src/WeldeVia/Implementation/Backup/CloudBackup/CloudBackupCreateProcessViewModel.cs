/*
 * Drives the screen that runs one cloud backup and reports its progress, from setup to the final
 * message. The constructor sets up two progress steps, a one-second elapsed-time timer, network
 * monitoring, the UI lock and continuous power. For scheduled runs it also pauses the pulse and
 * the dashboard refresh, and then it starts a BackgroundWorker. DoWork waits for pulse estimation
 * and file work, starts the backup service and subscribes to its progress and end events. It then
 * polls continueProcessBackup and CancellationPending once a second and turns the outcome into a
 * BackupError in e.Result. RunWorkerCompleted maps that result to a message key, updates the
 * pulse, dashboard and activity log, and then either shows a message that returns to a view or
 * closes the application for scheduled runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.UI;
using STUIViews.Backup.CloudBackup;
using TranslateFrmk;
using STUIMvvmCommon.ViewModel;
using STUIMvvmCommon.View;
using STUICore.Logging;
using STUICore.Pipe;
using WCFComm;
using STUICore.DashBoard;
using STOLIndexManagement;
using STUICore.MonitorNetwork;
using DsProtectionIndex;
using STUICore.Power;
using System.Threading;
using STUICore.Notification;
using System.Windows.Shell;
using STUICore;
using STUICore.Core;
using STUICore.Pulse;
using STUICore.Backup.Cloud;
using STUICore.ActivityLog;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace WeldeVia.Implementation.Backup.CloudBackup
{
    /// <summary>
    /// BackupCreateProcessViewModel
    /// </summary>
    public class CloudBackupCreateProcessViewModel : ViewModelBase
    {
        #region construction
        /// <summary>
        /// Chains to the parameterless constructor, which has already started the worker, and only
        /// then stores the return view. backToView is read only by GoToHomePage; when it is null, a
        /// fresh CloudBackupMainView is built instead.
        /// </summary>
        public CloudBackupCreateProcessViewModel(ViewBase targetBackView)
            : this()
        {
            //back to view when cancel or process is done
            this.backToView = targetBackView;
        }

        /// <summary>
        /// initialisation of view model
        /// </summary>
        public CloudBackupCreateProcessViewModel()
        {
            STUICore.Logging.UILoger.Log("CloudBackupCreateProcessViewModel");

            //no progress
            this.Progression = 0;

            // no interruption for this step we must go ahead
            this.IsCancelationAllowed = false;

            //command 
            this.CancelCreationCommand = new DelegateCommand<Object>(this.CancelBackupCreation, OnCanCancelBackupCreation);

            //init string process 
            this.ProcessInfos = new ObservableCollection<ProcessInfo>()
            {
                
                        //initialisation process
                        new ProcessInfo()
                        {
                                // The two steps are addressed by index elsewhere: index 0 is the
                                // preparation step that DoWork ends, and index 1 is the file step
                                // whose state and CurrentFile the service callbacks update. Their
                                // order here must stay fixed.
                                Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_042"),
                                State=ProcessControlState.Disabled
                        },
                        //file progress report
                        new ProcessInfo()
                        {
                                DescriptionEx = GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"),
                                Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_043"),
                                State=ProcessControlState.Disabled
                        }
            };

            // Elapsed time is kept as ticks starting from DateTime.MinValue.Ticks, which is zero.
            // Each timer tick adds one second, that is 10,000,000 ticks, so after 90 ticks the
            // value is 900,000,000.
            TimeElapsed = DateTime.MinValue.Ticks;
            // The DispatcherTimer fires every second and is stopped only in RunWorkerCompleted,
            // which freezes the shown duration.
            _elapsedTimer = new DispatcherTimer();
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += IncreaseTime;
            _elapsedTimer.Start();

            //start first process
            ProcessInfos[0].State = ProcessControlState.Enabled;

            //bar progress step
            TaskBarManagerInfoView.GetInstance().Description = ProcessInfos[0].Description;
            // Stays indeterminate until DoWork confirms the network and switches the taskbar to
            // Normal for the file step.
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

            ShowTimeRemaining = Visibility.Visible;

            // Add netWork monitoring
            cns = new CheckNetworkStatus();
            // When this monitor reports a lost connection, CnsNetworkUpdated requests worker
            // cancellation. ClearEvent and CloseEvent remove this subscription and stop the check.
            cns.NetworkUpdated += new Action(CnsNetworkUpdated);
            cns.StartNetworkCheck();

            UILoger.Log("After initialization of properties");

            // lock ui
            ViewBase.LockUI(false);   
            
            //Enable stay a wake
            PowerNativeMethods.SetContinuousPower();            

            // The UI lock and continuous power set just above are undone later: UnLockUI at the
            // start of RunWorkerCompleted, and RestorePowerState in GoToHomePage.
            UILoger.Log("After lock ui and set continious power");

            // Scheduled runs pause the pulse and the dashboard refresh through the pipe while the
            // backup runs. RunWorkerCompleted sends ONLINEBACKUP_DASHBOARD_START again, and
            // CheckScheduleForClose later closes the window.
            if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                // suspend pulse
                PipeClient.sendMsg(ToasterMessageEnum.ONLINEBACKUP_PULSE_STOP.ToString());

                //stop refresh dashboard
                PipeClient.sendMsg(ToasterMessageEnum.ONLINEBACKUP_DASHBOARD_STOP.ToString());

                //Reduce Size Main Window
                try
                {
                    // Any exception while hiding the main component is only logged, so the backup
                    // still starts.
                    IInteractModelView ToGoHomePage = ViewBase.CurrentMainView.DataContext as IInteractModelView;
                    if (ToGoHomePage != null)
                    {
                        ToGoHomePage.VisibleComponent = Visibility.Hidden;
                    }
                }
                catch (Exception err)
                {
                    UILoger.LogErrorStringFormatted("Exception catch : {0} Stack {1}", err.Message, err.StackTrace);
                }
            }

            //Background worker of backup
            bgwCreateOnlinedataBackup = new BackgroundWorker();
            // Cancellation support lets CnsNetworkUpdated and ConfirmCancellationCallback call
            // CancelAsync. DoWork never sets e.Cancel, so a cancelled run still completes normally
            // and reports through e.Result.
            bgwCreateOnlinedataBackup.WorkerSupportsCancellation = true;
            bgwCreateOnlinedataBackup.DoWork += this.BgwCreateOnlinedataBackup_DoWork;
            bgwCreateOnlinedataBackup.RunWorkerCompleted += this.BgwCreateOnlinedataBackup_RunWorkerCompleted;
            // DoWork runs on a pool thread, while RunWorkerCompleted is raised through the
            // synchronization context captured at this call.
            bgwCreateOnlinedataBackup.RunWorkerAsync();

            // Before doing any work, DoWork polls
            // CloudProfileManagement.UpdatePulseCloudDataBackupInProgress once a second, so a
            // running pulse estimation finishes before the backup proceeds.
            CloudProfileManagement.UpdatePulseBackupInformation();
        }
        #endregion construction

        #region TimeElapsed

        private long _timeElapsed;
        public long TimeElapsed
        {
            get { return _timeElapsed; }
            set
            {
                _timeElapsed = value;
                OnPropertyChanged("TimeElapsed");
            }
        }

        /// <summary>
        /// Created and started in the constructor and stopped in RunWorkerCompleted; IncreaseTime
        /// is its only handler.
        /// </summary>
        DispatcherTimer _elapsedTimer;
        void IncreaseTime(object sender, EventArgs e)
        {
            // The increment is dispatched at Normal priority onto the application's dispatcher,
            // and Invoke blocks until the addition has run.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                TimeElapsed += TimeSpan.FromSeconds(1).Ticks;
            }));
        }
        #endregion TimeElapsed

        #region TimeToComplete

        /// <summary>
        /// Estimated remaining time in ticks, computed by ServiceMgr_OnNotifyProgressInfo from the
        /// time since _timeStart and the reported percentage.
        /// </summary>
        private long _timeToComplete;
        public long TimeToComplete
        {
            get { return _timeToComplete; }
            set
            {
                _timeToComplete = value;
                OnPropertyChanged("TimeToComplete");
            }
        }
        #endregion TimeToComplete

        #region command

        #region public property      

        #region command

        /// <summary>
        /// return the collection command
        /// </summary>
        public ICommand CancelCreationCommand
        {
            get;
            private set;
        }

        #region enum backup process error

        /// <summary>
        /// DoWork in this class assigns neither NONE nor SUCESS. A successful run leaves e.Result
        /// null, and RunWorkerCompleted treats any BackupError value as a failure.
        /// </summary>
        public enum BackupError
        {
            NONE,
            //everything is fine
            SUCESS,
            // user cancels
            BACKUP_CANCEL_BY_USER,
            // backup error
            BACKUP_ERROR,
            // backup error
            BACKUP_ERROR_NETWORK,
            // backup error maintenance mode
            BACKUP_ERROR_MAINTENANCE_MODE,
            // backup error resume mode
            BACKUP_ERROR_RESUME_MODE,
        }

        #endregion enum backup process error
        #endregion command
        #endregion public property

        #region private property
        /// <summary>
        /// Overall percentage behind Progression: the constructor sets 0, DoWork sets 1, the
        /// service callback sets its reported value and completion sets 100.
        /// </summary>
        private int progression = 0;

        /// <summary>
        /// Start time in ticks, set through the dispatcher by DoWork just before it waits for file
        /// work. ServiceMgr_OnNotifyProgressInfo measures elapsed time from it.
        /// </summary>
        private long _timeStart;
        #endregion private property

        #endregion command

        #region propertyView

        #region Progression

        /// <summary>
        /// Progression
        /// </summary>
        public int Progression
        {
            get { return this.progression; }

            set
            {
                progression = value;
                // Every assignment, even an unchanged value, is also pushed to the taskbar
                // progress as a double, so 37 becomes 37.0 there.
                TaskBarManagerInfoView.GetInstance().ProgressValue = (double)progression;
                OnPropertyChanged("Progression");
            }

        }
        #endregion Progression

        #region FileProgression
        private int fileProgression = 0;

        /// <summary>
        /// FileProgression
        /// </summary>
        public int FileProgression
        {
            get { return this.fileProgression; }

            set
            {
                // Notifies only on a real change, so repeated callbacks with the same percentage
                // raise no binding updates.
                if (fileProgression != value)
                {
                    fileProgression = value;
                    OnPropertyChanged("FileProgression");
                }
            }
        }
        #endregion FileProgression

        #region TimeRemaining

        /// <summary>
        /// timeRemaining
        /// </summary>
        private TimeSpan timeRemaining;

        /// <summary>
        /// TimeRemaining
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get { return timeRemaining; }

            set
            {
                if (timeRemaining != value)
                {
                    timeRemaining = value;
                    OnPropertyChanged("TimeRemaining");
                    // PresenterTimeRemaining is derived from timeRemaining, so it is notified
                    // together with it.
                    OnPropertyChanged("PresenterTimeRemaining");
                }
            }
        }
        #endregion TimeRemaining

        #region ShowTimeRemaining

        private Visibility showTimeRemaining;

        /// <summary>
        /// ShowTimeRemaining
        /// </summary>
        public Visibility ShowTimeRemaining
        {
            get { return showTimeRemaining; }

            set
            {
                if (showTimeRemaining != value)
                {
                    showTimeRemaining = value;
                    OnPropertyChanged("ShowTimeRemaining");
                }
            }
        }
        #endregion ShowTimeRemaining     

        #region PresenterTimeRemaining

        /// <summary>
        /// PresenterTimeRemaining
        /// </summary>
        public string PresenterTimeRemaining
        {
            get
            {
                // Shows a duration only while progress is below 100 and the span is positive. For
                // example, 1 day 2 h 3 min 4 s formats as 01 02:03:04 and 2 h 3 min 4 s as
                // 02:03:04, while zero, a negative span or Progression 100 give a dash.
                if (Progression < 100 && timeRemaining.Ticks > 0)
                {
                    return timeRemaining.ToString(timeRemaining.Days > 0 ? @"dd\ hh\:mm\:ss" : @"hh\:mm\:ss");
                }
                return "-";
            }
        }

        #endregion PresenterTimeRemaining     
        #region isCancelationAllowed

        /// <summary>
        /// isCancelationAllowed
        /// </summary>
        private Boolean isCancelationAllowed;

        /// <summary>
        /// IsCancelationAllowed
        /// </summary>
        public Boolean IsCancelationAllowed
        {
            get { return this.isCancelationAllowed; }

            set
            {
                // Always notifies. ConfirmCancellationCallback clears it once cancellation is
                // confirmed; the command's CanExecute method does not read it.
                isCancelationAllowed = value;
                OnPropertyChanged("IsCancelationAllowed");
            }
        }
        #endregion isCancelationAllowed

        #region ProcessInfos

        /// <summary>
        /// ProcessInfos
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;

        /// <summary>
        /// ProcessInfos
        /// </summary>
        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get { return this.processInfos; }

            set
            {
                processInfos = value;
                OnPropertyChanged("ProcessInfos");
            }
        }
        #endregion ProcessInfos

        #endregion propertyView
       

        #region method implementatation

        /// <summary>
        /// clear all event subscribe
        /// </summary>
        public override void ClearEvent()
        {
            // Removes the network handler right away, then finishes teardown on a pool thread
            // through CloseEvent, which stops the check and drops cns.
            if (cns != null)
            {
                cns.NetworkUpdated -= new Action(CnsNetworkUpdated);
            }

            ThreadPool.QueueUserWorkItem(CloseEvent);
        }

        /// <summary>
        /// Check if process if schedule close app after a while 
        /// </summary>
        static void CheckScheduleForClose()
        {
            // Acts only for scheduled backups after completion. It makes sure the backup service
            // is started, refreshes the cloud activation protection index item, asks the toaster
            // to quit through the pipe, waits one second for it and closes the main window.
            if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                OLBackupServiceManager oLServiceMgr = new OLBackupServiceManager();

                //do ensure service is started
                if (oLServiceMgr.ServiceState != enumOnlineBackupServiceState.OL_BK_SERVICE_STATE_STARTED)
                {
                    oLServiceMgr.StartService();
                }

                DsProtectionIndex.ProtectionIndex.GetInstance().Refresh(typeof(DsProtectionIndex.ProtectionIndexItems.CloudActivationProtectionIndeItem));

                //notify ToasterAppWPF  to close now

                PipeClient.sendMsg(
                    ToasterMessageEnum.ONLINEBACKUP_TOASTER_QUIT.ToString());

                //Ensure notification tosaster is closed
                Thread.Sleep(1000);

                UILoger.Log("Closing Application requested");
                MainWindowViewModel.CloseWindow();
            }
        }
        #region notification

        /// <summary>
        /// check storage full notification
        /// </summary>
        static void CheckStorageFullNotification()
        {
            // Refreshes the account details first, so the status flag and storage figures reflect
            // the finished backup.
            OLAccountManager oLMgr = new OLAccountManager();

            //force to take account information
            oLMgr.RefreshCurrentAccountInfoExtended(false);

            OLAccount oLAccount = oLMgr.CurrentAccount;
            // Both conditions are needed: the account flag must say storage is filled up, and
            // usage must be at least 100 percent. IsAlreadyNotif stops a second call from adding a
            // duplicate notification.
            if (oLAccount.StatusFlags == UserStatusEnum.OL_US_MY_DATA_IS_FILLED_UP)
            {
                OnlineDataStorageInfo onlineDataStorageInfo = OnlineDataStorageInfo.CopyTo(oLMgr.CurrentAccount);
                if (onlineDataStorageInfo.PercentageStorageUsed >= 100)
                {
                    if (!NotificationManager.Instance.IsAlreadyNotif(NotificationType.SERVER_STROAGE_IS_FULL))
                    {
                        NotificationManager.Instance.AddNotif(NotificationType.SERVER_STROAGE_IS_FULL);
                    }
                }
            }
        }
        #endregion notification

        #region OLServiceManager ==> Backup/Restore

        /// <summary>
        /// Subscribed to OnStepChanged in DoWork; the step text is ignored.
        /// </summary>
        static void ServiceMgr_OnStepChanged(String lastStatus)
        {
        }

        #endregion OLServiceManager ==> Cloud Backup/Restor

        #region command action   

        /// <summary>
        /// validation for the command
        /// </summary>      
        private static Boolean OnCanCancelBackupCreation(Object o)
        {
            // allowed to cancel
            return true;
        }
        #endregion
        #endregion method implementatation

        #region view model manage

        #region inner class member

        /// <summary>
        /// Check Internet connection between every cloud access
        /// </summary>
        CheckNetworkStatus cns;

        #endregion inner class member

        #region code behind function

        /// <summary>
        /// Cns Network Updated
        /// </summary>
        void CnsNetworkUpdated()
        {
            // Only a lost connection acts, by requesting cancellation. If the network is still
            // down when DoWork checks after its wait loop, the run reports
            // BACKUP_ERROR_RESUME_MODE.
            if ((cns != null) && (!cns.OnlineNetWorkIsAvaible))
            {
                this.bgwCreateOnlinedataBackup.CancelAsync();
            }
        }
        #endregion

        #endregion view model manage

        #region code behind management

        #region member

        /// <summary>
        /// represent the view that we had to charge on exit upload
        /// </summary>
        private ViewBase backToView;

        /// <summary>
        /// BackgroundWorker
        /// </summary>
        BackgroundWorker bgwCreateOnlinedataBackup;

        /// <summary>
        /// Result
        /// </summary>
        KD_last_status_code errorCode;

        /// <summary>
        /// backup still running
        /// </summary>
        bool continueProcessBackup;

        #endregion member     

        #region change page functions
        /// <summary>
        /// GoToHomePage
        /// </summary>
        private bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            //Restore Power State
            PowerNativeMethods.RestorePowerState();

            // Clears taskbar progress left by the run before switching views.
            TaskBarManagerInfoView.GetInstance().ResetState();                 

            // With no return view, a new main cloud backup view and view model are built.
            // Otherwise the stored view's view model is refreshed, if it derives from
            // ViewModelBase, before that view is shown again.
            if (backToView == null)
            {

                CloudBackupMainView view = new CloudBackupMainView();
                view.VM = new CloudBackupMainViewModel();
                ViewBase.ChangeSubView(view, true);
            }
            else
            {
                ViewModelBase vm = ((FrameworkElement)backToView).DataContext as ViewModelBase;
                if (vm != null)
                {
                    vm.RefreshDataContent();
                }
                ViewBase.ChangeSubView(backToView, true);
            }
            return true;
        }
        #endregion change page functions

        #region Dialog function
        /// <summary>
        /// ConfirmCancellationCallback
        /// </summary>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            // Only Yes acts; No leaves the backup running. After Yes, the worker is asked to
            // cancel and the cancelled message is shown at once, and GoToHomePage leaves the
            // screen when the message is dismissed.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                this.IsCancelationAllowed = false;

                this.bgwCreateOnlinedataBackup.CancelAsync();
                TaskBarManagerInfoView.GetInstance().EndState(false);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"),
                   MessageBoxButton.Ok,
                   this.GoToHomePage);
            }
            return true;
        }
        #endregion Dialog function

        #region event function
        /// <summary>
        /// close event for threadpool
        /// </summary>
        /// <param name="state">state parameters</param>
        void CloseEvent(object state)
        {

            // Runs on a pool thread queued by ClearEvent. Setting cns to null afterwards stops
            // CnsNetworkUpdated from acting.
            if (cns != null)
            {
                cns.StopNetworkCheck();

                if (cns.NetworkUpdated != null)
                {
                    cns.NetworkUpdated -= new Action(CnsNetworkUpdated);
                }

                cns = null;
            }
        }

        /// <summary>
        /// cancel backup creation command implementation
        /// </summary>      
        private void CancelBackupCreation(Object o)
        {
            // Only asks for confirmation; the actual cancellation happens in
            // ConfirmCancellationCallback.
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"),
              MessageBoxButton.YesNo,
              this.ConfirmCancellationCallback);
        }
        #endregion

        #region background worker event

        /// <summary>
        /// BgwCreateOnlinedataBackup_DoWork
        /// </summary>
        void BgwCreateOnlinedataBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            // Everything runs inside one try block. An exception anywhere in the sequence is
            // logged and turned into BACKUP_ERROR rather than reaching RunWorkerCompleted as
            // e.Error.
            try
            {
                //update percentage
                Progression = 1;

                // Hold job if update pulse backup in progress because pulse is greedy for cpu and disk IO
                if (CloudProfileManagement.UpdatePulseCloudDataBackupInProgress)
                {
                    UILoger.Log("Waiting end estimation for pulse");
                    // Polls once a second, with no time limit, until the pulse estimation flag
                    // clears.
                    while (CloudProfileManagement.UpdatePulseCloudDataBackupInProgress)
                    {
                        Thread.Sleep(1000);
                    }
                    UILoger.Log("Estimation for pulse has succeed");
                }

               
                CloudProfileManagement.InitContext();
                OLAccountManager oLAccountManager = new OLAccountManager();

                // A server that is not ready goes straight to the maintenance result and adds a
                // server maintenance notification, without touching the process steps.
                if (oLAccountManager.ServerIsReadyToUse())
                {

                    #region start backup  process
                    // launch backup process
                    continueProcessBackup = true;

                    //dirty wait start time IsUpadate (Do)
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
                       delegate
                       {
                           // _timeStart is written through the dispatcher on the UI thread before
                           // the waits below, so the time-to-complete estimate also counts the
                           // preparation time.
                           _timeStart = DateTime.Now.Ticks;
                       });

                    // Pauses two seconds, then polls UpdateFileWorkingProcess once a second, with
                    // no limit, before marking the preparation step ended.
                    Thread.Sleep(2000);

                    while (CloudProfileManagement.UpdateFileWorkingProcess)
                    {
                        Thread.Sleep(1000);
                    }

                    //refresh profil selection ended step 
                    ProcessInfos[0].State = ProcessControlState.Ended;

                    //if network connections is lost ==> cancel backup
                    if (cns.OnlineNetWorkIsAvaible)
                    {
                        // From this check on, the run is in the file step: taskbar progress
                        // becomes determinate and step 1 is enabled.
                        TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
                        //now start backup process
                        //second step : backup process
                        ProcessInfos[1].State = ProcessControlState.Enabled;

                        //call backup app
                        UILoger.Log("Launch backup !");
                        // Asks the toaster side through the pipe to start the backup, then makes
                        // sure the backup service itself is running.
                        PipeClient.sendMsg(
                            ToasterMessageEnum.ONLINEBACKUP_BACKUPRESTORE_START_BACKUP.ToString());

                       OLBackupServiceManager oLServiceMgr = new OLBackupServiceManager();

                        //do ensure service is started for backup
                        if (oLServiceMgr.ServiceState != enumOnlineBackupServiceState.OL_BK_SERVICE_STATE_STARTED)
                        {
                            oLServiceMgr.StartService();
                        }

                        UILoger.Log("Waiting cloud backup process has finished");
                        // After a one-second pause, a new service manager is created and the state
                        // is checked again. If the service is still not started, the run ends as
                        // BACKUP_ERROR.
                        Thread.Sleep(1000);

                        //bind progress management
                        oLServiceMgr = new OLBackupServiceManager();
                        if (oLServiceMgr.ServiceState == enumOnlineBackupServiceState.OL_BK_SERVICE_STATE_STARTED)
                        {
                            //register progress
                            oLServiceMgr.OnNotifyProgressInfo += new OLBackupServiceManager.ReportProgessInfoHandler(this.ServiceMgr_OnNotifyProgressInfo);
                            //register file progress
                            oLServiceMgr.OnNotifyFileProgressInfo += new OLBackupServiceManager.ReportFileProgessInfoHandler(ServiceMgr_OnNotifyFileProgressInfo);

                            //step
                            oLServiceMgr.OnStepChanged += new OLBackupServiceManager.GetStepHandler(ServiceMgr_OnStepChanged);

                            //On backupEnd
                            oLServiceMgr.OnBackupEnd += new OLBackupServiceManager.BackupHandler(ServiceMgr_OnBackupEnd);

                            // Handlers are attached before starting so that progress and end
                            // events are not missed. StartBackupNow's result seeds
                            // continueProcessBackup, which ServiceMgr_OnBackupEnd later sets to
                            // false.
                            continueProcessBackup = oLServiceMgr.StartBackupNow();

                          
                            UILoger.Log("Waiting cloud backup Start Info");
                            Thread.Sleep(1000);

                          
                            // The loop polls once a second. It stops either when OnBackupEnd has
                            // fired or when CancelAsync has been requested, by the user or by the
                            // network monitor.
                            if (continueProcessBackup)
                            {
                                //wait until backup ends or is canceled
                                while (this.continueProcessBackup && !this.bgwCreateOnlinedataBackup.CancellationPending)
                                {
                                    Thread.Sleep(1000);
                                }


                                // Cancellation is split by the network state at this moment. With
                                // a connection it counts as user cancellation; without one it is
                                // reported as resume mode.
                                if (this.bgwCreateOnlinedataBackup.CancellationPending)
                                {
                                    if (cns.OnlineNetWorkIsAvaible)
                                    {
                                        e.Result = BackupError.BACKUP_CANCEL_BY_USER;

                                        UILoger.Log("cancel by user", LogLevelEnum.WARN);
                                    }
                                    else
                                    {
                                        e.Result = BackupError.BACKUP_ERROR_RESUME_MODE;
                                        UILoger.Log("No online network is available", LogLevelEnum.INFO);
                                    }
                                }
                                else
                                {
                                    UILoger.LogErrorStringFormatted("backup done : error code {0}", errorCode);
                                    // Maps the service's final code. Maintenance-only-resume gives
                                    // BACKUP_ERROR_MAINTENANCE_MODE; network error, not
                                    // authenticated or server full give BACKUP_ERROR_RESUME_MODE;
                                    // user cancelled gives BACKUP_CANCEL_BY_USER. Any other code
                                    // leaves e.Result null, which RunWorkerCompleted treats as
                                    // success.
                                    if (errorCode == KD_last_status_code.OL_B_CLOUD_IN_MAINTENANCE_ONLY_RESUME_ALLOWED)
                                    {
                                        e.Result = BackupError.BACKUP_ERROR_MAINTENANCE_MODE;
                                    }
                                    else if (errorCode == KD_last_status_code.OL_B_NETWORK_ERROR || errorCode == KD_last_status_code.OL_B_CLIENT_NOT_AUTHENTICATED_OR_REVIVABLE || errorCode == KD_last_status_code.OL_B_SERVER_IS_FULL)
                                    {
                                        e.Result = BackupError.BACKUP_ERROR_RESUME_MODE;
                                    }
                                    else if (errorCode == KD_last_status_code.OL_B_USER_CANCELLED)
                                    {
                                        e.Result = BackupError.BACKUP_CANCEL_BY_USER;
                                    }
                                }

                            }
                            else
                            {
                                // StartBackupNow returned false, so no wait loop runs.
                                e.Result = BackupError.BACKUP_ERROR;
                                UILoger.Log("Can't launch backup app", LogLevelEnum.ERROR);
                            }
                        }
                        else
                        {
                            e.Result = BackupError.BACKUP_ERROR;
                            UILoger.Log("Can't launch backup app", LogLevelEnum.ERROR);
                        }
                    }
                    else
                    {
                        // Reached when the network was already down after the preparation step,
                        // before the backup service is contacted.
                        e.Result = BackupError.BACKUP_ERROR_NETWORK;
                        UILoger.Log("No online network is available", LogLevelEnum.ERROR);
                    }
                    #endregion start backup  process
                }
                else
                {
                    NotificationManager.Instance.AddNotif(NotificationType.SERVER_MAINTENANCE);
                    e.Result = BackupError.BACKUP_ERROR_MAINTENANCE_MODE;
                    UILoger.Log("Server is not ready to backup", LogLevelEnum.ERROR);
                }
            }
            catch (Exception err)
            {
                //set result
                UILoger.LogErrorStringFormatted("An error occurred while creating Backup: {0} Stack {1}" , err.Message, err.StackTrace);
                e.Result = BackupError.BACKUP_ERROR;
            }
        }

        /// <summary>
        /// end of backup process
        /// </summary>
        void BgwCreateOnlinedataBackup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Unlock UI
            ViewBase.UnLockUI();

            // Progress is forced to 100 whatever the outcome.
            Progression = 100;
            FileProgression = 100;

            _elapsedTimer.Stop();

            UILoger.Log("Backup ended !");

            //handle win
            String messageActivityKey = "IDS_ERR_003";
            // The defaults are the generic error key IDS_ERR_003 with success true. Each branch
            // below overwrites success, and a BackupError value that matches none of the checks
            // keeps IDS_ERR_003.
            Boolean success = true;

            // The last cloud attempt time is recorded for every outcome, but in this method the
            // pulse info is saved only on the success branch.
            PulseXmlManager.GetInstance().PulseInfo.LastCloud = DateTime.Now;

            // e.Cancelled and e.Error are handled alike, as a failure with pulse status KO; the
            // message key stays IDS_ERR_003.
            if ((e.Cancelled) || (e.Error != null))
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                success = false;

                PulseXmlManager.GetInstance().PulseInfo.CloudStatus = (long)PulseStatus.KO;

            }
            else
            {
                // Any BackupError result is a failure: for example, BACKUP_ERROR_MAINTENANCE_MODE
                // selects IDS_ERR_121 and BACKUP_ERROR_NETWORK selects IDS_ERR_120. A null result
                // is the only success path.
                if (e.Result != null && e.Result is BackupError)
                {
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    if ((BackupError)e.Result == BackupError.BACKUP_CANCEL_BY_USER)
                    {
                        messageActivityKey = "IDS_ERR_002";
                    }
                    else if ((BackupError)e.Result == BackupError.BACKUP_ERROR_NETWORK)
                    {
                        messageActivityKey = "IDS_ERR_120";
                    }
                    else if ((BackupError)e.Result == BackupError.BACKUP_ERROR_RESUME_MODE)
                    {
                        messageActivityKey = "IDS_ERR_044";
                    }
                    else if ((BackupError)e.Result == BackupError.BACKUP_ERROR)
                    {
                        messageActivityKey = "IDS_ERR_003";
                    }
                    else if ((BackupError)e.Result == BackupError.BACKUP_ERROR_MAINTENANCE_MODE)
                    {
                        messageActivityKey = "IDS_ERR_121";
                    }

                    PulseXmlManager.GetInstance().PulseInfo.CloudStatus = (long)PulseStatus.KO;

                    success = false;

                }
                else
                {
                    //increment successfull data backup
                    DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                    // The success count is incremented and saved only when dashboard info can be
                    // read; a null result skips this without failing the run.
                    if (dashBoardInfo != null)
                    {
                        dashBoardInfo.NbSuccessfulCloudDataBackup += 1;
                        dashBoardInfo.CloudDataBackup = DateTime.Now;
                        STUICore.DashBoard.DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
                    }

                    TaskBarManagerInfoView.GetInstance().EndState(true);
                    messageActivityKey = "IDS_END_001";
                    success = true;


                    //record space reamining 
                    OLAccountManager oLMgr = new OLAccountManager();

                    //force to take account information
                    oLMgr.RefreshCurrentAccountInfoExtended(false);

                    // Space remaining is taken from the refreshed account and stored with status
                    // OK before the pulse file is saved. CheckStorageFullNotification then
                    // refreshes the account a second time on its own.
                    OnlineDataStorageInfo onlineDataStorageInfo = OnlineDataStorageInfo.CopyTo(oLMgr.CurrentAccount);
                    PulseXmlManager.GetInstance().PulseInfo.SpaceRemainingCloud = (long)onlineDataStorageInfo.UserStorageAvailabeSpace;
                    PulseXmlManager.GetInstance().PulseInfo.CloudStatus = (long)PulseStatus.OK;

                    PulseXmlManager.GetInstance().SavePulseInfo();

                    //notification check when storage is full
                    CheckStorageFullNotification();
                }
            }

            //restart refresh dashboard
            PipeClient.sendMsg(
               ToasterMessageEnum.ONLINEBACKUP_DASHBOARD_START.ToString());

            //add into activity log
            WriteLogCloudHandler.AddActivitylog(GenericTranslateManager.Instance.getValueByKey(messageActivityKey), success, ApplicationEnvironment.GetInstance().IsBackupScheduled);

            //schedule behaviour ==> close application's ui 
            if (!ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                // For interactive runs, the result message, and with it GoToHomePage and its power
                // restore, appears only if the main view's component is visible. Scheduled runs go
                // to CheckScheduleForClose instead.
                IInteractModelView ToGoHomePage = ViewBase.CurrentMainView.DataContext as IInteractModelView;
                if (ToGoHomePage != null)
                {
                    if (ToGoHomePage.VisibleComponent == Visibility.Visible)
                    {
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey(messageActivityKey),
                           MessageBoxButton.Ok,
                           this.GoToHomePage);
                    }
                }
            }
            else
            {
                CheckScheduleForClose();
            }
        }

        #region event backup

        #region on file progress
        /// <summary>
        /// on backup end from worker
        /// </summary>
        void ServiceMgr_OnBackupEnd(KD_last_status_code newErrorCode)
        {
            // Marks the end of the service run. It stores the final code for DoWork's mapping and
            // clears continueProcessBackup, so the wait loop exits within about a second.
            Progression = 100;
            FileProgression = 100;

            errorCode = newErrorCode;
            continueProcessBackup = false;

            // Step 1 is ended and its current file cleared, so the view stops showing the last
            // file.
            ProcessInfos[1].State = ProcessControlState.Ended;
            ProcessInfos[1].CurrentFile = String.Empty;
        }


        #endregion on file progress

        /// <summary>
        /// report progress from backup worker
        /// </summary>
        void ServiceMgr_OnNotifyFileProgressInfo(int newProgression, String lastStatusFile, TimeSpan timeLeft)
        {
            // Logs only when the percentage changes, but the current file and remaining time are
            // updated on every callback.
            if (FileProgression != newProgression)
            {
                FileProgression = newProgression;
                UILoger.LogStringFormatted(LogLevelEnum.TRACE, "NotifyProgessInfo: {0} {1}", newProgression, lastStatusFile);
            }

            ProcessInfos[1].CurrentFile = lastStatusFile;
            TimeRemaining = timeLeft;
        }

        /// <summary>
        /// ServiceMgr_OnNotifyProgressInfo
        /// </summary>
        void ServiceMgr_OnNotifyProgressInfo(int newProgression, TimeSpan timeLeft)
        {
            // Zero or negative percentages are ignored for both Progression and the estimate,
            // which also avoids dividing by zero below.
            if (Progression != newProgression && newProgression > 0)
            {
                Progression = newProgression;
                UILoger.LogStringFormatted(LogLevelEnum.TRACE, "NotifyProgessInfo: {0}", newProgression);
            }

            if (newProgression > 0)
            {
                long lNow = DateTime.Now.Ticks;
                // Remaining time is the elapsed ticks times the unfinished share, divided by the
                // finished share. For example, 60 s after _timeStart at 25 percent gives 60 × 75 /
                // 25 = 180 s. The product is formed before the division, so integer truncation
                // happens only once.
                TimeToComplete = ((long)((lNow - _timeStart) * (100 - (long)newProgression) / (long)newProgression));
            }

            // TimeRemaining takes the service's value as given, separately from the locally
            // computed TimeToComplete.
            TimeRemaining = timeLeft;
        }
        #endregion event backup

        #endregion background worker event

        #endregion code behind management

    }
}
