/*
 * Builds OS recovery media on a USB drive or an optical disc and reports its progress to the view
 * and the taskbar. The constructor sets up four step rows, starts a one-second elapsed timer and
 * launches a BackgroundWorker. That worker's DoWork creates a RecoveryMediaHandler, wires its
 * notifier callbacks back to this instance and runs the archiving. Those callbacks come from the
 * archiving code and marshal through the dispatcher into UpdateStates, Progression and
 * TimeToComplete, which the view binds to. When the worker completes, the returned error code
 * picks a branch: success saves dashboard, pulse and protection index data, and every branch
 * writes an activity log entry and shows a message whose OK callback returns to the home page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using DsProtectionIndex;
using STUIComponents.RecoveryMedia;
using STUICore.ActivityLog;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.Pipe;
using STUICore.Pulse;
using STUICore.RecoveryMedia.OsMedia;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia;
using STUIViews;
using TranslateFrmk;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using Component = STUICore.ActivityLog.Component;

namespace WeldeVia.Implementation.RecoveryMedia.OsMedia 
{
    /// <summary>
    /// The run starts as soon as an instance is constructed, so creating this view model is the
    /// same as starting media creation.
    /// </summary>
    public class MediaCreationViewModel: ViewModelBase
    {
        /// <summary>
        /// Percent of the current step, from 0 to 100. It is reset to 0 when a step starts and set
        /// to 100 when a step finishes or fails, and every change is mirrored to the taskbar.
        /// </summary>
        private int progression;
        /// <summary>
        /// Percent for the current file, kept apart from the step percentage in Progression.
        /// </summary>
        private int fileProgression;
        private Visibility fileProgressionVisibility;
        /// <summary>
        /// Bindable flag only. It starts true and turns false after the user confirms the abort;
        /// the cancel command's can-execute never reads it.
        /// </summary>
        private bool isCancelationAllowed;

        /// <summary>
        /// Four step rows in a fixed order. UpdateStates addresses them by index 0 to 3, matching
        /// the initializing, copy, burning and verifying notifier handlers.
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;

        /// <summary>
        /// Created on the worker thread in BgwBurnRmcDoWork, and used from the UI thread by the
        /// cancel confirmation to abort the run.
        /// </summary>
        private RecoveryMediaHandler recoveryMediaHandler;

        /// <summary>
        /// Outcome of the run, set in the completion handler. It defaults to ErrorCode.Error unless
        /// the worker returned an ErrorCode without throwing.
        /// </summary>
        private ErrorCode creationErrorCode;
        
        /// <summary>
        /// DateTime.Now ticks at the start of the current step; the base for the remaining-time
        /// estimate in ProgressionReport.
        /// </summary>
        private long _timeStart;
        /// <summary>
        /// Ticks counted up by one second on each timer tick, starting at DateTime.MinValue.Ticks,
        /// which is zero.
        /// </summary>
        private Int64 _timeElapsed;
        /// <summary>
        /// Estimated remaining ticks for the current step. It is zero whenever a step starts,
        /// finishes or fails, until the next positive progress report.
        /// </summary>
        private Int64 _timeToComplete;
        /// <summary>
        /// One-second timer that drives TimeElapsed. In this class it is stopped only when
        /// verification finishes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _elapsedTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaCreationViewModel"/> class.
        /// </summary>
        public MediaCreationViewModel()
        {
            this.Progression = 0;
            this.FileProgression = 0;

            // Display File progression only when it is an USB
            this.FileProgressionVisibility = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb ? Visibility.Visible : Visibility.Collapsed;

            this.IsCancelationAllowed = true;

            // OnCanCancelCreation always returns true, so the button stays enabled. CancelCreation
            // only asks for confirmation, and the abort itself happens in
            // ConfirmCancellationCallback.
            this.CancelCreationCommand = new DelegateCommand<object>(CancelCreation, OnCanCancelCreation);
            // The order matters: positions 0 to 3 are the indexes the step handlers pass to
            // UpdateStates, and FileProgressionReport writes the current file name into position
            // 2, the only row with DescriptionEx.
            this.ProcessInfos = new ObservableCollection<ProcessInfo>
                                    {
                                        new ProcessInfo
                                            {
                                                Description = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_001"),
                                                State = ProcessControlState.NOT_STARTED
                                            },
                                        new ProcessInfo
                                            {
                                                Description = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_002"),
                                                State = ProcessControlState.NOT_STARTED
                                            },
                                        new ProcessInfo
                                            {
                                             DescriptionEx = GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"),
                                             Description = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_003"),
                                             State = ProcessControlState.NOT_STARTED
                                            },
                                        new ProcessInfo
                                            {
                                                Description = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_004"),
                                                State = ProcessControlState.NOT_STARTED
                                            }
                                    }; 
            // Locks the UI for the length of the run. BgwBurnRmcRunWorkerCompleted unlocks it
            // whatever the outcome.
            ViewBase.LockUI(false);
        
            //Show Task Bar Info

            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            // Chosen here on the UI thread and passed as the worker argument. DoWork returns early
            // without a result if the argument is not a DeviceType.
            DeviceType selectedDeviceType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb ? DeviceType.Usb : DeviceType.Odd;

            // Resets the elapsed counter to zero ticks before the timer starts adding to it.
            TimeElapsed = DateTime.MinValue.Ticks;

            // A DispatcherTimer created here ticks on this thread's dispatcher, so IncreaseTime
            // runs on the UI thread.
            _elapsedTimer = new System.Windows.Threading.DispatcherTimer();
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += IncreaseTime;
            _elapsedTimer.Start();

            
            // The worker is not kept in a field. BackgroundWorker raises RunWorkerCompleted
            // through the synchronization context captured at RunWorkerAsync, which on the WPF UI
            // thread brings completion back to that thread.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += BgwBurnRmcDoWork;
            backgroundWorker.RunWorkerCompleted += BgwBurnRmcRunWorkerCompleted;
            backgroundWorker.RunWorkerAsync(selectedDeviceType);
        }

        /// <summary>
        /// Adds one second, which is 10,000,000 ticks, to TimeElapsed on each timer tick. After 90
        /// ticks the value is 900,000,000 ticks.
        /// </summary>
        private void IncreaseTime(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => TimeElapsed += new TimeSpan(0, 0, 1).Ticks));
        }
        #region Properties

        /// <summary>
        /// Gets or sets the progression.
        /// </summary>
        /// <value>The progression.</value>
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
                    // The taskbar value follows the current step's percentage, not a figure for
                    // the whole run, so it drops back to 0 at each step start.
                    TaskBarManagerInfoView.GetInstance().ProgressValue = this.progression;
                    this.OnPropertyChanged("Progression");
                }
            }
        }

        /// <summary>
        /// Raises a change on every set, with no equality check, so the view refreshes on each
        /// one-second tick.
        /// </summary>
        public Int64 TimeElapsed
        {
            get
            {
                return this._timeElapsed;
            }
            set
            {
                this._timeElapsed = value;
                this.OnPropertyChanged("TimeElapsed");
            }
        }

        /// <summary>
        /// Set by ProgressionReport from the rate achieved so far, and cleared to zero by
        /// UpdateStates.
        /// </summary>
        public Int64 TimeToComplete
        {
            get
            {
                return this._timeToComplete;
            }
            set
            {
                this._timeToComplete = value;
                this.OnPropertyChanged("TimeToComplete");
            }
        }

        /// <summary>
        /// Gets or sets the file progression.
        /// </summary>
        /// <value>The file progression.</value>
        public int FileProgression
        {
            get
            {
                return this.fileProgression;
            }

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
            get
            {
                return this.fileProgressionVisibility;
            }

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
        /// Gets or sets a value indicating whether this instance is cancelation allowed.
        /// </summary>
        /// <value><c>true</c> if this instance is cancelation allowed; otherwise, <c>false</c>.</value>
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
        /// Gets or sets the process infos.
        /// </summary>
        /// <value>The process infos.</value>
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
        #endregion

        #region ICommand

        /// <summary>
        /// Gets the cancel creation command.
        /// </summary>
        /// <value>The cancel creation command.</value>
        public ICommand CancelCreationCommand { get; private set; }
        #endregion

        #region ICommand Actions
        
        #region callbacks

        /// <summary>
        /// Re-insert the rmc media
        /// </summary>
		private static void ReInsertMediaMessage()
		{
            UILoger.Log("ReInsertMediaMessage");
		    // Called from the archiving code through the notifier. Dispatcher.Invoke blocks the
		    // caller until the delegate that shows the message box has run on the UI thread.
		    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
		        new Action(
		            () =>
		            ViewModelFactory.ShowMessageBox(
		                GenericTranslateManager.GetInstance().getValueByKey("IDS_INSERT_MEDIA_STRING"), MessageBoxButton.OK,
		                null)));
		    // Set only after Invoke returns. Any later step handler replaces this paused state
		    // with its own.
		    TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Paused;
		}

        /// <summary>
        /// Returns to the first page
        /// </summary>
		private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            // Clears the taskbar progress before a fresh Home view replaces the main view. It is
            // the OK callback of every end-of-run message box and always returns true.
            TaskBarManagerInfoView.GetInstance().ResetState();
		    var home = new Home {VM = new HomeViewModel()};
            ViewBase.ChangeMainView(home, true);

            return true;
        }
		
		/// <summary>
		/// Records the run outcome together with the user's USB or optical choice and the selected
		/// drive's media type and media count.
		/// </summary>
		private static void AddInActivityLog(bool success, string errorMsg)
		{
			try
			{
				// SelectedDrive is read inside the try, so a null selection drops the entry
				// instead of throwing out of the completion handler. Any exception is logged by
				// its message only.
				LogInfo log = new RecoveryMediaInfo
				{
					ComponentID = Component.RECOVERY_MEDIA,
					Success = success,
					ErrorMessage = errorMsg,
					Date = DateTime.Now,
					IsUSB = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb,
					MediaType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType,
					NbMedia = (int)ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.TotalMedia
				};

				ActivityLogHandler.Instance.AddActivity(log);
			}
			catch (Exception ex)
			{
				UILoger.Log(ex.Message);
			}
		}

		/// <summary>
		/// Keeps the cancel command executable in every state, including after an abort has been
		/// confirmed.
		/// </summary>
		private static bool OnCanCancelCreation(object o)
        {
            return true;
        }

        /// <summary>
        /// Each step handler sets the taskbar state on the calling thread. It then runs
        /// UpdateStates on the UI thread, because UpdateStates changes bound properties and
        /// collection items.
        /// </summary>
        private void InitializingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => this.UpdateStates(0, ProcessControlState.IN_PROGRESS)));
        }

        private void InitializingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => this.UpdateStates(0, ProcessControlState.FINISHED)));
        }

        /// <summary>
        /// _timeStart is set again right after UpdateStates has set it, so the copy estimate counts
        /// from this moment.
        /// </summary>
        private void CopyStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    () =>
                        {
                            UpdateStates(1, ProcessControlState.IN_PROGRESS);
                            _timeStart = System.DateTime.Now.Ticks;           
                        }));
        }

        private void CopyFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => this.UpdateStates(1, ProcessControlState.FINISHED)));
        }

        /// <summary>
        /// Only copy start and burning start set a Normal taskbar state; every other step event
        /// sets Indeterminate.
        /// </summary>
        private void BurningStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => this.UpdateStates(2, ProcessControlState.IN_PROGRESS)));
        }

        private void BurningFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => this.UpdateStates(2, ProcessControlState.FINISHED)));
        }

        private void VerifyingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => this.UpdateStates(3, ProcessControlState.IN_PROGRESS)));
        }

        /// <summary>
        /// Stopping the timer here freezes TimeElapsed at the total run time. The completion
        /// handler does not stop it, so a run that ends before verification leaves it ticking.
        /// </summary>
        private void VerifyingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => {
                    this.UpdateStates(3, ProcessControlState.FINISHED);
                    _elapsedTimer.Stop();
                }));
        }
        
        /// <summary>
        /// Marks every step before the given index FINISHED, applies the state to the row at that
        /// index, and resets or fills the percentage and the estimate. For example, UpdateStates(2,
        /// IN_PROGRESS) sets rows 0 and 1 to FINISHED, Progression to 0 and TimeToComplete to 0,
        /// restarts _timeStart and sets row 2 to IN_PROGRESS. Rows after the index are left
        /// untouched.
        /// </summary>
        private void UpdateStates(int processToUpdateIndex, ProcessControlState state)
        {
            UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "UpdateStates: processToUpdateIndex={0} state={1}", processToUpdateIndex, state);
            
            // Steps that never reported their own finish still end up FINISHED once a later step
            // reports.
            for (int index = 0; index < processToUpdateIndex; index++)
            {
                this.ProcessInfos[index].State = ProcessControlState.FINISHED;
            }
            

            switch (state)
            {
                case ProcessControlState.IN_PROGRESS:
                    this.Progression = 0;
                    TimeToComplete = (long)0;
                    // Restarting the clock here makes the remaining-time estimate per step rather
                    // than for the whole run.
                    _timeStart = System.DateTime.Now.Ticks;
                    break;

                case ProcessControlState.FINISHED:
                    this.Progression = 100;
                    TimeToComplete = (long)0;
                    break;

                // A failed step also shows 100 percent; only its row's FAILED state tells it apart
                // from a finished one.
                case ProcessControlState.FAILED:
                    this.Progression = 100;
                    TimeToComplete = (long)0;
                    break;

                // NOT_STARTED leaves the percentage and the estimate untouched and only sets the
                // row state.
                case ProcessControlState.NOT_STARTED:
                    break;
            }
            
            
            // The index must be from 0 to 3; any other value makes the collection indexer throw
            // ArgumentOutOfRangeException.
            this.ProcessInfos[processToUpdateIndex].State = state;
        }

        #region BackgroudWorker
        /// <summary>
        /// Launch a PIO to create the bootable rmc
        /// </summary>
        /// <param name="sender">
        /// Sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="DoWorkEventArgs"/> instance containing the event data.
        /// </param>
        private void BgwBurnRmcDoWork(object sender, DoWorkEventArgs e)
        {
            // Without a DeviceType argument the method returns with e.Result null, which the
            // completion handler treats as ErrorCode.Error.
            if (!(e.Argument is DeviceType)) return;

            // Every notifier callback but one points back into this instance, so the handler's
            // progress and step events drive this view model. ReInsertMediaForVerification is the
            // static one.
            recoveryMediaHandler = new RecoveryMediaHandler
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
                    ReInsertMediaForVerification = ReInsertMediaMessage
                }
            };


            
            // The device type and volume names are set before StartArchiving. The return value of
            // StartArchiving becomes the worker result that the completion handler reads.
            recoveryMediaHandler.SetDeviceType(e.Argument as DeviceType);
            // The OS name is passed for all three volume name arguments.
            recoveryMediaHandler.SetVolumeName(
                ArchiverMode.REMOTE_RECOVERY_MEDIA,
                EnvironmentHelper.GetOsName(),
                EnvironmentHelper.GetOsName(),
                EnvironmentHelper.GetOsName());
            e.Result = recoveryMediaHandler.StartArchiving(
                            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive,
                            ArchiverMode.REMOTE_RECOVERY_MEDIA);
        }

        /// <summary>
        /// Result of the PIO
        /// </summary>
        /// <param name="sender">
        /// Sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.
        /// </param>
        private void BgwBurnRmcRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Logs the exception if the worker threw, and the worker's result otherwise.
            UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "ErrorCode: {0}", e.Error ?? e.Result);

            ViewBase.UnLockUI();
            // The error code starts as Error, so a thrown exception, a null result or a result of
            // another type all fall to the final else branch with its own message.
            this.creationErrorCode = ErrorCode.Error;

            // Check if the return value contains el'Error Code associé 
            if ((e.Error == null) && (e.Result != null) && (e.Result is ErrorCode))
            {
                 this.creationErrorCode = e.Result as ErrorCode;
            }

            // en fonction du resultat on sauvegarde des informations
            // "Success"
            if (this.creationErrorCode == ErrorCode.Success)
            {
                Progression = 100;
                TaskBarManagerInfoView.GetInstance().EndState(true);

                // Only the exact setting value "1" counts as true; an absent key or any other
                // value gives false.
                bool useKeepOsMediaConfig = ConfigurationManager.AppSettings["KeepOsMedia"] == "1";
                // The OS media folder is deleted only when OsMediaAvailable returns false for this
                // setting.
                var isOsMediaExits = OsMediaManagement.OsMediaAvailable(useKeepOsMediaConfig);
                if (!isOsMediaExits)
                {
                     UILoger.Log("Os Media Deletion Requested");
                    OsMediaManagement.DeleteOsMediaFolder();
                }
                else
                {
                    UILoger.Log("Os Media Deletion Not Requested");
                }

                // The dashboard and pulse dates are stamped with the current time in the field
                // that matches the medium, USB or optical. Null objects are skipped.
                DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();

                if (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb)//Usb
                {
                    if (dashBoardInfo != null)
                        dashBoardInfo.OsMediaUsb = DateTime.Now;

                    if (PulseXmlManager.GetInstance().PulseInfo != null)
                        PulseXmlManager.GetInstance().PulseInfo.OsMediaUsb = DateTime.Now;
                }
                else //ODD
                {
                    if (dashBoardInfo != null)
                        dashBoardInfo.OsMedia = DateTime.Now;

                    if (PulseXmlManager.GetInstance().PulseInfo != null)
                        PulseXmlManager.GetInstance().PulseInfo.OsMedia = DateTime.Now;
                }



                // The dashboard is saved here and read back again after the protection index
                // update. The pulse data is saved once, after both updates.
                DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);

                //Protection index management
                DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();

                if (PulseXmlManager.GetInstance().PulseInfo != null)
                    PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                DashBoardInfo protectionIndexInfo = DashBoardInfoHandler.GetDashBoardInfo();
                if (protectionIndexInfo != null)
                    protectionIndexInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                DashBoardInfoHandler.SaveDashBoardInfo(protectionIndexInfo);

                PulseXmlManager.GetInstance().SavePulseInfo();

                // Sends the toaster refresh message over the pipe only after the dashboard and
                // pulse data are saved.
                PipeClient.sendMsg(WCFComm.ToasterMessageEnum.ToasterRecoveryMediaRefresh.ToString());

                // On success the activity log entry is written after the message box call; the
                // failure branches log before showing the message.
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_END_005"),
                               MessageBoxButton.OK, GoToHomePage);
                AddInActivityLog(true, string.Empty);
            }
            else if (this.creationErrorCode == ErrorCode.Aborted)
            {
                // Aborted, CopyFailed and every other code differ only in the message key, which
                // is used for both the log entry and the message box text.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(false, GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_014"));
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_014"),
                               MessageBoxButton.OK, GoToHomePage);
            }
            else if (this.creationErrorCode == ErrorCode.CopyFailed)
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(false, GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_015"));
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_015"),
                               MessageBoxButton.OK, GoToHomePage);
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(false, GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_016"));
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_016"),
                               MessageBoxButton.OK, GoToHomePage);
            }
        }
        #endregion

        #region PIO callbacks

        /// <summary>
        /// The progression report.
        /// Call by begugging. We need to invoke dispatcher
        /// </summary>
        /// <param name="progressionValue">
        /// The progression value.
        /// </param>
        private void ProgressionReport(int progressionValue)
        {
            // Called by the archiving code with a percentage; the work runs on the UI thread. Each
            // report sets the taskbar to Indeterminate and calls EndState(true) before the new
            // Progression value is pushed to the taskbar.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                                {                       
                                                                                                                    TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                                                                                                                    TaskBarManagerInfoView.GetInstance().EndState(true);
                                                                                                                    this.Progression = progressionValue;

                                                                                                                    // A zero report is skipped so the estimate never
                                                                                                                    // divides by zero. The estimate scales the step's
                                                                                                                    // elapsed time by the share still to do over the
                                                                                                                    // share done. For example, 25 percent after 30
                                                                                                                    // seconds (300,000,000 ticks) gives 300,000,000 × 75
                                                                                                                    // / 25 = 900,000,000 ticks, which is 90 seconds.
                                                                                                                    if (progressionValue > 0)
                                                                                                                    {
                                                                                                                        long _timeCurrent = System.DateTime.Now.Ticks;
                                                                                                                        TimeToComplete = ((_timeCurrent - _timeStart) * (100 - progressionValue)) / progressionValue;
                                                                                                                    }
                                                                                                                                   
                                                                                                                }));
        }

        /// <summary>
        /// Writes the per-file percentage and the file name shown on row 2, the burning step.
        /// </summary>
        private void FileProgressionReport(int progressionValue, string newFile)
        {
            this.FileProgression = progressionValue;
            this.ProcessInfos[2].CurrentFile = newFile;
        }
        #endregion

        #region View Callbacks
        /// <summary>
        /// Yes turns IsCancelationAllowed off and asks the handler to abort; the outcome still
        /// arrives through the worker completion. Any other answer sets the taskbar back to Normal.
        /// Both paths return true.
        /// </summary>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                this.IsCancelationAllowed = false;
                this.recoveryMediaHandler.AbortProcess();
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            }

            return true;
        
       }
        #endregion
        /// <summary>
        /// Confirms the creation cancellation.
        /// </summary>
        /// <param name="o">The object.</param>
        private void CancelCreation(object o)
        {
            // Only asks for confirmation: nothing is stopped until ConfirmCancellationCallback
            // receives Yes.
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_HOME_024"),MessageBoxButton.YesNo,this.ConfirmCancellationCallback);
        }

        #endregion

        #endregion
    }
}
