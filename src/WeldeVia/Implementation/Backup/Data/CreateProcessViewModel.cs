/*
 * Runs one file-and-folder backup from the UI and shows its progress: a short wait, then the
 * backup through DataBackupHandler on a background worker, then, if any files were backed up,
 * indexing on a second worker. The three ProcessInfos entries stand for these phases in order
 * (wait, backup, indexing), and the code moves their states forward as each phase ends. Handler
 * callbacks feed Progression and TimeToComplete, and BackupEnd stores the result code and file
 * count that the completion handler reads to pick a message and decide whether to index. Every
 * finishing path shows a message box whose callback GoToHomePage restores power and navigates
 * back, and for scheduled runs CheckScheduleForClose then closes the main window.
 */
namespace WeldeVia.Implementation.Backup.Data
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Windows.Input;
    using STUIComponents.DataBackup;
    using STUIMvvmCommon.ViewModel;
    using STUICore.DashBoard;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.Service;
    using STUICore.Backup.DataBackup;
    using global::System.IO;
    using global::System.Threading;
    using TranslateFrmk;
    using global::System.Collections.ObjectModel;
    using STUIComponents.Indexer;
    using STUICore.Pipe;
    using ErrorCode = STUIComponents.DataBackup.ErrorCode;

    /// <summary>
    /// View model for the backup progress screen; building an instance is what starts the backup,
    /// so it must be created only when a run is wanted.
    /// </summary>
    public class CreateProcessViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs the backup itself; its callbacks are wired in the constructor to ProgressionReport,
        /// BackupStart, BackupEnd and FileProgressionReport, and ConfirmCancellationCallback uses
        /// it to cancel.
        /// </summary>
        readonly DataBackupHandler dataBackupHandler;
        /// <summary>
        /// View to return to when the run ends; null when the parameterless constructor is used, in
        /// which case GoToHomePage builds a fresh DataBackupMainView instead.
        /// </summary>
        readonly ViewBase backToView;
        private int progression;
        private bool isCancelationAllowed;
        /// <summary>
        /// Result of the backup phase, written by BackupEnd or by the DoWork catch blocks, and read
        /// by BgwCreateFfbRunWorkerCompleted to choose the outcome branch.
        /// </summary>
        private ErrorCode creationErrorCode;
        /// <summary>
        /// Result of the indexing phase; BgwIndexerDoWork presets it to Error and only
        /// IndexationDone overwrites it, so a run where the indexer never reports back counts as a
        /// failure.
        /// </summary>
        private STUIComponents.Indexer.ErrorCode indexationErrorCode;
        /// <summary>
        /// File count reported by BackupEnd; zero makes the completion handler skip indexing, and
        /// AddActivitylog records it in the activity entry.
        /// </summary>
        private long nbFilesBackedUp;
        private ObservableCollection<ProcessInfo> processInfos;
        /// <summary>
        /// Start of the current phase in DateTime ticks, used by ProgressionReport to estimate
        /// remaining time; set when the backup worker starts and reset when indexing starts.
        /// </summary>
        private long _timeStart;

        public CreateProcessViewModel()
        {
            // Startup order matters here: the phase list and handler are built before the worker
            // starts, because the worker and the handler callbacks write straight into
            // ProcessInfos and the handler.
            STUICore.Logging.UILoger.Log("CreateProcessView");
            //Initialize with default values
            this.Progression = 0;
            this.IsCancelationAllowed = false;

            //Commands
            CancelCreationCommand = new DelegateCommand<object>(CancelBackupCreation, OnCanCancelBackupCreation);
            // Index 0 is the initial wait, index 1 the backup (it alone gets DescriptionEx and
            // CurrentFile updates), index 2 the indexing; the rest of the class addresses them by
            // these fixed positions.
            this.ProcessInfos =
                        new ObservableCollection<ProcessInfo>()
                                {
                                new ProcessInfo()
                                    {
                                        Description =GenericTranslateManager.Instance.getValueByKey("IDS_BACK_042"),
                                        State=ProcessControlState.Pending
                                    }, 
                                    new ProcessInfo()
                                    {   DescriptionEx =GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"),
                                        Description =GenericTranslateManager.Instance.getValueByKey("IDS_BACK_043"),
                                        State=ProcessControlState.Pending
                                    }, 
                                    new ProcessInfo()
                                    {
                                        Description =GenericTranslateManager.Instance.getValueByKey("IDS_BACK_070"),
                                        State=ProcessControlState.Pending
                                    }, 
                                };

            // The wait phase is shown as running at once because BgwCreateFfbDoWork begins with a
            // five-second pause.
            this.ProcessInfos[0].State = ProcessControlState.Running;

            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().Description = this.ProcessInfos[0].Description;
            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ProgressState = global::System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

            //Backup handler
            dataBackupHandler = new DataBackupHandler
            {
                BackupProgressFunc = ProgressionReport,
                BackupStartFunc = BackupStart,
                BackupEndFunc = BackupEnd,
                BackupFileReportFunc = FileProgressionReport
            };
            // LockUI and SetContinuousPower are undone later by UnLockUI and by RestorePowerState
            // in GoToHomePage.
            STUICore.Logging.UILoger.Log("After initialization of properties");
            //UI
            STUIMvvmCommon.View.ViewBase.LockUI(false);
            STUICore.Power.PowerNativeMethods.SetContinuousPower();
            STUICore.Logging.UILoger.Log("After lock ui and set continious power");

            // For a scheduled run the toaster helper is told to detach and enable cancel, and the
            // main view's interactive component is hidden; a failure there is only logged so the
            // backup still starts.
            if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                STUICore.Pipe.PipeClient.sendMsg(WCFComm.ToasterMessageEnum.HlpToaster_Detach.ToString());
                STUICore.Pipe.PipeClient.sendMsg(WCFComm.ToasterMessageEnum.HlpToaster_EnableCancel.ToString());
                try
                {
                    STUIMvvmCommon.UI.IInteractModelView imiModelView = ViewBase.CurrentMainView.DataContext as STUIMvvmCommon.UI.IInteractModelView;
                    if (imiModelView != null)
                    {
                        imiModelView.VisibleComponent = global::System.Windows.Visibility.Hidden;
                    }
                }
                catch (Exception ex)
                {
                    STUICore.Logging.UILoger.Log("Exception catch : " + ex.Message + ex.StackTrace);
                }
            }

            {
                // DateTime.MinValue.Ticks is 0, so the elapsed counter starts at zero and grows by
                // 10,000,000 ticks (one second) per timer tick; after 90 ticks it holds
                // 900,000,000 ticks.
                TimeElapsed = global::System.DateTime.MinValue.Ticks;
                _elapsedTimer = new global::System.Windows.Threading.DispatcherTimer();
                _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
                _elapsedTimer.Tick += IncreaseTime;
                _elapsedTimer.Start();

                // The backup runs on this worker so the UI stays responsive; its completion
                // handler drives everything that follows, including indexing.
                var bgw = new global::System.ComponentModel.BackgroundWorker { WorkerSupportsCancellation = true };
                bgw.DoWork += BgwCreateFfbDoWork;
                bgw.RunWorkerCompleted += BgwCreateFfbRunWorkerCompleted;
                bgw.RunWorkerAsync();
                // Starts the pulse update that BgwCreateFfbDoWork and BgwIndexerDoWork wait on by
                // polling UpdatePulseInProgress.
                ProfileManagement.UpdatePulseInformation();
            }
        }

        /// <summary>
        /// Timer handler that adds one second, in ticks, to TimeElapsed on the application
        /// dispatcher; it keeps running until IndexationDone stops the timer.
        /// </summary>
        private void IncreaseTime(object sender, EventArgs e)
        {
            global::System.Windows.Application.Current.Dispatcher.Invoke(global::System.Windows.Threading.DispatcherPriority.Normal,
                                                        new global::System.Action(
                                                                          () =>
                                                                          {
                                                                              TimeElapsed += (new TimeSpan(0, 0, 1)).Ticks;
                                                                          }
                                                        )
                );
        }

        /// <summary>
        /// Runs the full parameterless setup first, which already starts the backup, then remembers
        /// the view GoToHomePage should return to.
        /// </summary>
        public CreateProcessViewModel(ViewBase targetBackView) : this()
        {
            backToView = targetBackView;
        }

        /// <summary>
        /// Percentage shown by the progress bar and mirrored to the taskbar progress value; both
        /// change only when the value actually differs, so repeated reports of the same percentage
        /// raise no notification.
        /// </summary>
        public int Progression
        {
            get
            {
                return progression;
            }

            set
            {
                if (!value.Equals(progression))
                {
                    progression = value;
                    STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ProgressValue = progression;
                    OnPropertyChanged("Progression");
                }
            }
        }
        private long _timeElapsed;
        private global::System.Windows.Threading.DispatcherTimer _elapsedTimer;

        /// <summary>
        /// Elapsed time in ticks since the screen opened; it notifies on every set, even if the
        /// value is unchanged.
        /// </summary>
        public long TimeElapsed
        {
            get
            {
                return _timeElapsed;
            }
            set
            {
                _timeElapsed = value;
                OnPropertyChanged("TimeElapsed");
            }
        }
        private long _timeToComplete;

        /// <summary>
        /// Estimated remaining time in ticks, computed in ProgressionReport and cleared to zero
        /// when indexing starts.
        /// </summary>
        public long TimeToComplete
        {
            get
            {
                return _timeToComplete;
            }
            set
            {
                _timeToComplete = value;
                OnPropertyChanged("TimeToComplete");
            }
        }

        /// <summary>
        /// Bound flag for whether cancelling is offered; it is set to false at start and again once
        /// the user confirms a cancel.
        /// </summary>
        public bool IsCancelationAllowed
        {
            get
            {
                return isCancelationAllowed;
            }
            set
            {
                if (isCancelationAllowed != value)
                {
                    isCancelationAllowed = value;
                    OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        /// <summary>
        /// Opens the Yes/No confirmation through CancelBackupCreation; its can-execute check always
        /// returns true, so the command stays enabled regardless of IsCancelationAllowed.
        /// </summary>
        public ICommand CancelCreationCommand { get; private set; }

        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get
            {

                return processInfos;
            }
            set
            {
                processInfos = value;
                OnPropertyChanged("ProcessInfos");

            }
        }
        #region Function

        /// <summary>
        /// Callback for when the handler begins copying; it switches the taskbar from the
        /// indeterminate state to normal progress display.
        /// </summary>
        private static void BackupStart()
        {
            STUICore.Logging.UILoger.Log("Backup Started");
            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ProgressState = global::System.Windows.Shell.TaskbarItemProgressState.Normal;
        }
        private static bool OnCanCancelBackupCreation(object o)
        {
            return true;
        }
        /// <summary>
        /// Background work for the backup phase: record the start time, wait five seconds, wait for
        /// any pulse update to finish, then move from phase 0 to phase 1 and run the backup. Errors
        /// are not rethrown; they set creationErrorCode and e.Cancel so that the completion handler
        /// sees Cancelled set to true.
        /// </summary>
        void BgwCreateFfbDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                STUICore.Logging.UILoger.Log("Waiting 5 sec before to launch process..");

                // _timeStart is written on the dispatcher thread, where ProgressionReport also
                // reads it.
                global::System.Windows.Application.Current.Dispatcher.Invoke(global::System.Windows.Threading.DispatcherPriority.Normal,
                                                                        new global::System.Action(
                                                                          () =>
                                                                          {
                                                                              _timeStart = DateTime.Now.Ticks;
                                                                          }
                                                                        )
                    );
                Thread.Sleep(5000);
                // The flag is sampled once so that the two log lines are written only when a pulse
                // update was actually pending; the loop polls every second until it ends.
                bool isPulseUpdated = ProfileManagement.UpdatePulseInProgress;
                if (isPulseUpdated)
                    STUICore.Logging.UILoger.Log("Waiting end estimation for pulse");
                while (ProfileManagement.UpdatePulseInProgress)
                {
                    Thread.Sleep(1000);
                }
                if (isPulseUpdated)
                {
                    STUICore.Logging.UILoger.Log("Estimation for pulse has succeed");
                }
                this.ProcessInfos[0].State = ProcessControlState.Success;
                STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().Description = this.ProcessInfos[1].Description;
                STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ProgressState = global::System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

                this.ProcessInfos[1].State = ProcessControlState.Running;
                // Relaunch is enabled in the toaster only while the backup itself runs; the
                // completion handler disables it again.
                STUICore.Pipe.PipeClient.sendMsg(WCFComm.ToasterMessageEnum.HlpToaster_EnableRelaunch.ToString());
                STUICore.Logging.UILoger.Log("Create backup !");
                ProfileInfo lastInfo = STUICore.Backup.DataBackup.ProfileManagement.LoadProfileInfo();
                // A missing destination folder is turned into DriveNotFoundException, which the
                // first catch maps to TargetMissing.
                if (Directory.Exists(lastInfo.DestinationFolder))
                {
                    dataBackupHandler.CreateBackup(lastInfo);
                }
                else
                    throw new DriveNotFoundException("Destination folder is not available!");

                STUICore.Logging.UILoger.Log("Backup done");
            }
            catch (DriveNotFoundException dnfEx)
            {
                STUICore.Logging.UILoger.LogErrorStringFormatted("An error occurred while creating Backup: {0}", dnfEx.Message);
                // With Cancel set, BgwCreateFfbRunWorkerCompleted takes its Cancelled branch and
                // reads TargetMissing, which leads to the matching error message.
                e.Cancel = true;
                creationErrorCode = ErrorCode.TargetMissing;
            }
            catch (Exception ex)
            {
                STUICore.Logging.UILoger.LogErrorStringFormatted("An error occurred while creating Backup: {0}", ex.Message);
                // Any other failure, including one thrown from CreateBackup, is reported as Error
                // through the Cancelled branch.
                creationErrorCode = ErrorCode.Error;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Chooses how the run ends. Without cancellation the handler's reported code decides the
        /// outcome; with cancellation the code set in DoWork does. Every branch except a successful
        /// backup with files ends the run here with an end state, activity log, message box and
        /// schedule check; that one case continues into StartIndexing.
        /// </summary>
        void BgwCreateFfbRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            STUICore.Logging.UILoger.Log("Backup completed !" + creationErrorCode);
            try
            {
                STUICore.Pipe.PipeClient.sendMsg(WCFComm.ToasterMessageEnum.HlpToaster_DisableRelaunch.ToString());
                //Setting "end of bar" code
                if (!e.Cancelled)
                {
                    // Success: the backup phase is done and the indexing phase starts running,
                    // with progress pinned at 100 until StartIndexing resets it.
                    if (creationErrorCode.Equals(ErrorCode.Success))
                    {
                        Progression = 100;
                        this.ProcessInfos[1].State = ProcessControlState.Success;
                        this.ProcessInfos[2].State = ProcessControlState.Running;
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ProgressState = global::System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().Description = this.ProcessInfos[2].Description;


                        // With zero files backed up there is nothing to index, so this branch
                        // finishes the run here the same way BgwIndexerRunWorkerCompleted would on
                        // success, including the dashboard date and a success activity entry.
                        if (nbFilesBackedUp > 0)
                        {
                            StartIndexing();
                        }
                        else
                        {
                            STUICore.Logging.UILoger.Log("No file to backup skip indexing ", STUICore.Logging.LogLevelEnum.Notice);
                            ViewBase.UnLockUI();
                            this.ProcessInfos[2].State = ProcessControlState.Success;
                            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(true);

                            //update the dashboard information
                            DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                            if (dashBoardInfo != null)
                            {
                                dashBoardInfo.DataBackup = DateTime.Now;
                                DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
                            }
                            AddActivitylog(string.Empty, true);

                            ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_END_001"), MessageBoxButton.Ok, GoToHomePage);
                            CheckScheduleForClose();
                        }
                    }
                    else if (creationErrorCode.Equals(ErrorCode.BackupCanceled))
                    {
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), MessageBoxButton.Ok, GoToHomePage);
                        ViewBase.UnLockUI();

                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), false);
                        CheckScheduleForClose();
                    }
                    else if (creationErrorCode.Equals(ErrorCode.NotEnoughSpace))
                    {
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_BKP_221"), MessageBoxButton.Ok, GoToHomePage);
                        ViewBase.UnLockUI();

                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_BKP_221"), false);
                        CheckScheduleForClose();
                    }
                    else
                    {
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_003"), false);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_003"), MessageBoxButton.Ok, GoToHomePage);
                        ViewBase.UnLockUI();
                        CheckScheduleForClose();
                    }
                }
                else
                {
                    // Cancelled path: Error comes from the general catch in DoWork and
                    // TargetMissing from the missing destination folder; any other code falls
                    // through to the generic message.
                    if (creationErrorCode.Equals(ErrorCode.Error))
                    {
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), false);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), MessageBoxButton.Ok, GoToHomePage);
                        ViewBase.UnLockUI();
                        CheckScheduleForClose();
                    }
                    else if (creationErrorCode.Equals(ErrorCode.TargetMissing))
                    {
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043"), false);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043"), MessageBoxButton.Ok, GoToHomePage);
                        ViewBase.UnLockUI();
                        CheckScheduleForClose();
                    }
                    else
                    {
                        STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_003"), false);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_003"), MessageBoxButton.Ok, GoToHomePage);
                        ViewBase.UnLockUI();

                        CheckScheduleForClose();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while handling the outcome still ends the run, logging the inner
                // exception message and stack trace when there is one, so the UI is unlocked and
                // the user is returned home.
                STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                String innerDescription = string.Empty;
                if (ex.InnerException != null)
                {
                    innerDescription = " Inner" + ex.InnerException.Message + " Inner Stack Trace " + ex.InnerException.StackTrace;
                }
                STUICore.Logging.UILoger.Log("General Exception " + ex.Message + "Stack Trace " + ex.StackTrace + innerDescription);
                AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), false);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), MessageBoxButton.Ok, GoToHomePage);
                ViewBase.UnLockUI();
                CheckScheduleForClose();

            }
        }

        /// <summary>
        /// For a scheduled run only, tells the toaster helper to update, waits one second, then
        /// closes the main window; an interactive run stays open on the message box.
        /// </summary>
        private void CheckScheduleForClose()
        {
            if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
            {
                STUICore.Pipe.PipeClient.sendMsg(WCFComm.ToasterMessageEnum.HlpToaster_Update.ToString());
                global::System.Threading.Thread.Sleep(1000);
                STUICore.Logging.UILoger.Log("Closing Application requested");
                MainWindowViewModel.CloseWindow();
            }
        }
        /// <summary>
        /// Progress callback shared by the backup handler and the indexer. It sets Progression on
        /// the dispatcher and estimates remaining time as elapsed × (100 − p) / p. For example,
        /// 600,000,000 ticks (60 s) elapsed at p = 25 gives 600,000,000 × 75 / 25 = 1,800,000,000
        /// ticks (180 s); p = 100 gives 0.
        /// </summary>
        void ProgressionReport(int progressionValue)
        {
            global::System.Windows.Application.Current.Dispatcher.Invoke(global::System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(
                                                                        () =>
                                                                        {
                                                                            Progression = progressionValue;
                                                                             // A report of 0 is skipped so the estimate never
                                                                             // divides by zero.
                                                                             if (progressionValue > 0)
                                                                          {
                                                                              long bgwmedianTime = DateTime.Now.Ticks;
                                                                              TimeToComplete = (bgwmedianTime - _timeStart) * (100 - progressionValue) / progressionValue;
                                                                          }
                                                                        }
                                                        )
                );

        }

        /// <summary>
        /// Shows the file currently being copied on the backup phase entry.
        /// </summary>
        void FileProgressionReport(string file)
        {
            this.ProcessInfos[1].CurrentFile = file;
        }

        /// <summary>
        /// End callback from the backup handler; it only stores the code and count, and
        /// BgwCreateFfbRunWorkerCompleted acts on them after DoWork returns.
        /// </summary>
        void BackupEnd(ErrorCode errorCode, long newValueNbFilesBackedUp)
        {
            creationErrorCode = errorCode;
            nbFilesBackedUp = newValueNbFilesBackedUp;

        }

        /// <summary>
        /// Callback for every final message box, whatever button is pressed: it ends continuous
        /// power, resets the taskbar and navigates back. A given return view gets its data
        /// refreshed first; with no return view, a new data backup main view is shown. It always
        /// returns true.
        /// </summary>
        bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            STUICore.Power.PowerNativeMethods.RestorePowerState();
            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ResetState();
            if (backToView == null)
            {
                var backupView = new STUIViews.Backup.DataBackup.DataBackupMainView { VM = new DataBackupMainViewModel() };
                ViewBase.ChangeSubView(backupView, true);
            }
            else
            {
                var dataContext = backToView.DataContext as ViewModelBase;
                if (dataContext != null)
                {
                    dataContext.RefreshDataContent();
                }
                ViewBase.ChangeSubView(backToView, true);
            }
            return true;
        }
        /// <summary>
        /// Callback for the cancel confirmation; only Yes disables cancelling and asks the handler
        /// to stop, and the outcome then reaches the completion handler through BackupEnd.
        /// </summary>
        bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            //Yes, proceed with cancellation
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;
                //Cancel the backup
                dataBackupHandler.CancelBackup();
            }
            return true;
        }

        ///<summary>
        /// Start the indexation
        /// </summary>
        void StartIndexing()
        {
            STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().ProgressState = global::System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            STUICore.Logging.UILoger.Log("Enter StartIndexing");
            // Progress restarts from 0 so the bar and the time estimate describe indexing rather
            // than the finished backup.
            Progression = 0;
            #region thread indexing timer
            var bgw = new global::System.ComponentModel.BackgroundWorker { WorkerSupportsCancellation = true };
            bgw.DoWork += BgwIndexerDoWork;
            bgw.RunWorkerCompleted += BgwIndexerRunWorkerCompleted;
            bgw.RunWorkerAsync();
            #endregion

        }
        /// <summary>
        /// Background work for the indexing phase: index the backup folder, reporting through
        /// ProgressionReport and IndexationDone, then wait for any pulse update. A missing profile
        /// or any exception sets e.Cancel, which the completion handler treats as failure.
        /// </summary>
        void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            indexationErrorCode = STUIComponents.Indexer.ErrorCode.Error;
            try
            {
                {
                    var indexing = new IndexerHandler
                    {
                        IndexingProgressHandler = ProgressionReport,
                        IndexingDoneHandler = IndexationDone
                    };
                    STUICore.Logging.UILoger.Log("Start IndexDataBackup");
                    //initialize estime tile
                    global::System.Windows.Application.Current.Dispatcher.Invoke(global::System.Windows.Threading.DispatcherPriority.Normal,
                                                                    new global::System.Action(
                                                                      () =>
                                                                      {
                                                                          // Restarting _timeStart makes ProgressionReport
                                                                          // measure elapsed time from the start of indexing,
                                                                          // not of the backup.
                                                                          _timeStart = DateTime.Now.Ticks;
                                                                          TimeToComplete = 0;
                                                                      }
                                                                    )
                );
                    STUICore.Backup.DataBackup.ProfileInfo info = STUICore.Backup.DataBackup.ProfileManagement.LoadProfileInfo();
                    if (info != null)
                    {
                        // The indexed folder is the profile name under the destination, for
                        // example "E:\Backups" and "Home" give "E:\Backups\Home".
                        string backupPath = Path.Combine(info.DestinationFolder, info.ProfileName);
                        indexing.IndexDataBackup(backupPath);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                STUICore.Logging.UILoger.LogErrorStringFormatted("Error while  launching IndexDataBackup: {0}", ex.Message);
                e.Cancel = true;
            }
            //verify if the profile is updated
            STUICore.Logging.UILoger.Log("Waiting end estimation for pulse");
            // This wait runs after the try block, so it happens whether indexing succeeded, was
            // skipped or threw.
            while (STUICore.Backup.DataBackup.ProfileManagement.UpdatePulseInProgress)
            {
                Thread.Sleep(1000);
            }
            STUICore.Logging.UILoger.Log("Estimation for pulse has succeed");
        }

        /// <summary>
        /// Finishes a run that reached indexing. It unlocks the UI, defaults to a success message
        /// and state, and downgrades them for a cancelled or unsuccessful indexing; it sets the
        /// pulse status, records the last run time, the dashboard date and the free space, saves
        /// the pulse info, then shows the message and checks for a scheduled close.
        /// </summary>
        void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            STUICore.Logging.UILoger.LogStringFormatted(STUICore.Logging.LogLevelEnum.Inference, "Indexation Done: {0}", indexationErrorCode);
            //unlocks ui
            ViewBase.UnLockUI();

            string message = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_END_001");
            STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.LastFfb = DateTime.Now;
            STUIMvvmCommon.ViewModel.ProcessControlState state = STUIMvvmCommon.ViewModel.ProcessControlState.Success;
            // Cancelled here means BgwIndexerDoWork set e.Cancel, either because no profile was
            // loaded or because indexing threw.
            if (e.Cancelled)
            {
                STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                message = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002");
                state = STUIMvvmCommon.ViewModel.ProcessControlState.Error;
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbStatus = (Int64)STUICore.Pulse.PulseInfo.State.FAILED;
            }
            else if (indexationErrorCode.Equals(STUIComponents.Indexer.ErrorCode.Success))
            {
                STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(true);
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbStatus = (Int64)STUICore.Pulse.PulseInfo.State.SUCCEEDED;
                AddActivitylog(string.Empty, true);

            }
            else
            {
                STUIMvvmCommon.TaskBar.TaskBarManagerInfoView.GetInstance().EndState(false);
                STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.FfbStatus = (Int64)STUICore.Pulse.PulseInfo.State.FAILED;
                message = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_003");
                state = STUIMvvmCommon.ViewModel.ProcessControlState.Error;
            }

            // The indexing phase entry shows the final outcome.
            this.ProcessInfos[2].State = state;

            //update the dashboard information
            DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
            if (dashBoardInfo != null)
            {
                dashBoardInfo.DataBackup = DateTime.Now;
                DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
            }
            ProfileInfo profileInfo = ProfileManagement.LoadProfileInfo();
            // The first two characters of the destination are taken as the drive, so "E:\Backups"
            // is measured as "E:".
            STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.SpaceRemainingFfb =
                STUICore.Core.SystemDeviceHelper.GetDriveFreeSpace(profileInfo.DestinationFolder.Substring(0, 2));

            STUICore.Pulse.PulseXmlManager.GetInstance().SavePulseInfo();
            ViewModelFactory.ShowMessageBox(message, MessageBoxButton.Ok, GoToHomePage);
            CheckScheduleForClose();


        }

        /// <summary>
        /// Records one file-and-folder backup entry with the file count, outcome, message, profile,
        /// schedule flag and schedule type; an empty message is used for success. Failures to build
        /// or add the entry are only logged, so the run still finishes.
        /// </summary>
        private void AddActivitylog(string msg, bool success)
        {
            try
            {
                STUICore.ActivityLog.BackupFFBInfo homeFBBInfo = new STUICore.ActivityLog.BackupFFBInfo
                {
                    NbFileBackedUp = nbFilesBackedUp,
                    ComponentID = STUICore.ActivityLog.Component.FILE_FOLDER_BACKUP
                    ,
                    Success = success,
                    ErrorMessage = msg,
                    Profile = STUICore.Backup.DataBackup.ProfileManagement.LoadProfileInfo(),
                    IsScheduled = ApplicationEnvironment.GetInstance().IsBackupScheduled,
                    Frequency = STUICore.Backup.DataBackup.ProfileManagement.LoadProfileInfo().SchedulerInfo.Type.ToString(),
                    Date = DateTime.Now
                };
                STUICore.ActivityLog.ActivityLogHandler.Instance.AddActivity(homeFBBInfo);
            }
            catch (Exception ex)
            {
                STUICore.Logging.UILoger.LogErrorStringFormatted("Unable to add in activity log {0} stack : {1} ", ex.Message, ex.StackTrace);

            }
        }

        /// <summary>
        /// Indexer completion callback: on the dispatcher it stores the code read later by
        /// BgwIndexerRunWorkerCompleted and stops the elapsed timer, which freezes TimeElapsed.
        /// </summary>
        private void IndexationDone(STUIComponents.Indexer.ErrorCode errorCode)
        {
            STUICore.Logging.UILoger.LogStringFormatted(STUICore.Logging.LogLevelEnum.Inference, "Indexation Done: {0}", errorCode);


            global::System.Windows.Application.Current.Dispatcher.Invoke(global::System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(
                                                                        () =>
                                                                        {
                                                                            indexationErrorCode = errorCode;
                                                                            _elapsedTimer.Stop();
                                                                        }
                                                        )
                );
        }

        /// <summary>
        /// Asks for confirmation with Yes/No; the actual cancel happens in
        /// ConfirmCancellationCallback.
        /// </summary>
        private void CancelBackupCreation(object o)
        {

            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YesNo, ConfirmCancellationCallback);
        }


        #endregion
    }
}
