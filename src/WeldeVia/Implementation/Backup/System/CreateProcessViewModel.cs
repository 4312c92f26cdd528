/*
 * Drives one system backup run on the backup screen through three steps shown in ProcessInfos:
 * locating the backup target, creating the recovery point, and indexing it. The constructor starts
 * the chain: GetFsbLocation, then CheckForQuotas, then CreateFsb (reached through
 * afterQuotasCallback), then StartIndexing, each slow stage running on a BackgroundWorker.
 * Callbacks handed to LocalBackupHandler, QuotasHandler and IndexerHandler write shared fields
 * such as creationErrorCode, the quota figures and indexationErrorCode, and the worker completion
 * handlers read them afterwards. Every ending updates the taskbar, activity log and pulse data,
 * shows a message box that leads back to the system backup view, and closes the application when
 * the run is scheduled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using STUIComponents.Indexer;
using STUIComponents.Quotas;
using STUIComponents.SystemBackup;
using STUICore.ActivityLog;
using Component = STUICore.ActivityLog.Component;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.Notification;
using STUICore.Pipe;
using STUICore.Power;
using STUICore.Pulse;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup;
using STUIViews.Backup.SystemBackup;
using STUIViews.Manage;
using WeldeVia.Implementation.Manage;
using TranslateFrmk;
using WCFComm;
using ErrorCode = STUIComponents.SystemBackup.ErrorCode;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace WeldeVia.Implementation.Backup.System
{
    /// <summary>
    /// View model for the running backup screen; it exposes progress, elapsed and remaining time,
    /// the step list and a cancel command, and reacts to drive removal while the recovery point is
    /// being written.
    /// </summary>
    public class CreateProcessViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Built once in the constructor with this instance's callbacks wired in, and used for
        /// locating the target, creating and cancelling the recovery point, and for the image path
        /// passed to the indexer.
        /// </summary>
        private readonly LocalBackupHandler localBackupHandler;
        /// <summary>
        /// Step to run once the quota check passes or is skipped; the constructor sets it to
        /// CreateFsb.
        /// </summary>
        private readonly AfterQuotasCallback afterQuotasCallback;

        /// <summary>
        /// Maps each backup error code to a translation key; filled by LoadErrorMsg before any
        /// lookup.
        /// </summary>
        private IDictionary<ErrorCode, string> errorDictionary;
        private int progression;
        private bool isCancelationAllowed;
        /// <summary>
        /// Outcome of the recovery point creation; starts as Error, is set to Success just before
        /// creation, and can be overwritten by RecoveryPointCreationEnd, the drive checks or the
        /// quota popup.
        /// </summary>
        private ErrorCode creationErrorCode = ErrorCode.Error;

        //QUOTAS FIELDS
        private ReservedSpaceEnum reservedSpace;
        /// <summary>
        /// The four quota figures are written by CheckForQuotasDone from the quotas worker and read
        /// by BgwQuotasRunWorkerCompleted after that worker finishes.
        /// </summary>
        private int usedSpace;
        private int repoDiskSpace;
        private int repoAvailableDiskSpace;

        /// <summary>
        /// Always three entries once constructed; code addresses them by position, 0 for locating,
        /// 1 for creating and 2 for indexing.
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;

        /// <summary>
        /// Workers kept in fields so the finalizer can detach their handlers; the quotas and
        /// indexer workers are local and are not kept.
        /// </summary>
        private BackgroundWorker bgwGetFsbLocation;
        private BackgroundWorker bgwCreateFsb;

        /// <summary>
        /// Set to Error at the start of indexing and replaced by IndexationDone; read by the
        /// indexer completion handler.
        /// </summary>
        private STUIComponents.Indexer.ErrorCode indexationErrorCode;

        /// <summary>
        /// Set whenever the target drive is found missing or not ready; the creation completion
        /// handler turns it into ErrorCode.TargetMissing.
        /// </summary>
        private bool targetIsNoReady;
        /// <summary>
        /// Drive removal events are ignored until this is set, which happens only when creation
        /// actually starts on a ready target.
        /// </summary>
        private bool enableEvent = false;
        private bool isCancelingProcess;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds the step list, the handler and the timer, keeps the system awake, notifies the
        /// pipe listener, subscribes to drive events and then starts the chain with GetFsbLocation,
        /// so the whole backup begins as soon as the view model is created.
        /// </summary>
        public CreateProcessViewModel()
        {
            LoadErrorMsg();

            this.creationErrorCode = ErrorCode.Error;
            this.Progression = 0;
            this.IsCancelationAllowed = true;
            this.enableEvent = false;

            this.CancelCreationCommand = new DelegateCommand<object>(this.CancelDriveCreation, OnCanCancelDriveCreation);

            // Three steps, all Initial; the second carries an extra description shown under its
            // main text.
            ProcessInfos = new ObservableCollection<ProcessInfo>()
                               {
                                   new ProcessInfo()
                                       {
                                           Description =
                                               GenericTranslateManager.Instance.getValueByKey("IDS_BACK_042"),
                                           State = ProcessControlState.Initial
                                       },
                                   new ProcessInfo()
                                       {
                                           DescriptionEx =
                                               GenericTranslateManager.Instance.getValueByKey(
                                                   "IDS_MNGE_044"),
                                           Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_043"),
                                           State = ProcessControlState.Initial
                                       },
                                   new ProcessInfo()
                                       {
                                           Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_070"),
                                           State = ProcessControlState.Initial
                                       }
                               };
            // The first step is marked Progress here and Done a few lines later, before the
            // location lookup actually runs.
            ProcessInfos[0].State = ProcessControlState.Progress;

            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            TaskBarManagerInfoView.GetInstance().Description = ProcessInfos[0].Description;

            string toasterDescStandard;
            //BICS 543 description is different when complete backup is performed
            string toasterDescOobe = GenericTranslateManager.Instance.getValueByKey("IDS_BKP_144");
            // An OS upgrade run uses the same translated text for both messages; otherwise only
            // the standard message depends on whether the backup is scheduled, and the OOBE
            // message keeps its default.
            if (ApplicationEnvironment.GetInstance().IsOSUpgradeProcess)
            {
                toasterDescStandard = GenericTranslateManager.GetInstance().getValueByKey("IDS_WIN81_SYSTEM_BACKUP_DESC");
                toasterDescOobe = GenericTranslateManager.GetInstance().getValueByKey("IDS_WIN81_SYSTEM_BACKUP_DESC");
            }
            else if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                toasterDescStandard = GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_143");
            }
            else
            {
               toasterDescStandard = GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_142");
            }
            
           
           

            // Wires this view model's methods as the handler's callbacks; RecoveryPointCreationEnd
            // is how the handler reports the creation result back into creationErrorCode.
            this.localBackupHandler = new LocalBackupHandler()
            {
                BackupProgressFunc = ProgressionReport,
                GetFsbLocationDoneFunc = GetFsbLocationDone,
                BackupFileReportFunc = FileProgressionReport,
                SystemBackupMsg = toasterDescStandard,
                OobeMsg = toasterDescOobe,
                BackupDoneFunc = RecoveryPointCreationEnd//BICS 721
            };

            // A default TimeSpan has zero ticks, so elapsed time starts at 0; the timer then adds
            // one second per tick.
            this.TimeElapsed = new TimeSpan().Ticks;
            _elapsedTimer = new DispatcherTimer();
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += new EventHandler(IncreaseTime);
            // The timer keeps running through creation and indexing and is stopped only in
            // BgwIndexerRunWorkerCompleted.
            _elapsedTimer.Start();

            ViewBase.LockUI(false);

            //Forbid system to go in standyBy
            PowerNativeMethods.SetContinuousPower();
            // The pipe message announces a running task; a scheduled run also sends the busy icon
            // and the scheduled-task message.
            PipeClient.sendMsg(ToasterMessageEnum.SCHEDULER_PERFORMING_TASK.ToString());
            if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                PipeClient.sendMsg(ToasterMessageEnum.BUSY_ICON.ToString());
                PipeClient.sendMsg(ToasterMessageEnum.SCHEDULER_PERFORMING_TASK_SCHEDULE.ToString());
            }

            // Moves the visible step to the creation step while location and quota checks still
            // run behind it.
            ProcessInfos[0].State = ProcessControlState.Done;
            ProcessInfos[1].State = ProcessControlState.Progress;

            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

            targetIsNoReady = false;

            // The same handler serves external, fixed and removable drives; ClearEvent removes
            // these subscriptions, and until then the singleton's events keep references to this
            // instance.
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent += this.CreateProcessViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent += this.CreateProcessViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent += this.CreateProcessViewModelDriveDetectionEvent;

            // Must be assigned before GetFsbLocation, because the location path can reach
            // CheckForQuotas and then this callback without waiting.
            afterQuotasCallback = CreateFsb;
            GetFsbLocation();
        }

        /// <summary>
        /// Runs on each timer tick and adds one second, which is 10,000,000 ticks, to TimeElapsed
        /// through the application dispatcher.
        /// </summary>
        private void IncreaseTime(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Normal, (Action)(() =>
             {
                 TimeElapsed = TimeElapsed + new TimeSpan(0, 0, 1).Ticks;
             })
         );
        }

        /// <summary>
        /// Detaches and disposes the creation and location workers if they were created.
        /// </summary>
        ~CreateProcessViewModel()
        {
            if (this.bgwCreateFsb != null)
            {
                this.bgwCreateFsb.DoWork -= this.BgwCreateFsbDoWork;
                this.bgwCreateFsb.RunWorkerCompleted -= this.BgwCreateFsbRunWorkerCompleted;
                this.bgwCreateFsb.Dispose();
                this.bgwCreateFsb = null;
            }

            if (this.bgwGetFsbLocation != null)
            {
                this.bgwGetFsbLocation.DoWork -= this.BgwGetFsbLocationDoWork;
                this.bgwGetFsbLocation.RunWorkerCompleted -= this.BgwGetFsbLocationRunWorkerCompleted;
                this.bgwGetFsbLocation.Dispose();
                this.bgwGetFsbLocation = null;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Progress percentage for the current stage; a changed value is also pushed to the taskbar
        /// progress before PropertyChanged is raised, and equal values do nothing.
        /// </summary>
        public int Progression
        {
            get
            {
                return this.progression;
            }

            set
            {
                if (value != this.progression)
                {
                    this.progression = value;
                    TaskBarManagerInfoView.GetInstance().ProgressValue = this.progression;
                    this.OnPropertyChanged("Progression");
                }
            }
        }

        /// <summary>
        /// Tick count at the start of the current stage; ProgressionReport divides the time since
        /// this point to estimate the remaining time.
        /// </summary>
        private long _timeStart;

        private DispatcherTimer _elapsedTimer;

        private long _timeElapsed;
        public long TimeElapsed
        {
            get { return _timeElapsed; }
            set 
            { 
                _timeElapsed = value;
                this.OnPropertyChanged("TimeElapsed");
            }
        }

       private long _timeToComplete;
       /// <summary>
       /// Estimated remaining time in ticks, computed by ProgressionReport and reset to 0 when
       /// indexing starts.
       /// </summary>
       public long TimeToComplete
       {
            get { return _timeToComplete; }
            set
            {
                _timeToComplete = value;
                this.OnPropertyChanged("TimeToComplete");
            }
        }

        /// <summary>
        /// Becomes false once a cancellation has been requested or the target has been found
        /// unavailable, so the drive event handler then only logs.
        /// </summary>
        public bool IsCancelationAllowed
        {
            get
            {
                return this.isCancelationAllowed;
            }

            set
            {
                if (value != this.isCancelationAllowed)
                {
                    this.isCancelationAllowed = value;
                    this.OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        /// <summary>
        /// Bound to the cancel button; it opens the confirmation prompt in CancelDriveCreation.
        /// </summary>
        public ICommand CancelCreationCommand { get; private set; }

        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get
            {
                return this.processInfos;
            }

            set
            {
                this.processInfos = value;
                this.OnPropertyChanged("ProcessInfos");
            }
        }

        /// <summary>
        /// Set to true when the user confirms cancellation; it is not reset in this class.
        /// </summary>
        public bool IsCancelingProcess
        {
            get
            {
                return this.isCancelingProcess;
            }

            set
            {
                this.isCancelingProcess = value;
                this.OnPropertyChanged("IsCancelingProcess");
            }
        }


        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Unsubscribes the three drive detection handlers added in the constructor.
        /// </summary>
        public override void ClearEvent()
        {
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent -= this.CreateProcessViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent -= this.CreateProcessViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent -= this.CreateProcessViewModelDriveDetectionEvent;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Callback from the handler after the location search; it stores the found drive, which
        /// may be null, in the application environment and either continues to the quota check or
        /// ends the run as target missing.
        /// </summary>
        private void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo drvInfo)
        {
            UILoger.LogStringFormatted(
                    LogLevelEnum.INFO,
                    "Get FSB LOCATION DONE: {0}",
                    drvInfo != null ? drvInfo.DriveLetter : "Target missing");

            // The missing test below reads the environment after this assignment, so the drive
            // must be stored first.
            ApplicationEnvironment.GetInstance().FsbLocation = drvInfo;

            if (!ApplicationEnvironment.GetInstance().IsFsbLocationMissing)
            {
                UILoger.Log("FSB Location found, checking the quotas", LogLevelEnum.DEBUG);
                this.CheckForQuotas();
            }
            else
            {
                // Blocks the calling thread for ten seconds before reporting the missing target.
                Thread.Sleep(10000);
                // Target missing
                NotificationManager.Instance.AddNotif(NotificationType.BACKUP_ERROR_DEVICE_FULL);
                if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
                {
                    PipeClient.sendMsg(ToasterMessageEnum.BACKUP_ERROR_DEVICE_FULL.ToString());
                }
                TaskBarManagerInfoView.GetInstance().Description = GenericTranslateManager.Instance.getValueByKey(errorDictionary[ErrorCode.TargetMissing]);
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Error;
                UILoger.Log("FSB Location missing, canceling the creation process", LogLevelEnum.DEBUG);
                AddActivitylog(GenericTranslateManager.Instance.getValueByKey(errorDictionary[ErrorCode.TargetMissing]), false);
                // Queued on the UI thread so the message box and the unlocked UI are handled
                // there; pressing OK runs GoToHomePage.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        ViewBase.UnLockUI();
                        ViewModelFactory.ShowMessageBox(
                          GenericTranslateManager.Instance.getValueByKey(errorDictionary[ErrorCode.TargetMissing]),
                          MessageBoxButton.OK,
                          GoToHomePage);
                        CheckScheduleForClose();
                    }));
            }
        }

        /// <summary>
        /// Always resets the tray icon to idle; a scheduled run also reports the task end, waits
        /// one second and closes the main window.
        /// </summary>
        private static void CheckScheduleForClose()
        {
            PipeClient.sendMsg(ToasterMessageEnum.IDLE_ICON.ToString());
            if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                PipeClient.sendMsg(ToasterMessageEnum.SCHEDULER_END_TASK.ToString());
                Thread.Sleep(1000);
                UILoger.Log("Closing Application requested");
                MainWindowViewModel.CloseWindow();
            }
        }

        /// <summary>
        /// Message box callback after indexing; it clears the taskbar state, releases the
        /// keep-awake request set in the constructor and switches to a fresh system backup view. It
        /// returns true.
        /// </summary>
        private static bool GoToNextStep(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();

            //Restore Standby State
            PowerNativeMethods.RestorePowerState();

            var view = new SystemBackupMainView();
            view.VM = new SystemBackupMainViewModel();
            ViewBase.ChangeSubView(view);

            return true;
        }

        /// <summary>
        /// Message box callback for failed or cancelled runs; it does the same reset, power restore
        /// and view switch as GoToNextStep.
        /// </summary>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();

            //Restore Standby State
            PowerNativeMethods.RestorePowerState();

            var view = new SystemBackupMainView();
            view.VM = new SystemBackupMainViewModel();
            ViewBase.ChangeSubView(view);

            return true;

        }

        /// <summary>
        /// Records the outcome in the activity history with the current time and the exclusion
        /// rules; any exception is logged and dropped, so a logging failure never stops the ending
        /// of a run.
        /// </summary>
        private static void AddActivitylog(string msg, bool success)
        {
            try
            {
                //Update activity log history
                var log = new BackupFSBInfo
                {
                    Success = success,
                    ErrorMessage = msg,
                    IsScheduled = ApplicationEnvironment.GetInstance().IsBackupScheduled,
                    Date = DateTime.Now,
                    ExclusionRules = ExclusionManagement.LoadExclusionInfo()
                };
                // Scheduled runs are filed under the scheduled component, manual runs under the
                // plain backup component.
                log.ComponentID = (log.IsScheduled) ? Component.SchedFSB :  Component.BackupFSB;

                ActivityLogHandler.Instance.AddActivity(log);
            }
            catch (Exception ex)
            {
                UILoger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Always true, so the cancel command is always executable.
        /// </summary>
        private static bool OnCanCancelDriveCreation(object o)
        {
            return true;
        }

        /// <summary>
        /// Cancels the backup when a drive removal completes during creation and the stored target
        /// is missing or no longer ready; other event types, or removals while the target stays
        /// ready, change nothing.
        /// </summary>
        private void CreateProcessViewModelDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // Stays inactive during location and quota checks; enableEvent is set only in
            // BgwCreateFsbDoWork.
            if (this.enableEvent == true)
            {
                if (this.localBackupHandler != null)
                {
                    if (this.IsCancelationAllowed)
                    {
                        if (args.DeviceEventType == DeviceEventType.DeviceRemovalComplete)
                        {
                            if (ApplicationEnvironment.GetInstance().FsbLocation != null)
                            {
                                if (!ApplicationEnvironment.GetInstance().FsbLocation.GetBaseDriveInfo().IsReady)
                                {
                                    UILoger.Log("Fsb Location is not  ready Canceled", LogLevelEnum.DEBUG);
                                    // Clearing IsCancelationAllowed first makes later removal
                                    // events only log, so CancelBackup is requested once from this
                                    // path.
                                    this.IsCancelationAllowed = false;
                                    this.targetIsNoReady = true;
                                    this.localBackupHandler.CancelBackup();
                                }
                            }
                            else
                            {
                                UILoger.Log("Fsb Location is not set Canceled", LogLevelEnum.DEBUG);
                                this.IsCancelationAllowed = false;
                                this.targetIsNoReady = true;
                                this.localBackupHandler.CancelBackup();
                            }
                        }
                    }
                    else
                    {
                        UILoger.Log("Cancel is already Set", LogLevelEnum.INFO);
                    }
                }
                else
                {
                    UILoger.Log("No Handler Set", LogLevelEnum.DEBUG);
                }
            }
        }

        /// <summary>
        /// Two codes share one key. A code missing from this map would make the dictionary lookups
        /// in the ending paths throw KeyNotFoundException.
        /// </summary>
        private void LoadErrorMsg()
        {
            errorDictionary = new Dictionary<ErrorCode, string>
                                  {
                                      { ErrorCode.Error , "IDS_ERR_005" },
                                      { ErrorCode.Success , "IDS_END_006" },
                                      { ErrorCode.AlreadyExist , "IDS_BKP_335" },
                                      { ErrorCode.TargetMissing , "IDS_BKP_222" },
                                      { ErrorCode.NotEnoughSpace , "IDS_BKP_221" },
                                      { ErrorCode.DiskFull , "IDS_BKP_329" },
                                      { ErrorCode.BackupCanceled , "IDS_ERR_004" },
                                      { ErrorCode.InvalidPath , "IDS_BKP_221" },
                                  };
        }

        /// <summary>
        /// Uses an already known target directly; otherwise searches for it on a worker, and the
        /// chain continues through GetFsbLocationDone, which the handler was given as its callback.
        /// </summary>
        private void GetFsbLocation()
        {
            if (ApplicationEnvironment.GetInstance().FsbLocation == null)
            {
                UILoger.Log("Fsb Location not set, retreiving location");
                this.bgwGetFsbLocation = new BackgroundWorker();
                this.bgwGetFsbLocation.DoWork += this.BgwGetFsbLocationDoWork;
                this.bgwGetFsbLocation.RunWorkerCompleted += this.BgwGetFsbLocationRunWorkerCompleted;
                this.bgwGetFsbLocation.RunWorkerAsync();
            }
            else
            {
                this.CheckForQuotas();
            }
        }

        /// <summary>
        /// Runs on the worker thread; any continuation comes through GetFsbLocationDone.
        /// </summary>
        private void BgwGetFsbLocationDoWork(object sender, DoWorkEventArgs e)
        {
            this.localBackupHandler.GetFsbLocation();
        }

        /// <summary>
        /// Empty, so nothing here continues the chain when the location worker ends.
        /// </summary>
        private void BgwGetFsbLocationRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Records the stage start on the UI thread, then starts the creation worker; it is reached
        /// through afterQuotasCallback either directly or after the quota check.
        /// </summary>
        private void CreateFsb()
        {
            Application.Current.Dispatcher.Invoke(
           DispatcherPriority.Normal, (Action)(() =>
            {
                _timeStart = DateTime.Now.Ticks;
            })
        );

            // WorkerSupportsCancellation is set, but the cancellation shown by e.Cancelled comes
            // from DoWork setting e.Cancel in its catch block.
            this.bgwCreateFsb = new BackgroundWorker { WorkerSupportsCancellation = true };
            this.bgwCreateFsb.DoWork += this.BgwCreateFsbDoWork;
            this.bgwCreateFsb.RunWorkerCompleted += this.BgwCreateFsbRunWorkerCompleted;
            this.bgwCreateFsb.RunWorkerAsync();

        }

       

        /// <summary>
        /// Runs creation on a worker thread; the outcome is left in creationErrorCode for the
        /// completion handler, and an exception is turned into a cancelled result.
        /// </summary>
        private void BgwCreateFsbDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // On an OS upgrade run the worker waits ten seconds before checking the target.
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                //temporary fix for backup issue after upgrade to win81
                if (ApplicationEnvironment.GetInstance().IsOSUpgradeProcess)
                {
                    UILoger.Log("Waiting 10 sec");
                    Thread.Sleep(10000);
                }

                // The target counts as valid only when it is set and its drive reports ready.
                bool isFsbLocationStillValid = false;
                UILoger.Log("Check if FsbLocation is set and ready to use");
                if (ApplicationEnvironment.GetInstance().FsbLocation != null &&
                    ApplicationEnvironment.GetInstance().FsbLocation.GetBaseDriveInfo().IsReady)
                {
                    isFsbLocationStillValid = true;
                }

                if (isFsbLocationStillValid)
                {
                    // From here on, drive removal events may cancel the running backup.
                    this.enableEvent = true;
                    UILoger.Log("do create Recovery Point");
                    // Presumes success before the call, so the result stays Success unless
                    // RecoveryPointCreationEnd or a drive event reports something else during
                    // creation.
                    this.creationErrorCode = ErrorCode.Success;
                    this.localBackupHandler.CreateRecoveryPoint();//BICS 721
                    // Any value other than the seven listed failure codes is normalised to
                    // Success; for example a code that is not in this list ends as Success.
                    if (
                        (creationErrorCode != ErrorCode.BackupCanceled) &&
                        (creationErrorCode != ErrorCode.TargetMissing) &&
                        (creationErrorCode != ErrorCode.InvalidPath) &&
                        (creationErrorCode != ErrorCode.DiskFull) &&
                        (creationErrorCode != ErrorCode.AlreadyExist) &&
                        (creationErrorCode != ErrorCode.NotEnoughSpace) &&
                        (creationErrorCode != ErrorCode.Error))
                    {
                        creationErrorCode = ErrorCode.Success;
                    }
                }
                else
                {
                    // Without a ready target, creation is skipped and the log records the drive's
                    // readiness, or N/A when the drive is unknown.
                    targetIsNoReady = true;
                    string isFsbLocationReady = "N/A";

                    if ((ApplicationEnvironment.GetInstance().FsbLocation != null) &&
                        (ApplicationEnvironment.GetInstance().FsbLocation.GetBaseDriveInfo() != null))
                    {
                        isFsbLocationReady =
                            ApplicationEnvironment.GetInstance().FsbLocation.GetBaseDriveInfo().IsReady.ToString();
                    }

                    UILoger.Log(
                        "Error FsbLocation is not set or not ready" + isFsbLocationReady,
                        LogLevelEnum.DEBUG);
                    creationErrorCode = ErrorCode.TargetMissing;
                }
            }
            catch (Exception ex)
            {
                // e.Cancel here makes the completion handler take its cancelled branch, which
                // shows the Error message through ProcessInError.
                UILoger.LogErrorStringFormatted("Error to create fsb : {0} stack {1}", ex.Message, ex.StackTrace);
                creationErrorCode = ErrorCode.Error;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs after creation; it checks the target again, chooses the outcome from
        /// creationErrorCode and either starts indexing or ends the run with a message. Any
        /// exception shows the generic error and ends the run.
        /// </summary>
        private void BgwCreateFsbRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A target that vanished or became unready while creation ran also requests a
                // cancel and forces the TargetMissing result.
                if (ApplicationEnvironment.GetInstance().FsbLocation != null)
                {
                    if (!ApplicationEnvironment.GetInstance().FsbLocation.GetBaseDriveInfo().IsReady)
                    {
                        UILoger.Log("Fsb Location is not  ready Canceled", LogLevelEnum.ERROR);
                        this.IsCancelationAllowed = false;
                        this.targetIsNoReady = true;
                        this.localBackupHandler.CancelBackup();
                    }
                    else
                    {
                        targetIsNoReady = false;
                    }
                }
                else
                {
                    UILoger.Log("Fsb Location is not set Canceled", LogLevelEnum.ERROR);
                    this.IsCancelationAllowed = false;
                    this.targetIsNoReady = true;
                    this.localBackupHandler.CancelBackup();
                }

                // Overrides whatever result creation reported.
                if (this.targetIsNoReady)
                {
                    UILoger.Log("Target is not ready", LogLevelEnum.DEBUG);
                    this.creationErrorCode = ErrorCode.TargetMissing;
                }

                // Cancelled is true only when DoWork caught an exception.
                if (!e.Cancelled)
                {
                    UILoger.Log("Creation FSB Completed : " + this.creationErrorCode);
                    if (this.creationErrorCode == ErrorCode.Success)
                    {
                        // Completes the creation bar before the indexing step resets it to 0.
                        Progression = 100;

                        ProcessInfos[1].State = ProcessControlState.Done;
                        ProcessInfos[2].State = ProcessControlState.Progress;
                        TaskBarManagerInfoView.GetInstance().Description = ProcessInfos[2].Description;
                        UILoger.Log("StartIndexing");

                        //STUI-2872 Reset the Win81IsOSUpdgradeProcess flag when indexing is done
                        if (ApplicationEnvironment.GetInstance().IsOSUpgradeProcess &&
                            ApplicationEnvironment.GetInstance().Win81IsOSUpgradeProcess)
                        {
                            UILoger.Log("Indexing done, updating flag Win81Upgrade ..", LogLevelEnum.INFO);
                            ApplicationEnvironment.GetInstance().Win81IsOSUpgradeProcess = false;
                        }
                        // The RP files are backed up only when the system environment reports as
                        // good.
                        if (STUICore.Core.SystemEnvironment.GetInstance().GoodSystemEnvironment)
                        {
                            STUICore.Core.SystemEnvironment.GetInstance().BackupRpFiles();

                        }
                        this.StartIndexing();
                    }
                    // BICS 375
                    else if (creationErrorCode == ErrorCode.BackupCanceled)
                    {
                        // A cancelled creation still stamps the pulse data with the time and a
                        // failed status of 0.
                        var pulseInfo = PulseXmlManager.GetInstance().PulseInfo;
                        pulseInfo.LastFsb = DateTime.Now;
                        pulseInfo.FsbStatus = 0;
                        PulseXmlManager.GetInstance().SavePulseInfo();


                        // Taskbar goes to its failed state before the cancel message is shown on
                        // the UI thread.
                        TaskBarManagerInfoView.GetInstance().EndState(false);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                ViewBase.UnLockUI();
                                AddActivitylog(GenericTranslateManager.Instance.getValueByKey(errorDictionary[creationErrorCode]), false);
                                ViewModelFactory.ShowMessageBox(
                                  GenericTranslateManager.Instance.getValueByKey(errorDictionary[creationErrorCode]),
                                  MessageBoxButton.OK,
                                  GoToHomePage);
                            })
                        );
                        // Called after the dispatcher work returns, so a scheduled run closes
                        // after the message box has been shown.
                        CheckScheduleForClose();
                    }
                    else
                    {
                        // Get Pulse Info
                        var pulseInfo = PulseXmlManager.GetInstance().PulseInfo;
                        pulseInfo.LastFsb = DateTime.Now;
                        pulseInfo.FsbStatus = 0;
                        PulseXmlManager.GetInstance().SavePulseInfo();

                        // Only these three codes raise the device-full notification; the toaster
                        // message is sent only when the run is both scheduled and part of an OS
                        // upgrade.
                        if (creationErrorCode == ErrorCode.TargetMissing ||
                            creationErrorCode == ErrorCode.InvalidPath ||
                            creationErrorCode == ErrorCode.DiskFull)
                        {
                            UILoger.Log("Target missing, add notification BACKUP_ERROR_DEVICE_FULL");
                            NotificationManager.Instance.AddNotif(NotificationType.BACKUP_ERROR_DEVICE_FULL);
                            //For BackupScheduled, toster not displayed only for OSUpgrade
                            if (ApplicationEnvironment.GetInstance().IsBackupScheduled && ApplicationEnvironment.GetInstance().IsOSUpgradeProcess)
                            {
                                PipeClient.sendMsg(ToasterMessageEnum.BACKUP_ERROR_DEVICE_FULL.ToString());
                            }
                        }

                        // Every other failure code shows its translated message and leads back to
                        // the system backup view.
                        TaskBarManagerInfoView.GetInstance().EndState(false);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                ViewBase.UnLockUI();
                                AddActivitylog(GenericTranslateManager.Instance.getValueByKey(errorDictionary[creationErrorCode]), false);
                                ViewModelFactory.ShowMessageBox(
                                  GenericTranslateManager.Instance.getValueByKey(errorDictionary[creationErrorCode]),
                                  MessageBoxButton.OK,
                                  GoToHomePage);
                            }));
                        CheckScheduleForClose();
                    }
                }
                else
                {
                    // Taken when DoWork caught an exception; ProcessInError shows the message for
                    // creationErrorCode, which DoWork set to Error.
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    ProcessInError();
                    CheckScheduleForClose();
                }
            }
            catch (Exception ex)
            {
                // Reports failure, logs the exception with any inner exception and shows the
                // generic error; the dictionary key is always Error here.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                string inner = string.Empty;
                if (ex.InnerException != null)
                {
                     inner = (" Inner" + ex.InnerException.Message + " Inner Stack Trace " + ex.InnerException.StackTrace);
                }
                
                UILoger.LogErrorStringFormatted(
                    "Unable to create Fsb : {0} {1} {2}",
                   ex.Message,
                   ex.StackTrace,
                   inner);
                // Unlike the other ending paths, this one does not unlock the UI or add an
                // activity log entry.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    ViewModelFactory.ShowMessageBox(
                       GenericTranslateManager.Instance.getValueByKey(errorDictionary[ErrorCode.Error]),
                       MessageBoxButton.OK,
                       GoToHomePage);
                }));
                CheckScheduleForClose();
            }
        }

        /// <summary>
        /// Progress callback shared by creation and indexing; it switches the taskbar to normal
        /// progress and updates the values on the UI thread.
        /// </summary>
        private void ProgressionReport(int progressionValue)
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(() =>
                {
                    Progression = progressionValue;
                    if (progressionValue > 0)
                    {
                        long time_now = DateTime.Now.Ticks;
                        // Remaining time is the elapsed time scaled by the share left: at 25
                        // percent after 60 seconds, 60 × 75 / 25 gives 180 seconds, in ticks. A
                        // value of 0 is skipped to avoid division by zero.
                        TimeToComplete = (((time_now - _timeStart) * (100 - progressionValue)) / progressionValue);
                    }
                }));
        }

        /// <summary>
        /// Shows the file being backed up under the creation step.
        /// </summary>
        private void FileProgressionReport(string file)
        {
            this.ProcessInfos[1].CurrentFile = file;
        }

        /// <summary>
        /// Completion callback from the handler; the reported code replaces creationErrorCode,
        /// which the creation worker then checks.
        /// </summary>
        private void RecoveryPointCreationEnd(ErrorCode errorCode)
        {
            if(errorCode == null)
            {
                UILoger.Log("ERROR CODE IS NULL", LogLevelEnum.WARN);
            }

            UILoger.Log("Assign creation error code : " + errorCode);
            creationErrorCode = errorCode;            
        }

        /// <summary>
        /// Yes disables further cancellation, marks the process as cancelling and asks the handler
        /// to stop; No and Cancel change nothing. It always returns true.
        /// </summary>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;
                IsCancelingProcess = true;

                this.localBackupHandler.CancelBackup();
            }

            return true;
        }

        /// <summary>
        /// Third stage: the stage start time and estimate are reset on the UI thread so the
        /// remaining-time formula measures indexing alone, then indexing runs on a new worker.
        /// </summary>
        private void StartIndexing()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

            UILoger.Log("Enter StartIndexing");
            // Reset so the indexing progress starts from 0 after creation reached 100.
            this.Progression = 0;

            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Normal, (Action)(() =>
            {
                _timeStart = DateTime.Now.Ticks;
                TimeToComplete = 0;
            })
        );

            var bgwIndexer = new BackgroundWorker();
            bgwIndexer.DoWork += this.BgwIndexerDoWork;
            bgwIndexer.RunWorkerCompleted += this.BgwIndexerRunWorkerCompleted;
            bgwIndexer.RunWorkerAsync();
        }

        /// <summary>
        /// Indexes the image at the handler's system disk path; progress goes through
        /// ProgressionReport and the result through IndexationDone. An exception is only logged.
        /// </summary>
        private void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            // Presumes failure, so an exception or a missing callback leaves the result at Error.
            this.indexationErrorCode = STUIComponents.Indexer.ErrorCode.Error;

            try
            {
                var indexerHandler = new IndexerHandler
                {
                    IndexingProgressHandler = this.ProgressionReport,
                    IndexingDoneHandler = this.IndexationDone
                };

                UILoger.Log("Start IndexFullSystemBackup");
                indexerHandler.IndexFullSystemBackup(this.localBackupHandler.SysDiskFilePath);
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("Error while  launching IndexFullSystemBackup: {0} Stack {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Final ending for runs that got through creation: it stops the elapsed timer, unlocks the
        /// UI, records the outcome in the logs, sets the last step's state and shows the result
        /// with GoToNextStep.
        /// </summary>
        void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.LogStringFormatted(
                   LogLevelEnum.INFO,
                   "Indexation Done: {0}",
                   this.indexationErrorCode);
            // The timer is stopped only on this path; other ending paths leave it running.
            _elapsedTimer.Stop();
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Normal, (Action)(ViewBase.UnLockUI)
        );
            var errorMsg = GenericTranslateManager.Instance.getValueByKey("IDS_END_002");
            ProcessControlState processState = ProcessControlState.Done;
            // DoWork never sets e.Cancel, so indexing outcomes go through the Success and Error
            // branches.
            if (e.Cancelled)
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                errorMsg = GenericTranslateManager.Instance.getValueByKey(errorDictionary[ErrorCode.BackupCanceled]);
                processState = ProcessControlState.Error;
                AddActivitylog(errorMsg, false);
                var pulseInfo = PulseXmlManager.GetInstance().PulseInfo;
                pulseInfo.LastFsb = DateTime.Now;
                pulseInfo.FsbStatus = 0;
                PulseXmlManager.GetInstance().SavePulseInfo();
            }
            else if (this.indexationErrorCode == STUIComponents.Indexer.ErrorCode.Success)
            {
                // On success the last backup date in the scheduler, the dashboard file and the
                // pulse data all get the current time, and the pulse status becomes 1.
                TaskBarManagerInfoView.GetInstance().EndState(true);
                // Update Last FSB date
                DateTime fsbDate = DateTime.Now;
                
                SchedulerManagement.UpdateLastBackupDate(fsbDate);
                // Update DB file for Dashboard
                   DashBoardInfo di = DashBoardInfoHandler.GetDashBoardInfo();
                    if (di != null)
                    {
                        di.Fsb = fsbDate;
                        DashBoardInfoHandler.SaveDashBoardInfo(di);
                    }
                // Get Space updated
                   BkpDrvInfo bkpFolder = ApplicationEnvironment.GetInstance().FsbLocation;
                var pulseInfo = PulseXmlManager.GetInstance().PulseInfo;
                // Free space is read from the drive letter of the target; the target is expected
                // to still be set at this point.
                pulseInfo.SpaceRemaining = SystemDeviceHelper.GetDriveFreeSpace(bkpFolder.DriveLetter);
                //update Pulse Xml 
                 pulseInfo.LastFsb = DateTime.Now;
                pulseInfo.FsbStatus = 1;
                PulseXmlManager.GetInstance().SavePulseInfo();
                AddActivitylog(string.Empty, true);
            }

            else
            {
                // Any indexer result other than Success, including codes that gave a successful
                // taskbar state in IndexationDone, is reported as the generic error.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                errorMsg = GenericTranslateManager.Instance.getValueByKey(errorDictionary[ErrorCode.Error]);
                processState = ProcessControlState.Error;
                //Update Pulse Xml 
                var pulseInfo = PulseXmlManager.GetInstance().PulseInfo;
                pulseInfo.LastFsb = DateTime.Now;
                pulseInfo.FsbStatus = 0;
                PulseXmlManager.GetInstance().SavePulseInfo();
                AddActivitylog(errorMsg, false);
            }
            // Set on the worker completion thread, after the UI has been unlocked.
            ProcessInfos[2].State = processState;

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                ViewModelFactory.ShowMessageBox(
                  errorMsg,
                  MessageBoxButton.OK,
                  GoToNextStep);
            }));
            // Runs after the message box call returns, so a scheduled run closes only afterwards.
            CheckScheduleForClose();
        }

        /// <summary>
        /// Stores the indexer result for the completion handler; the taskbar shows success for any
        /// code except Error.
        /// </summary>
        private void IndexationDone(STUIComponents.Indexer.ErrorCode errorCode)
        {
            UILoger.LogStringFormatted(
                   LogLevelEnum.INFO,
                   "Indexation Done: {0}",
                   errorCode);

            this.indexationErrorCode = errorCode;

            TaskBarManagerInfoView.GetInstance().EndState(errorCode != STUIComponents.Indexer.ErrorCode.Error);
        }

        /// <summary>
        /// Shows the message for the current creationErrorCode on the UI thread and logs it as a
        /// failure; pressing OK returns to the system backup view.
        /// </summary>
        private void ProcessInError()
        {
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Normal, (Action)(() =>
            {
                ViewBase.UnLockUI();

                TaskBarManagerInfoView.GetInstance().EndState(false);

                AddActivitylog(GenericTranslateManager.Instance.getValueByKey(errorDictionary[this.creationErrorCode]), false);

                ViewModelFactory.ShowMessageBox(
                  GenericTranslateManager.Instance.getValueByKey(errorDictionary[this.creationErrorCode]),
                  MessageBoxButton.OK,
                  GoToHomePage);
            }));
        }

        /// <summary>
        /// Lets the quota check continue with whichever step is assigned to afterQuotasCallback.
        /// </summary>
        private delegate void AfterQuotasCallback();

        #endregion Private Methods
    
        #region Quotas

        /// <summary>
        /// Only an internal target gets a quota check on a worker; any other drive type, or no
        /// target, continues straight to afterQuotasCallback.
        /// </summary>
        private void CheckForQuotas()
        {
            // Check if the FSB target is an internal drive
            if (ApplicationEnvironment.GetInstance().FsbLocation != null &&
                ApplicationEnvironment.GetInstance().FsbLocation.Type ==
                DriveTypeEnum.Internal)
            {
                // The worker is local, so nothing keeps a reference to it after it completes.
                var bgwQuotas = new BackgroundWorker();
                bgwQuotas.DoWork += this.BgwQuotasDoWork;
                bgwQuotas.WorkerSupportsCancellation = true;
                bgwQuotas.RunWorkerCompleted += this.BgwQuotasRunWorkerCompleted;
                bgwQuotas.RunWorkerAsync();
            }
            else
            {
                if (afterQuotasCallback != null)
                {
                    afterQuotasCallback();
                }
            }
        }

        /// <summary>
        /// Runs the quota check on the worker; results come back through CheckForQuotasDone into
        /// the quota fields, and a missing target cancels the worker.
        /// </summary>
        private void BgwQuotasDoWork(object sender, DoWorkEventArgs e)
        {
            if (ApplicationEnvironment.GetInstance().FsbLocation != null)
            {
                var quotasHandler = new QuotasHandler
                {
                    CheckQuotasDone = this.CheckForQuotasDone
                };
                quotasHandler.CheckQuotasForLocalRecoveryPoints(
                    ApplicationEnvironment.GetInstance().FsbLocation);
            }
            else
            {
                UILoger.Log("FSB Selected Drive is null", LogLevelEnum.WARN);
                // A cancelled quota worker only logs in the completion handler, so the backup does
                // not continue on this path.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reads the quota fields and either shows the quota popup or continues with
        /// afterQuotasCallback when there is enough space. An exception here is logged and the
        /// chain stops.
        /// </summary>
        private void BgwQuotasRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                UILoger.LogStringFormatted(
                LogLevelEnum.INFO,
                "CheckForQuotasAnswer: reservedSpace: {0}, usedSpace: {1}, repoDiskSpace: {2}, repoAvailableDiskSpace: {3}",
                this.reservedSpace,
                this.usedSpace,
                this.repoDiskSpace,
                this.repoAvailableDiskSpace);

                try
                {
                    // A reserve that could not be computed is treated the same as no reserve
                    // available.
                    if (this.reservedSpace == ReservedSpaceEnum.NoReserveComputedForValue)
                    {
                        this.reservedSpace = ReservedSpaceEnum.NoReserveAvailable;
                    }

                    if (this.reservedSpace != ReservedSpaceEnum.EnoughSpace)
                    {
                        // Figures are divided by 1024 and rounded to one decimal: 1536 gives 1.5,
                        // and 40 gives 0.0.
                        double repoDiskSpaceGb = Convert.ToDouble(this.repoDiskSpace) / 1024f;
                        repoDiskSpaceGb = Math.Round(repoDiskSpaceGb, 1);
                        double repoAvailableDiskSpaceGb = Convert.ToDouble(this.repoAvailableDiskSpace) / 1024f;
                        repoAvailableDiskSpaceGb = Math.Round(repoAvailableDiskSpaceGb, 1);

                        string message;
                        // When both figures round to zero, two translated texts are joined with a
                        // space and the result is used as the format string for the two figures.
                        if (Math.Abs(repoAvailableDiskSpaceGb - 0) < float.Epsilon && Math.Abs(repoDiskSpaceGb - 0) < float.Epsilon)
                        {
                            var tmp = string.Format(
                                CultureInfo.CurrentUICulture,
                                "{0} {1}",
                                GenericTranslateManager.Instance.getValueByKey("IDS_BKP_329"),
                                GenericTranslateManager.Instance.getValueByKey("IDS_CONS_070"));
                            message = string.Format(
                                CultureInfo.CurrentUICulture,
                                tmp,
                                repoAvailableDiskSpaceGb,
                                repoDiskSpaceGb);
                        }
                        else
                        {
                            // Otherwise one translated format string takes the available and total
                            // figures.
                            message = string.Format(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BKP_308"),
                               repoAvailableDiskSpaceGb, repoDiskSpaceGb);
                        }

                        // Unlocks the UI so the user can act on the quota popup.
                        ViewBase.UnLockUI();

                        //BICS-509
                        int userSelection = 2;
                        // The number of existing images picks the popup's initial choice.
                        int FsbCount = STUICore.Backup.SystemBackup.STImageManagement.GetFsbCount();
                        STUICore.Logging.UILoger.Log("< === > FSB COUNT : " + FsbCount.ToString(CultureInfo.InvariantCulture));
                        // A count of 0 gives 0, 1 or 2 gives 1, and any other count, including 3,
                        // keeps 2.
                        if (FsbCount == 0)
                        {
                            userSelection = 0;
                        }
                        else if (FsbCount >= 1 && FsbCount < 3)
                        {
                            userSelection = 1;
                        }
                        else if (FsbCount > 3)
                        {
                            userSelection = 2;
                        }

                        // The popup answer comes back in QuotasPopupCallback, which ends this run
                        // in both cases.
                        ViewModelFactory.ShowQuotasMessage(
                                message,
                                this.QuotasPopupCallback,
                                userSelection);
                    }
                    else
                    {
                        // Enough space continues straight into the next step, which is creation.
                        if (afterQuotasCallback != null)
                        {
                            afterQuotasCallback();
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoger.LogErrorStringFormatted("CheckForQuotasAnswer error : {0} {1}", ex.Message, ex.StackTrace);
                }
            }
            else
            {
                UILoger.Log("Cancelled CheckForQuotasAnswer", LogLevelEnum.DEBUG);
            }
        }

        /// <summary>
        /// Callback from QuotasHandler on the quotas worker thread; it only stores the four figures
        /// for the completion handler.
        /// </summary>
        private void CheckForQuotasDone(ReservedSpaceEnum newReservedSpace, int newUsedSpace, int newRepoDiskSpace, int newRepoAvailableDiskSpace)
        {
            this.reservedSpace = newReservedSpace;
            this.usedSpace = newUsedSpace;
            this.repoDiskSpace = newRepoDiskSpace;
            this.repoAvailableDiskSpace = newRepoAvailableDiskSpace;
        }

        /// <summary>
        /// Closing the popup without a choice cancels the run; otherwise it opens the view matching
        /// the selection returned by the popup, and creation does not start.
        /// </summary>
        private bool QuotasPopupCallback(MessageBoxResult messageBoxResult, int userSelection)
        {
            // A None result is treated as cancelled: the cancel message is shown and a scheduled
            // run closes the main window.
            if (messageBoxResult == MessageBoxResult.None)
            {
                this.creationErrorCode = ErrorCode.BackupCanceled;
                this.ProcessInError();

                if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
                {
                    UILoger.Log("Closing Application requested");
                    MainWindowViewModel.CloseWindow();
                }

                // Returns false only for the None case; every selection returns true.
                return false;
            }

            UILoger.Log("--- User selection " + userSelection.ToString(CultureInfo.InvariantCulture));
            switch (userSelection)
            {
                // Selection 1 opens the backup main view with the location sub view.
                case 1:
                    var mview = new BackupMainView();
                    ViewBase.ChangeMainView(mview);
                    mview.VM = new BackupMainViewModel();
                    var lview = new LocationView();
                    ViewBase.ChangeSubView(lview);
                    lview.VM = new LocationViewModel();
                    break;
                // Selections 0, 2 and 3 open the manage view with the Manage, Archive and Merge
                // features; any other value changes no view.
                case 0:
                    var view = new ManageMainView();
                    ViewBase.ChangeMainView(view);
                    view.VM = new ManageMainViewModel(Manage.Features.Manage);
                    break;
                case 2:
                    var view2 = new ManageMainView();
                    ViewBase.ChangeMainView(view2);
                    view2.VM = new ManageMainViewModel(Manage.Features.Archive);
                    break;
                case 3:
                    var view3 = new ManageMainView();
                    ViewBase.ChangeMainView(view3);
                    view3.VM = new ManageMainViewModel(Manage.Features.Merge);
                    break;
            }

            return true;
        }
        /// <summary>
        /// Executed by CancelCreationCommand; it asks for confirmation with Yes, No and Cancel and
        /// hands the answer to ConfirmCancellationCallback.
        /// </summary>
        private void CancelDriveCreation(object o)
        {
            ViewModelFactory.ShowMessageBox(
               GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"),
               MessageBoxButton.YesNoCancel,
               this.ConfirmCancellationCallback);
        }
        #endregion 
    }
}
