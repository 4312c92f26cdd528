/*
 * Drives the recovery-media creation screen. The constructor builds four step rows, starts a
 * one-second elapsed-time timer and launches a BackgroundWorker. That worker builds a
 * RecoveryMediaHandler wired to this class's callbacks, then runs archiving on the selected drive.
 * While archiving runs, the handler's start and finish callbacks marshal step changes onto the UI
 * dispatcher through UpdateStates, and progress callbacks feed Progression and a remaining-time
 * estimate. When the worker completes, the result code selects the dashboard and activity-log
 * updates and a message box that navigates to the recover page or the home page. A cancel command
 * asks for confirmation, then aborts the shared handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using STUIComponents.RecoveryMedia;

using STUICore.ActivityLog;
using STUICore.Logging;

using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;

using STUIViews;

using Application = System.Windows.Application;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using Component = STUICore.ActivityLog.Component;

namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    /// <summary>
    /// View model bound to the media creation view; all its state lives in this instance, while
    /// taskbar, dashboard and activity-log updates go through singletons.
    /// </summary>
    public class MediaCreationViewModel : ViewModelBase
    {
        // US#297 - Autocompletion du temps restant
        private long _timeStart;
        /// <summary>
        /// Ticks once per second on the dispatcher to advance TimeElapsed; the only Stop call is in
        /// VerifyingFinishedHandler.
        /// </summary>
        private DispatcherTimer _elapsedTimer;
        /// <summary>
        /// Elapsed time in ticks, shown through TimeElapsed; starts at DateTime.MinValue.Ticks,
        /// which is 0.
        /// </summary>
        private long _timeElapsed;

        #region Variables

        /// <summary>
        ///     Operation progression (Percentage)
        /// </summary>

        private int progression;
        /// <summary>
        /// Percentage of the current file copy, fed by FileProgressionReport.
        /// </summary>
        private int fileProgression;
        /// <summary>
        /// Set once in the constructor: visible only when the user chose a USB target.
        /// </summary>
        private Visibility fileProgressionVisibility;
        /// <summary>
        /// Cleared when the user confirms cancellation.
        /// </summary>
        private bool isCancelationAllowed;

        /// <summary>
        ///     Operation descriptions progression.
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;

        /// <summary>
        ///     Recovery Image Handler Class.
        /// </summary>
        private RecoveryMediaHandler recoveryMediaHandler;

        /// <summary>
        ///     Stores error code.
        /// </summary>
        private ErrorCode creationErrorCode;

        // US#297 - Autocompletion du temps restant
        private long _timeToComplete;

        #endregion Variables

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="MediaCreationViewModel" /> class.
        /// </summary>
        public MediaCreationViewModel()
        {
            // The backing field already defaults to 0, so the setter's equality check makes this
            // assignment a no-op: the taskbar is not touched and no change is raised.
            Progression = 0;

            FileProgression = 0;
            // Per-file progress only applies to USB creation, so the bar is collapsed for optical
            // targets.
            FileProgressionVisibility = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb ? Visibility.Visible : Visibility.Collapsed;

            // The field defaults to false, so this assignment does raise a change notification.
            IsCancelationAllowed = true;
            // OnCanCancelCreation always returns true, so the command stays executable even after
            // IsCancelationAllowed is cleared.
            CancelCreationCommand = new DelegateCommand<Object>(CancelCreation, OnCanCancelCreation);

            // Row order is fixed and used by index elsewhere: 0 initializing, 1 copy, 2 burning, 3
            // verifying. Row 2 also carries an extra description and receives CurrentFile from
            // FileProgressionReport.
            ProcessInfos = new ObservableCollection<ProcessInfo>()
            {
                new ProcessInfo()
                {
                    Description = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BURN_001"),
                    State = ProcessControlState.Inactive
                },
                new ProcessInfo()
                {
                    Description = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BURN_002"),
                    State = ProcessControlState.Inactive
                },
                new ProcessInfo()
                {
                    DescriptionEx = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"),
                    Description = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BURN_003"),
                    State = ProcessControlState.Inactive
                },
                new ProcessInfo()
                {
                    Description = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BURN_004"),
                    State = ProcessControlState.Inactive
                }
            };

            // Indeterminate until a step handler switches the taskbar to Normal.
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            // The UI stays locked until BgwBurnRmcRunWorkerCompleted calls UnLockUI.
            ViewBase.LockUI(false);
            // The selection is mapped to a device type and handed to the worker as its argument.
            var selectedDeviceType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb ? DeviceType.Usb : DeviceType.Odd;

            // Starts the displayed elapsed time from zero ticks.
            TimeElapsed = DateTime.MinValue.Ticks;
            _elapsedTimer = new DispatcherTimer();
            // One-second interval; IncreaseTime adds exactly one second per tick.
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += new EventHandler(IncreaseTime);
            _elapsedTimer.Start(); 

            // Progress and cancellation are not routed through the worker; they flow through the
            // notifier delegates and RecoveryMediaHandler.AbortProcess.
            var setBgwUpdateRecoveryStates = new BackgroundWorker()
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = false
            };
            setBgwUpdateRecoveryStates.DoWork += BgwBurnRmcDoWork;
            setBgwUpdateRecoveryStates.RunWorkerCompleted += BgwBurnRmcRunWorkerCompleted;
            // DoWork runs on a pool thread. RunWorkerCompleted is raised through the
            // synchronization context captured here, which is the UI thread when the view model is
            // built on it.
            setBgwUpdateRecoveryStates.RunWorkerAsync(selectedDeviceType);
        }

        // US#297 - Autocompletion du temps restant
        void IncreaseTime(object sender, EventArgs e)
        {
            // Adds 10,000,000 ticks (one second) per timer tick, so after 90 ticks TimeElapsed
            // equals 900,000,000 ticks.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                TimeElapsed += new TimeSpan(0, 0, 1).Ticks;
            }));

        }
        #endregion Constructors

        #region Properties

        /// <summary>
        ///     Operation progression (Percentage).
        /// </summary>
        public int Progression
        {
            get
            {
                return progression;
            }
            set
            {
                // The equality guard skips redundant taskbar writes and change notifications when
                // a report repeats the same percentage.
                if (value != progression)
                {
                    progression = value;
                    // Mirrors the percentage onto the taskbar progress before notifying bindings.
                    TaskBarManagerInfoView.GetInstance().ProgressValue = progression;
                    OnPropertyChanged("Progression");
                }
            }
        }

        // US#297 - Autocompletion du temps restant
        public long TimeElapsed
        {
            get
            {
                return _timeElapsed;
            }
            set
            {
                // No equality guard, so every set raises a change, including each timer tick.
                _timeElapsed = value;
                OnPropertyChanged("TimeElapsed");
            }

        }

        // US#297 - Autocompletion du temps restant
        public long TimeToComplete
        {
            get
            {
                return _timeToComplete;
            }
            set
            {
                // Remaining time in ticks. ProgressionReport computes it, and UpdateStates resets
                // it to 0 on every Active, Done or Suspended transition.
                _timeToComplete = value;
                OnPropertyChanged("TimeToComplete");
            }

        }
        
        public int FileProgression
        {
            get
            {
                return fileProgression;
            }
            set
            {
                // Only a changed value updates the field and notifies.
                if (fileProgression != value)
                {
                    fileProgression = value;
                    OnPropertyChanged("FileProgression");
                }
            }
        }

        public Visibility FileProgressionVisibility
        {
            get
            {
                return fileProgressionVisibility;
            }
            set
            {
                // Only a changed value updates the field and notifies.
                if (fileProgressionVisibility != value)
                {
                    fileProgressionVisibility = value;
                    OnPropertyChanged("FileProgressionVisibility");
                }
            }
        }

        public bool IsCancelationAllowed
        {
            get
            {
                return isCancelationAllowed;
            }
            set
            {
                // Only a changed value updates the field and notifies.
                if (value != isCancelationAllowed)
                {
                    isCancelationAllowed = value;
                    OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        /// <summary>
        ///     Operation descriptions progression.
        /// </summary>
        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get
            {
                return processInfos;
            }
            set
            {
                // A replacement collection must keep the four rows in the same order, because
                // UpdateStates and FileProgressionReport index into it directly.
                processInfos = value;
                OnPropertyChanged("ProcessInfos");
            }
        }

        /// <summary>
        /// Assigned once in the constructor.
        /// </summary>
        public ICommand CancelCreationCommand { get; private set; }
        #endregion Properties

        /// <summary>
        /// Handler callback raised when the media must be reinserted before verification. The
        /// message box is shown on the UI thread with no result callback.
        /// </summary>
        private static void ReInsertMediaMessage()
        {
            UILoger.Log("ReInsertMediaMessage");
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_INSERT_MEDIA_STRING"), MessageBoxButton.Ok, null);
                        }));
        }

        /// <summary>
        /// Result callback of the success message box. It ignores the pressed button, resets the
        /// taskbar, replaces the sub view with a fresh recover page and returns true.
        /// </summary>
        private static bool GoToRecoverPage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            RecoverSpaceView recover = new RecoverSpaceView();
            recover.VM = new RecoverSpaceViewModel();
            ViewBase.ChangeSubView(recover, true);
            return true;
        }

        /// <summary>
        /// Result callback of the failure message boxes. It ignores the button, resets the taskbar
        /// and replaces the main view with a new home page.
        /// </summary>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            Home home = new Home();
            home.VM = new HomeViewModel();
            ViewBase.ChangeMainView(home, true);
            return true;
        }

        /// <summary>
        /// Builds one activity record from the current user selection. Any exception while reading
        /// the selection or adding the record is logged and swallowed, so the completion flow
        /// continues whatever happens here.
        /// </summary>
        private static void AddInActivityLog(bool isSuccess, string msg)
        {
            try
            {
                RecoveryMediaInfo info = new RecoveryMediaInfo
                {
                    ComponentID = Component.RecoveryMedia,
                    Success = isSuccess,
                    ErrorMessage = msg,
                    Date = DateTime.Now,
                    IsUSB = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb,
                    MediaType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType,
                    NbMedia = (int)ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.TotalMedia
                };
                // The record carries the drive's media type and media count (cast to int)
                // alongside the outcome and message.
                ActivityLogHandler.Instance.AddActivity(info);
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("Unable to Add in Activity log {0} Stack {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        ///     Executed when the CancelCreation command becomes active or inactive.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        /// <returns><c>true</c> if the command can be executed.</returns>
        private static bool OnCanCancelCreation(object o)
        {
            // Cancellation is offered unconditionally; the confirmation dialog is the only gate.
            return true;
        }

        /// <summary>
        /// Each started or finished handler sets the taskbar state on the calling thread. It then
        /// runs UpdateStates synchronously on the dispatcher, because ProcessInfos is bound to the
        /// UI; Invoke blocks the archiving thread until the row update is done.
        /// </summary>
        private void InitializingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(0, ProcessControlState.Active);
                        }));
        }

        /// <summary>
        /// Initialization done: row 0 becomes Done with Progression 100, and the taskbar switches
        /// to Normal for the copy phase.
        /// </summary>
        private void InitializingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(0, ProcessControlState.Done);
                        }));
        }

        /// <summary>
        /// Copy begins: row 0 is forced to Done and row 1 becomes Active, which resets progress and
        /// the start time.
        /// </summary>
        private void CopyStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(1, ProcessControlState.Active);
                        }));
        }

        /// <summary>
        /// Copy done: row 1 becomes Done and the taskbar returns to Indeterminate.
        /// </summary>
        private void CopyFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(1, ProcessControlState.Done);
                        }));
        }

        /// <summary>
        /// Burning begins on row 2, the row that also shows the current file name.
        /// </summary>
        private void BurningStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(2, ProcessControlState.Active);
                        }));
        }

        /// <summary>
        /// Burning done: row 2 becomes Done.
        /// </summary>
        private void BurningFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(2, ProcessControlState.Done);
                        }));
        }

        /// <summary>
        /// Verifying begins on the last row, index 3, with an indeterminate taskbar.
        /// </summary>
        private void VerifyingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            UpdateStates(3, ProcessControlState.Active);
                        }));
        }

        private void VerifyingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            // After the last row is marked Done, the elapsed timer stops, so
                            // TimeElapsed keeps the total duration.
                            UpdateStates(3, ProcessControlState.Done);
                            // US#297 - Autocompletion du temps restant
                            _elapsedTimer.Stop();
                        }));
        }

        /// <summary>
        /// First marks every row below the given index Done, so skipped finish notifications still
        /// leave earlier rows complete. It then sets the target row's state, for example: (2,
        /// Active) marks rows 0 and 1 Done, sets Progression and TimeToComplete to 0, records the
        /// start tick and makes row 2 Active. An index outside 0 to 3 throws from the collection.
        /// </summary>
        private void UpdateStates(int processToUpdateIndex, ProcessControlState state)
        {
            UILoger.LogStringFormatted(LogLevelEnum.eDebug,
                                    "UpdateStates: processToUpdateIndex={0} state={1}",
                                    processToUpdateIndex,
                                    state);
            for (int i = 0; i < processToUpdateIndex; ++i)
            {
                ProcessInfos[i].State = ProcessControlState.Done;
            }

            switch (state)
            {
                case ProcessControlState.Active:
                    Progression = 0;
                    TimeToComplete = 0;
                    // The start tick of the active step; ProgressionReport measures elapsed time
                    // for its estimate from this value.
                    _timeStart = DateTime.Now.Ticks;
                    break;
                case ProcessControlState.Done:
                    Progression = 100;
                    TimeToComplete = 0;
                    break;
                // Suspended is handled like Done: the bar is filled and the estimate cleared.
                case ProcessControlState.Suspended:
                    Progression = 100;
                    TimeToComplete = 0;
                    break;
                // Other states, such as Inactive, change only the row itself.
                default: break;
            }
            ProcessInfos[processToUpdateIndex].State = state;
        }

        /// <summary>
        /// Runs on the worker thread. If the argument is not a DeviceType, the method returns with
        /// no result, which the completion handler treats as an error.
        /// </summary>
        private void BgwBurnRmcDoWork(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is DeviceType))
            {
                return;
            }

            // Stored in a field so ConfirmCancellationCallback can abort it; the field stays null
            // until the worker reaches this point.
            recoveryMediaHandler = new RecoveryMediaHandler
            {
                BurningNotifier = new BurningNotifier
                {
                    CopyProgression = ProgressionReport,
                    InitializingStartedHandler = InitializingStartedHandler,
                    InitializingFinishedHandler = InitializingFinishedHandler,
                    CopyStartedHandler = CopyStartedHandler,
                    CopyFinishedHandler = CopyFinishedHandler,
                    BurningStartedHandler = BurningStartedHandler,
                    BurningFinishedHandler = BurningFinishedHandler,
                    VerifyingStartedHandler = VerifyingStartedHandler,
                    VerifyingFinishedHandler = VerifyingFinishedHandler,
                    ReInsertMediaForVerification = ReInsertMediaMessage,
                    FileCopyProgression = FileProgressionReport
                }
            };

            recoveryMediaHandler.SetDeviceType(e.Argument as DeviceType);
            // The volume names come from translated strings. The mode passed here, and to
            // StartArchiving, is ArchiverMode.Usb; the device type is set separately through
            // SetDeviceType.
            recoveryMediaHandler.SetVolumeName(ArchiverMode.Usb,
                                            TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_RMC_129"),
                                            TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_RMC_131"),
                                            TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_RMC_137"));

            // StartArchiving blocks this thread while the notifier callbacks fire. Its return
            // value becomes the worker result that the completion handler reads.
            e.Result = recoveryMediaHandler.StartArchiving(ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive, ArchiverMode.Usb);
        }

        private void BgwBurnRmcRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Logs the exception when there is one, otherwise the result.
            UILoger.LogStringFormatted(LogLevelEnum.eDebug, "ErrorCode: {0}", e.Error ?? e.Result);
            ViewBase.UnLockUI();
            // Defaults to Error, so an exception, a null result or a result of another type all
            // reach the final else branch.
            creationErrorCode = ErrorCode.Error;
            if (e.Error == null && e.Result != null && e.Result is ErrorCode)
            {
                creationErrorCode = e.Result as ErrorCode;
            }

            // Success: ends the taskbar progress, fills the bar, then updates the dashboard and
            // logs success.
            if (creationErrorCode == ErrorCode.Success)
            {
                TaskBarManagerInfoView.GetInstance().EndState(true);
                Progression = 100;
                var runTime = DateTime.Now;
                UpdateDashBoard(runTime);
                AddInActivityLog(true, string.Empty);
            }
            else if (creationErrorCode == ErrorCode.Aborted)
            {
                // Aborted: the same translated text is logged and shown, then the user returns to
                // the home page.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(false, TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_014"));
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_014"), MessageBoxButton.Ok, GoToHomePage);
            }
            else if (creationErrorCode == ErrorCode.CopyFailed)
            {
                // CopyFailed and the fallback branch below log and show the same text and both
                // navigate home.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(false, TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_016"));
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_016"), MessageBoxButton.Ok, GoToHomePage);
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddInActivityLog(false, TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_016"));
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_016"), MessageBoxButton.Ok, GoToHomePage);
            }
        }

        /// <summary>
        /// Writes the completion time into the dashboard and pulse info, choosing the USB field or
        /// the media field by selection. It then recomputes the protection index and stores it in
        /// both, saves everything, increments the archive count and shows the success message that
        /// leads to the recover page.
        /// </summary>
        private void UpdateDashBoard(DateTime runTime)
        {
            // A null dashboard skips the field update but is still passed to SaveDashBoardInfo.
            var dashboardInfo = STUICore.DashBoard.DashBoardInfoHandler.GetDashBoardInfo();

            if (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb)
            {
                if (dashboardInfo != null) dashboardInfo.AdrUsb = runTime;
                if (STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo != null) STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.AdrUsb = runTime;
            }
            else
            {
                if (dashboardInfo != null) dashboardInfo.AdrMedia = runTime;
                if (STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo != null) STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.AdrMedia = runTime;
            }
            STUICore.DashBoard.DashBoardInfoHandler.SaveDashBoardInfo(dashboardInfo);

            // The index is recomputed after the dashboard save that stores the new date.
            DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
            if (STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo != null) STUICore.Pulse.PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

            // The dashboard is fetched again after that save, so the index is written to the newly
            // read instance.
            var dashBoardInfo = STUICore.DashBoard.DashBoardInfoHandler.GetDashBoardInfo();
            if (dashBoardInfo != null) dashBoardInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
            STUICore.DashBoard.DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);

            // Pulse info is saved once, after both the date and the index have been set on it.
            STUICore.Pulse.PulseXmlManager.GetInstance().SavePulseInfo();

            // The count is incremented with the same runTime that was stamped on the dashboard.
            STUICore.RecoveryMedia.Adr.AdrArchiveCountManagement.IncrementAdrArchivingCount(runTime);
            ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_END_004"), MessageBoxButton.Ok, GoToRecoverPage);
        }

        /// <summary>
        /// Copy progress from the handler thread, applied on the dispatcher. The remaining time is
        /// the elapsed time since step start × (100 − percent) / percent. Example: 30 s elapsed at
        /// 25% gives 30 × 75 / 25 = 90 s, stored in ticks.
        /// </summary>
        private void ProgressionReport(int progressionValue)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                            TaskBarManagerInfoView.GetInstance().EndState(true);
                            // Sets the bar, and through the Progression setter the taskbar value,
                            // for this report.
                            Progression = progressionValue;
                            // US#297 - Autocompletion du temps restant
                            if (progressionValue > 0)
                            {
                                // The percent > 0 guard avoids division by zero; at 0% the
                                // previous estimate, reset to 0 on activation, remains.
                                long _timeNow = DateTime.Now.Ticks;
                                TimeToComplete = (_timeNow - _timeStart) * (100 - progressionValue) / progressionValue;
                            }
                        }));
        }
        
        /// <summary>
        /// Called by the handler for each copied file. It sets the per-file percentage and puts the
        /// file name on row 2, the burning row.
        /// </summary>
        private void FileProgressionReport(int progressionValue, string newFile)
        {
            FileProgression = progressionValue;
            ProcessInfos[2].CurrentFile = newFile;
        }

        /// <summary>
        /// Result of the cancel confirmation. Yes clears IsCancelationAllowed and asks the handler
        /// to abort; the worker then finishes and its result code drives the completion branches.
        /// Any other answer restores the Normal taskbar state set aside by CancelCreation.
        /// </summary>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;
                recoveryMediaHandler.AbortProcess();
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
            }
            return true;
        }

        /// <summary>
        ///     Executed when the CancelCreation command is invoked.
        /// </summary>
        /// <param name="o">The command parameter.</param>
        private void CancelCreation(object o)
        {
            // The taskbar shows Paused while the confirmation dialog is open;
            // ConfirmCancellationCallback restores it if the user declines.
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Paused;
            ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YesNo, ConfirmCancellationCallback);
        }
    }
}
