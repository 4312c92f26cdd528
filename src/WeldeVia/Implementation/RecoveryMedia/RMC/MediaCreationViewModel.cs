/*
 * Runs the recovery media creation screen as a view model. The constructor zeroes any null
 * creation counters and chooses one of two paths: a split of an oversized WIM image, or the copy,
 * burn and verify run. It builds the step list for that path, locks the UI, keeps the machine
 * powered, starts a one-second timer and launches a BackgroundWorker. While the worker runs, the
 * handler calls back into the step handlers, which hop onto the application dispatcher and move
 * step states and progress through UpdateStates. When the worker completes, the burn result
 * updates dashboard, Pulse, protection index and activity log data, then shows a message box whose
 * callback, GoToHomePage, restores power and returns to the home view.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIComponents.RecoveryMedia;
using System.Windows.Threading;
using STUIMvvmCommon.View;
using TranslateFrmk;
using STUIComponents.FactorySetup;
using STUIMvvmCommon.Service;
using System.Collections.ObjectModel;
using System.Windows;
using STUICore.Logging;
using DbrResources;
using System.Diagnostics;
using STUIViews.Common.Burning;
using STUIViews;
using STUICore.DashBoard;
using STUICore.Pipe;
using STUIMvvmCommon.TaskBar;
using System.Windows.Shell;
using System.Threading;
using STUICore.Power;
using STUIMvvmCommon;
using STUICore.Pulse;
using DsProtectionIndex;
using STUICore.ActivityLog;
using STUICore.RecoveryMedia.Rmc;
using System.Windows.Controls;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using MediaType = STUICore.RecoveryMedia.MediaType;

namespace WeldeVia.Implementation.RecoveryMedia.RMC
{
    public class MediaCreationViewModel : STUIMvvmCommon.ViewModel.ViewModelBase
    {
        #region attributes

        /// <summary>
        /// Percent for the step that is running, not the whole run: UpdateStates sets it to 0 when
        /// a step starts and to 100 when it ends, and ProgressionReport fills in the values
        /// between.
        /// </summary>
        private int progression;
        private int fileProgression;
        private Visibility fileProgressionVisibility;
        private bool isCancelationAllowed;
        private ObservableCollection<ProcessInfo> processInfos;
        private string warningMessage = string.Empty;
        /// <summary>
        /// Read once in the constructor, where it decides both the shape of the step list and which
        /// worker is started. The split completion handler asks FactorySetupHandler again instead
        /// of reading this field.
        /// </summary>
        private bool isWimTooLarge;
        /// <summary>
        /// Assigned inside BgwBurnRmcDoWork on the worker thread. ConfirmCancellationCallback later
        /// calls AbortProcess on this instance.
        /// </summary>
        private RecoveryMediaHandler recoveryMediaHandler;
        private FactorySetupHandler factorySetupHandler;
        /// <summary>
        /// Set on each burn completion: it starts at ErrorCode.Error and is replaced only when the
        /// worker returns an ErrorCode without an exception.
        /// </summary>
        private ErrorCode creationErrorCode;

        /// <summary>
        /// Tick count at which the current step started, used by ProgressionReport to estimate the
        /// remaining time. UpdateStates resets it for every Ongoing step, and CopyStartedHandler
        /// also sets it.
        /// </summary>
        long _timeStart;
        /// <summary>
        /// Ticks once per second on the dispatcher to advance TimeElapsed. In this class it is
        /// stopped in VerifyingFinishedHandler.
        /// </summary>
        DispatcherTimer _elapsedTimer;

        /// <summary>
        /// Elapsed duration in ticks. It starts at DateTime.MinValue.Ticks, which is 0, and gains
        /// 10,000,000 ticks (one second) per timer tick.
        /// </summary>
        long _timeElapsed;
        /// <summary>
        /// Estimated remaining ticks for the current step. UpdateStates sets it to 0 whenever a
        /// step starts, succeeds or fails.
        /// </summary>
        private long _timeToComplete;
        private bool _isProcessIndeterminate;
        #endregion

        #region constructors

        public MediaCreationViewModel()
        {
            // Null counters are set to 0 and saved up front, because the success path increments
            // them with ++ and a null nullable counter would stay null.
            DashBoardInfo dbInfo = DashBoardInfoHandler.GetDashBoardInfo();
            if (dbInfo != null)
            {
                if (dbInfo.NbRmcMedia == null)
                {
                    dbInfo.NbRmcMedia = 0;
                }
                if (dbInfo.NbRmcUsb == null)
                {
                    dbInfo.NbRmcUsb = 0;
                }
                DashBoardInfoHandler.SaveDashBoardInfo(dbInfo);
            }

            // The same zeroing is applied to the Pulse copy of the counters, then saved, so both
            // stores start from a number.
            if (PulseXmlManager.GetInstance().PulseInfo != null)
            {
                if (PulseXmlManager.GetInstance().PulseInfo.NbRmcMedia == null)
                {
                    PulseXmlManager.GetInstance().PulseInfo.NbRmcMedia = 0;
                }
                if (PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb == null)
                {
                    PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb = 0;
                }
                PulseXmlManager.GetInstance().SavePulseInfo(); 
            }
            
            FileProgression = 0;
            // The per-file bar is shown only for USB targets. FileProgressionReport updates it
            // during the copy.
            FileProgressionVisibility = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb ? Visibility.Visible : Visibility.Collapsed;
            
            this.Progression = 0;
            this.IsCancelationAllowed = false;
            CancelCreationCommand = new DelegateCommand<object>(CancelCreation, OnCanCancelCreation);

            // The burn cannot start while the WIM is too large, so this result picks the split
            // path first. The user then comes back through drive selection.
            this.isWimTooLarge = FactorySetupHandler.IsWimTooLarge();

            if (isWimTooLarge)
            {
                this.IsProcessIndeterminate = true;
                // The split path drives only index 0 through UpdateStates, so a one-entry list is
                // enough here.
                ProcessInfos = new ObservableCollection<ProcessInfo>()
                    {new ProcessInfo() {Description = GenericTranslateManager.Instance.getValueByKey("IDS_DSFS_PREPARERE"),State = ProcessControlState.Undefined}};
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                TaskBarManagerInfoView.GetInstance().EndState(false);
            }
            else
            {
                this.IsProcessIndeterminate = false;
                // Four entries, driven by index: 0 by the initializing handlers, 1 by copy, 2 by
                // burning, 3 by verifying. FileProgressionReport writes to index 2, so this list
                // must keep at least three entries. Entries 0 and 3 use different texts for USB
                // and optical media.
                ProcessInfos = new ObservableCollection<ProcessInfo>()
                    {
                        new ProcessInfo() {Description = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb?
                        GenericTranslateManager.Instance.getValueByKey("IDS_BURN_024"):
                        GenericTranslateManager.Instance.getValueByKey("IDS_BURN_001"),State = ProcessControlState.Undefined},
                        
                        new ProcessInfo() {Description = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_002"),State = ProcessControlState.Undefined},
                        
                        new ProcessInfo() {Description = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_003"),State = ProcessControlState.Undefined},
                        
                        new ProcessInfo() {Description = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb?
                        GenericTranslateManager.Instance.getValueByKey("IDS_BURN_025"):
                        GenericTranslateManager.Instance.getValueByKey("IDS_BURN_004"),State = ProcessControlState.Undefined}
                    };
            }
            
            // The taskbar stays indeterminate until a handler that reports real progress switches
            // it to Normal.
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

            // Locks the UI for the whole run. Both worker completion handlers unlock it again.
            ViewBase.LockUI();

            // Keeps the machine from sleeping during the run. GoToHomePage calls
            // RestorePowerState.
            PowerNativeMethods.SetContinuousPower();

            if (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb)
            {
                // Assigning through the property also sets ShowWarnMessage and raises both
                // notifications.
                WarningMessage = "Do not remove your USB drives during this process";
            }

            // Sets the counter to 0, because the Ticks of DateTime.MinValue is zero.
            TimeElapsed = DateTime.MinValue.Ticks;
            _elapsedTimer = new DispatcherTimer();
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += IncreaseTime;
            _elapsedTimer.Start();

            // The worker starts last, after the step list, the timer and the locks are in place,
            // because its callbacks touch all of them.
            if (isWimTooLarge)
            {
                this.InitializeSplitProcess();
            }
            else
            {
                this.InitializeBurningProcess();
            }
        }

        /// <summary>
        /// Example: after 90 timer ticks, TimeElapsed is 90 × 10,000,000 = 900,000,000 ticks, or 90
        /// seconds. The update goes through Application.Current.Dispatcher.Invoke so the bound
        /// property changes on the UI dispatcher.
        /// </summary>
        private void IncreaseTime(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(() => { this.TimeElapsed += new TimeSpan(0, 0, 1).Ticks; }));
        }

        #endregion
        #region properties

        /// <summary>
        /// Progression percentage of the whole process
        /// </summary>
        public int Progression
        {
            get { return this.progression; }
            // Only a real change is pushed to the taskbar progress value and raised to bindings.
            // The same value twice does nothing.
            set
            {
                if (this.progression != value)
                {
                    this.progression = value;
                    TaskBarManagerInfoView.GetInstance().ProgressValue = this.progression;
                    this.OnPropertyChanged("Progression");
                }
            }
        }

        public long TimeElapsed
        {
            get { return _timeElapsed; }
            // Raises a change on every set, even when the value is the same, so each timer tick
            // refreshes the display.
            set
            {
                _timeElapsed = value;
                this.OnPropertyChanged("TimeElapsed");
            }
        }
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
        /// Progression percentage for currently copied file
        /// </summary>
        public int FileProgression
        {
            get { return this.fileProgression; }
            set
            {
                if (this.fileProgression != value)
                {
                    this.fileProgression = value;
                    this.OnPropertyChanged("FileProgression");
                }
            }
        }

        /// <summary>
        /// Gets or sets the file progression visibility.
        /// </summary>
        /// <value>The file progression visibility.</value>
        public Visibility FileProgressionVisibility
        {
            get { return this.fileProgressionVisibility; }
            set
            {
                if (this.fileProgressionVisibility != value)
                {
                    this.fileProgressionVisibility = value;
                    this.OnPropertyChanged("FileProgressionVisibility");
                }
            }
        }

        /// <summary>
        /// Indicates if the process cancelation is possible
        /// </summary>
        public bool IsCancelationAllowed
        {
            get { return this.isCancelationAllowed; }
            set
            {
                if (this.isCancelationAllowed != value)
                {
                    this.isCancelationAllowed = value;
                    this.OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        /// <summary>
        /// steps informations
        /// </summary>
        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get { return this.processInfos; }
            // Replacing the whole collection raises a change. The handlers address entries by
            // position, so a replacement list must keep the index layout set up in the
            // constructor.
            set
            {
                this.processInfos = value;
                this.OnPropertyChanged("ProcessInfos");
            }
        }

        public bool IsProcessIndeterminate
        {
            get { return this._isProcessIndeterminate; }
            set
            {
                this._isProcessIndeterminate = value;
                this.OnPropertyChanged("IsProcessIndeterminate");
            }
        }
		
		/// <summary>
        /// Gets or sets a bool indicating if warn message will be displayed.
        /// </summary>
        public bool ShowWarnMessage { get; set; }

        public string WarningMessage
        {
            get { return this.warningMessage; }
            // A null or empty message sets ShowWarnMessage to false. Both properties are raised
            // because ShowWarnMessage has no notification of its own.
            set
            {
                if (this.warningMessage != value)
                {
                    this.warningMessage = value;
                    ShowWarnMessage = !string.IsNullOrEmpty(this.warningMessage);
                    this.OnPropertyChanged("WarningMessage");
                    this.OnPropertyChanged("ShowWarnMessage");
                }
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Bound to CancelCreation. Its can-execute check always returns true, so whether
        /// cancelling makes sense is tracked separately in IsCancelationAllowed.
        /// </summary>
        public ICommand CancelCreationCommand { get; set; }

        #endregion

        #region Handlers

        /// <summary>
        /// Callback shared by the final message boxes. It ignores which button was pressed, resets
        /// the taskbar, restores the power state, shows a new Home view and returns true.
        /// </summary>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            PowerNativeMethods.RestorePowerState();
            Home home = new Home {VM = new HomeViewModel()};
            ViewBase.ChangeMainView(home);

            return true;
        }

        private static bool OnCanCancelCreation(object o)
        {
            return true;
        }

        /// <summary>
        /// Called from the constructor on the UI thread, so both Invoke calls run at once, before
        /// the worker starts. Step 0 is marked Ongoing, which also resets progress and _timeStart.
        /// </summary>
        private void InitializeSplitProcess()
        {
            // The split worker has WorkerSupportsCancellation set to false. This path offers no
            // cancel; IsCancelationAllowed stays false.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() => { TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate; }));
            
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() => { this.UpdateStates(0, ProcessControlState.Ongoing); }));
            BackgroundWorker bgw = new BackgroundWorker { WorkerSupportsCancellation = false };
            bgw.DoWork += this.BgwSplitWimDoWork;
            bgw.RunWorkerCompleted += this.BgwSplitWimRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// The device type (USB or optical) is passed as the worker argument. BgwBurnRmcDoWork
        /// checks its type before using it.
        /// </summary>
        private void InitializeBurningProcess()
        {
            DeviceType deviceType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb ? DeviceType.Usb : DeviceType.Odd;

            BackgroundWorker bgw = new BackgroundWorker {WorkerSupportsCancellation = true};
            bgw.DoWork += this.BgwBurnRmcDoWork;
            bgw.RunWorkerCompleted += this.BgwBurnRmcRunWorkerCompleted;
            bgw.RunWorkerAsync(deviceType);
        }

        /// <summary>
        /// Runs on the worker thread. ProgressionReport moves its own updates onto the dispatcher,
        /// so the split can report progress directly. SplitBaseWim runs before WinReCfg.
        /// </summary>
        private void BgwSplitWimDoWork(object sender, DoWorkEventArgs e)
        {
            this.factorySetupHandler = new FactorySetupHandler
            {
                ProgessionReport =
                    new FactorySetupHandler.ProgessionReportCallBack(this.ProgressionReport)
            };

            this.factorySetupHandler.SplitBaseWim();
            this.factorySetupHandler.WinReCfg();
        }

        /// <summary>
        /// Unlocks the UI first. If the split reported a non-zero error, or the WIM still counts as
        /// too large, a message box sends the user home. Otherwise step 0 is marked done and the
        /// drive selection sub-view for USB or optical media opens, leaving the burn for a later
        /// screen.
        /// </summary>
        private void BgwSplitWimRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ViewBase.UnLockUI();
            if (factorySetupHandler.ErrorCode != 0 || FactorySetupHandler.IsWimTooLarge())
            {
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() => ViewModelFactory.ShowMessageBox(
                        GenericTranslateManager.GetInstance().getValueByKey("IDS_RMC_064"),
                        MessageBoxButton.Ok,
                        GoToHomePage)));

            }
            else
            {
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(0, ProcessControlState.Succeed)));

                if (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb)
                {
                    UsbDriveSelectionView driveSelectionView = new UsbDriveSelectionView {VM = new UsbDriveSelectionViewModel()};
                    ViewBase.ChangeSubView(driveSelectionView);
                }
                else
                {
                    DriveSelectionView driveSelectionView = new DriveSelectionView {VM = new DriveSelectionViewModel()};
                    ViewBase.ChangeSubView(driveSelectionView);
                }
            }
        }

        /// <summary>
        /// Each handler from here to VerifyingFinishedHandler is wired into BurningNotifier. Each
        /// sets the taskbar state directly and runs UpdateStates through the dispatcher, because
        /// the notifier calls them from the worker side.
        /// </summary>
        private void InitializingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(0, ProcessControlState.Ongoing)));
        }

        private void InitializingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(0, ProcessControlState.Succeed)));
        }

        /// <summary>
        /// Copying is the first step that turns on IsCancelationAllowed. The copy start time is
        /// taken again inside the same dispatcher call, after UpdateStates.
        /// </summary>
        private void CopyStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.IsCancelationAllowed = true;
                this.UpdateStates(1, ProcessControlState.Ongoing);
                _timeStart = DateTime.Now.Ticks;
            }));
        }

        private void CopyFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(1, ProcessControlState.Succeed)));
        }

        private void BurningStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(2, ProcessControlState.Ongoing)));
        }

        private void BurningFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(2, ProcessControlState.Succeed)));
        }

        private void VerifyingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.UpdateStates(3, ProcessControlState.Ongoing)));
        }

        /// <summary>
        /// The last step of a normal run. It is also where the elapsed timer stops, so TimeElapsed
        /// freezes at the total.
        /// </summary>
        private void VerifyingFinishedHandler()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                                             {
                                                                                                 this.UpdateStates(3, ProcessControlState.Succeed);
                                                                                                 _elapsedTimer.Stop();
                                                                                             }));
        }

        /// <summary>
        /// Marks every entry before the given index as Succeed, sets progress for the new state,
        /// then applies the state to the given entry. Example: UpdateStates(2, Ongoing) marks
        /// entries 0 and 1 Succeed, sets Progression to 0 and TimeToComplete to 0, restarts
        /// _timeStart, sets entry 2 to Ongoing and leaves entry 3 alone. An Undefined state leaves
        /// progress as it is. It writes bound objects, so callers run it on the dispatcher.
        /// </summary>
        private void UpdateStates(int processToUpdateIndex, ProcessControlState state)
        {
            UILoger.Log(String.Format(CultureInfo.InvariantCulture, "UpdateStates: processToUpdateIndex={0} state={1}", processToUpdateIndex, state));
            for (int i = 0; i < processToUpdateIndex; i++)
            {
                ProcessInfos[i].State = ProcessControlState.Succeed;
            }

            switch (state)
            {
                case ProcessControlState.Ongoing:
                    Progression = 0;
                    TimeToComplete = 0;
                    _timeStart = DateTime.Now.Ticks;
                    break;
                case ProcessControlState.Succeed:
                    Progression = 100;
                    TimeToComplete = 0;
                    break;
                case ProcessControlState.Failed:
                    Progression = 100;
                    TimeToComplete = 0;
                    break;
            }
            ProcessInfos[processToUpdateIndex].State = state;
        }

        /// <summary>
        /// Runs on the worker thread. Any argument that is not a DeviceType ends the work with
        /// e.Cancel set and no handler created.
        /// </summary>
        private void BgwBurnRmcDoWork(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is DeviceType))
            {
                e.Cancel = true;
                return;
            }

            // Every stage callback, the media-change prompts and both progress reports are wired
            // here, before archiving starts, so no notification is missed.
            this.recoveryMediaHandler = new RecoveryMediaHandler
                                            {
                                                BurningNotifier = new BurningNotifier
                                                                      {
                                                                          CopyProgression = this.ProgressionReport,
                                                                          InitializingStartedHandler = this.InitializingStartedHandler,
                                                                          InitializingFinishedHandler = this.InitializingFinishedHandler,
                                                                          CopyStartedHandler = this.CopyStartedHandler,
                                                                          CopyFinishedHandler = this.CopyFinishedHandler,
                                                                          BurningStartedHandler = this.BurningStartedHandler,
                                                                          BurningFinishedHandler = this.BurningFinishedHandler,
                                                                          VerifyingStartedHandler = this.VerifyingStartedHandler,
                                                                          VerifyingFinishedHandler = this.VerifyingFinishedHandler,
                                                                          InsertNewMediaHandler = this.InsertNewMediaHandler,
                                                                          ReInsertMediaForVerification = this.ReInsertMediaMessage,
                                                                          FileCopyProgression = this.FileProgressionReport
                                                                      }
                                            };

            this.recoveryMediaHandler.SetDeviceType(e.Argument as DeviceType);
            this.recoveryMediaHandler.SetVolumeName(ArchiverMode.Large, GenericTranslateManager.Instance.getValueByKey("IDS_RMC_125"), GenericTranslateManager.Instance.getValueByKey("IDS_RMC_130"), GenericTranslateManager.Instance.getValueByKey("IDS_RMC_132"));
            // StartArchiving's return value becomes e.Result. BgwBurnRmcRunWorkerCompleted reads
            // it as an ErrorCode.
            e.Result = this.recoveryMediaHandler.StartArchiving(ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive,
                    ArchiverMode.Large);
        }

        /// <summary>
        /// Shows an OK-only prompt with no callback. The pressed button does not change any state
        /// here.
        /// </summary>
        private void ReInsertMediaMessage()
        {
            UILoger.Log("ReInsertMediaMessage");

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ViewModelFactory.ShowMessageBox(
                                              GenericTranslateManager.GetInstance().getValueByKey("IDS_INSERT_MEDIA_STRING"),
                                              MessageBoxButton.Ok, null)));
        }

        /// <summary>
        /// Builds one activity record from the current selection. The drive's TotalMedia is cast to
        /// int for NbMedia. An empty errorMsg is passed for success.
        /// </summary>
        private void AddInActivityLog(string errorMsg, bool success)
        {
            RecoveryMediaInfo logInfo = new RecoveryMediaInfo
            {
                ComponentID = STUICore.ActivityLog.Component.RMCreation,
                Success = success,
                ErrorMessage = errorMsg,
                Date = DateTime.Now,
                IsUSB = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb,
                MediaType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType,
                NbMedia = (int)ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.TotalMedia
            };
            ActivityLogHandler.Instance.AddActivity(logInfo);
        }
        /// <summary>
        /// Logs the exception if there is one, otherwise the result. Then it picks one of four
        /// outcomes: success, aborted, failure on DVD+RW media, or any other failure.
        /// </summary>
        private void BgwBurnRmcRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log(String.Format(CultureInfo.InvariantCulture, "ErrorCode: {0}", e.Error ?? e.Result), LogLevelEnum.Trace);
            ViewBase.UnLockUI();
            this.creationErrorCode = ErrorCode.Error;

            if (e.Error == null && e.Result != null && e.Result is ErrorCode)
            {
                this.creationErrorCode = e.Result as ErrorCode;
            }

            // Success order: taskbar and counters, dashboard save, protection index recalculation,
            // index copied to Pulse and dashboard, Pulse save, RMC flags, toast through the pipe,
            // final message box, activity log entry.
            if (this.creationErrorCode == ErrorCode.Success)
            {
                //Update progress
                Progression = 100;

                //Update taskabr state
                TaskBarManagerInfoView.GetInstance().EndState(true);

                DashBoardInfo dashBoardInfo2 = DashBoardInfoHandler.GetDashBoardInfo(); 
                // Only the counter and date that match the target kind (USB or optical) are
                // increased, in both the dashboard and Pulse data.
                if (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb)
                {
                    if (dashBoardInfo2 != null)
                    {
                        dashBoardInfo2.RmcUsb = DateTime.Now;
                        dashBoardInfo2.NbRmcUsb++;
                    }

                    if (PulseXmlManager.GetInstance().PulseInfo != null)
                    {
                        PulseXmlManager.GetInstance().PulseInfo.RmcUsb = DateTime.Now;
                        PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb++;
                    }
                }
                else
                {
                    if (dashBoardInfo2 != null)
                    {
                        dashBoardInfo2.RmcMedia = DateTime.Now;
                        dashBoardInfo2.NbRmcMedia++;
                    }

                    if (PulseXmlManager.GetInstance().PulseInfo != null)
                    {
                        PulseXmlManager.GetInstance().PulseInfo.RmcMedia = DateTime.Now;
                        PulseXmlManager.GetInstance().PulseInfo.NbRmcMedia++;
                    }
                }
                DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo2);

                //update Protection Index
                DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                //update Pulse information
                if (PulseXmlManager.GetInstance().PulseInfo != null)
                {
                    PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                }

                // The dashboard is read again after the save above, so the new protection index is
                // written onto the copy that already holds the updated counter.
                DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                if (dashBoardInfo != null)
                {
                    dashBoardInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                    DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
                }
                PulseXmlManager.GetInstance().SavePulseInfo();

                RmcManagement.CreateRmcFlags();

                //Toast
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    PipeClient.sendMsg(WCFComm.ToasterMessageEnum.ToasterMessage_RMC_Creation_Done.ToString());
                }));
                UILoger.Log("Message displayed: IDS_END_006", LogLevelEnum.Info);

                ViewModelFactory.ShowMessageBox(
                    GenericTranslateManager.Instance.getValueByKey("IDS_END_006"),
                    MessageBoxButton.Ok,
                    GoToHomePage);

                //Update Activity
                AddInActivityLog(string.Empty,true);
            }
            else if (this.creationErrorCode == ErrorCode.Aborted)
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_017"), false);
                UILoger.Log("Message displayed: IDS_ERR_017", LogLevelEnum.Info);

                ViewModelFactory.ShowMessageBox(
                     GenericTranslateManager.Instance.getValueByKey("IDS_ERR_017"),
                     MessageBoxButton.Ok,
                     GoToHomePage);
            }
            else if ((ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType & MediaType.DVDPLUSRW) == MediaType.DVDPLUSRW)
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(GenericTranslateManager.Instance.getValueByKey("IDS_RMC_RW_ERR_TRY_MEDIAR"), false);
                UILoger.Log("Message displayed: IDS_RMC_RW_ERR_TRY_MEDIAR", LogLevelEnum.Info);

                ViewModelFactory.ShowMessageBox(
                    GenericTranslateManager.Instance.getValueByKey("IDS_RMC_RW_ERR_TRY_MEDIAR"), 
                    MessageBoxButton.Ok, 
                    GoToHomePage);
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_019"), false);
                UILoger.Log("Message displayed: IDS_ERR_019", LogLevelEnum.Info);
                
                ViewModelFactory.ShowMessageBox(
                    GenericTranslateManager.Instance.getValueByKey("IDS_ERR_019"),
                    MessageBoxButton.Ok,
                    GoToHomePage);
            }

        }

        /// <summary>
        /// Called when the handler needs another disc. It clears all step states and reads the
        /// selected media type, falling back to NOTHING when there is no selection or drive. It
        /// pauses the taskbar and asks with OK/Cancel, putting the media type into the translated
        /// text. Exceptions are only logged, so the caller continues.
        /// </summary>
        private void InsertNewMediaHandler()
        {
            try
            {
                UILoger.Log("Enter InsertNewMediaHandler");

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(this.ResetStates));

                MediaType selectedMediaType = MediaType.NOTHING;
                if ((ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection != null)
                    && (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive != null))
                {
                    selectedMediaType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType;
                }
                UILoger.Log("About to display message for inserting new media", LogLevelEnum.Trace);
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Paused;

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action) (() => ViewModelFactory.ShowMessageBox(
                        string.Format(CultureInfo.InvariantCulture,
                            GenericTranslateManager.Instance.getValueByKey("IDS_RMC_144"), selectedMediaType),
                        MessageBoxButton.OkCancel, ConfirmMediaInsertinnCallback)));
            }
            catch (Exception e)
            {
                UILoger.Log(string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_031"), e.Message));
            }
        }

        /// <summary>
        /// Only the step states go back to Undefined. Progression, timers and file progress keep
        /// their values until the next UpdateStates.
        /// </summary>
        private void ResetStates()
        {
            UILoger.Log("Enter ResetStates", LogLevelEnum.Trace);
            foreach (ProcessInfo p in ProcessInfos)
            {
                p.State = ProcessControlState.Undefined;
            }
        }

        /// <summary>
        /// Shared by the split and the burn. Example: a step that started 60 s ago (600,000,000
        /// ticks) and reports 25 gives 600,000,000 × 75 / 25 = 1,800,000,000 ticks, or 180 s left.
        /// A value of 0 skips the estimate, which avoids dividing by zero.
        /// </summary>
        private void ProgressionReport(int progressionValue)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                TaskBarManagerInfoView.GetInstance().EndState(true);
                IsProcessIndeterminate = false;
                this.Progression = progressionValue;

                if (progressionValue > 0)
                {
                    long timeNow = DateTime.Now.Ticks;
                    this.TimeToComplete = ((timeNow - _timeStart) * (100 - progressionValue)) / progressionValue;
                }
            }));
        }

        /// <summary>
        /// Sets FileProgression and the current file name on step index 2 directly, without the
        /// dispatcher hop the other callbacks use.
        /// </summary>
        private void FileProgressionReport(int progressionValue, string newFile)
        {
            this.FileProgression = progressionValue;
            ProcessInfos[2].CurrentFile = newFile;
        }

        /// <summary>
        /// For the new-media prompt, OK goes the same way as a confirmed cancel and aborts the
        /// handler. Any other answer only sets the taskbar back to Normal. It always returns true.
        /// </summary>
        private bool ConfirmMediaInsertinnCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Ok)
            {
                ConfirmCancellationCallback(MessageBoxResult.Yes);
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            }

            return true;
        }

        /// <summary>
        /// On Yes it turns off further cancelling, ends the taskbar state and calls AbortProcess.
        /// The final outcome is handled when the burn worker completes.
        /// </summary>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                this.IsCancelationAllowed = false;
                TaskBarManagerInfoView.GetInstance().EndState(false);
                this.recoveryMediaHandler.AbortProcess();
            }

            return true;
        }

        /// <summary>
        /// Asks Yes/No before cancelling. Only a Yes in ConfirmCancellationCallback aborts
        /// anything.
        /// </summary>
        private void CancelCreation(object o)
        {
            ViewModelFactory.ShowMessageBox(
               GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"),
               MessageBoxButton.YesNo,
               this.ConfirmCancellationCallback);
        }

        #endregion
    }
}
