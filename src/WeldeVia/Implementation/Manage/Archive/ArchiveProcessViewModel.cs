/*
 * Runs a recovery-media archive as a chain of three background workers and reports it through five
 * step rows, a progress value, a remaining-time estimate and the taskbar. The constructor locks
 * the UI, keeps the machine powered and starts the first worker, which hands RecoveryMediaHandler
 * a BurningNotifier whose callbacks move the step rows forward on the UI dispatcher. If that
 * worker reports success, a second worker restores the image list from its ".copy" file and
 * removes the local recovery point. A third worker then runs the indexer's DeleteFullSystemBackup.
 * Failure or cancellation logs the activity, shows a message and navigates away.
 */
#region

using System;
using System.Windows.Input;
using STCommonData;
using STUICore.ActivityLog;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;
using STUICore.Migration;
using STUICore.Power;
using STUICore.RecoveryMedia;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Migration;
using TranslateFrmk;

#endregion

namespace WeldeVia.Implementation.Manage.Archive
{
    #region

    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Component = STUICore.ActivityLog.Component;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Shell;
    using System.Windows.Threading;
    using STUIComponents.Indexer;
    using STUIComponents.RecoveryMedia;
    using STUIComponents.SystemBackup;
    using WeldeVia.Implementation.Migration;
    using STUIViews.Migration;
    using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
    using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

    #endregion

    public class ArchiveProcessViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Order matters here: ProcessInfos must exist before the worker starts, because the
        /// notifier callbacks index into it. The timer and worker are also started last, once every
        /// field they touch is set.
        /// </summary>
        public ArchiveProcessViewModel()
        {
            Progression = 0;
            FileProgression = 0;
            // The per-file progress bar is shown only for USB targets. FileProgressionReport still
            // sets FileProgression and the current file whatever the device type.
            FileProgressionVisibility = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb
                                            ? Visibility.Visible
                                            : Visibility.Collapsed;
            IsCancelationAllowed = true;
            CancelCreationCommand = new DelegateCommand<object>(CancelCreation, OnCanCancelCreation);

            // The rows are addressed by position throughout the class: 0 initializing, 1 copy, 2
            // burning, 3 verifying, 4 the post-archive step. UpdateStates, FileProgressionReport
            // (row 2) and the completion handlers depend on this order and on there being exactly
            // five rows.
            ProcessInfos = new ObservableCollection<ProcessInfo>
                               {
                                   new ProcessInfo
                                       {
                                           Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_001"),
                                           State = ProcessControlState.WaitingExecution,
                                       },
                                   new ProcessInfo
                                       {
                                           Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_002"),
                                           State = ProcessControlState.WaitingExecution,
                                       },
                                   new ProcessInfo
                                       {
										   DescriptionEx = GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"),
                                           Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_003"),
                                           State = ProcessControlState.WaitingExecution,
                                       },
                                   new ProcessInfo
                                       {
                                           Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_023"),
                                           State = ProcessControlState.WaitingExecution,
                                       },
                                     new ProcessInfo
                                       {
                                           Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_070"),
                                           State = ProcessControlState.WaitingExecution,
                                       }
                               };

            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            // The lock and continuous-power request stay in force for the whole chain. UnLockUI is
            // called in the worker completion handlers, and RestorePowerState only in
            // GoToHomePage.
            ViewBase.LockUI();
            PowerNativeMethods.SetContinuousPower();
            DeviceType deviceType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb
                                        ? DeviceType.Usb
                                        : DeviceType.Odd;
            // DateTime.MinValue.Ticks is 0, so the elapsed counter starts at zero ticks and the
            // view receives a raw tick count.
            TimeElapsed = DateTime.MinValue.Ticks;
            // A DispatcherTimer raises Tick on the UI thread once a second until it is stopped,
            // either in BgwIndexerRunWorkerCompleted or in ConfirmCancellationCallback.
            _elapsedTimer = new DispatcherTimer()
                                {
                                    Interval = new TimeSpan(0, 0, 1)
                                };
            _elapsedTimer.Tick += IncreaseTime;
            _elapsedTimer.Start();
            var bgwBurnRmc = new BackgroundWorker();
            bgwBurnRmc.DoWork += BgwBurnRmcDoWork;
            bgwBurnRmc.RunWorkerCompleted += BgwBurnRmcRunWorkerCompleted;
            // The device type travels as the worker argument. BgwBurnRmcDoWork returns with no
            // result if the argument is not a DeviceType, and the completion handler then takes
            // the Error path.
            bgwBurnRmc.RunWorkerAsync(deviceType);
        }
        private void IncreaseTime(object sender, EventArgs e)
        {
            // Each tick adds one second, which is 10,000,000 ticks, so after 3 ticks TimeElapsed
            // is 30,000,000. The Invoke runs the increment on the dispatcher thread and waits for
            // it to finish.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(()=>{
                                TimeElapsed += new TimeSpan(0,0,1).Ticks;
            }));
        }
        #endregion

        #region Public properties

        /// <summary>
        /// The setter also pushes the value to the taskbar progress. Both the taskbar and the
        /// change notification are skipped when the value is unchanged.
        /// </summary>
        public int Progression
        {
            get { return progression; }
            set
            {
                if (value != progression)
                {
                    progression = value;
                    TaskBarManagerInfoView.GetInstance().ProgressValue = progression;
                    OnPropertyChanged("Progression");
                }
            }
        }
        /// <summary>
        /// The value is a count of DateTime ticks rather than a TimeSpan, and PropertyChanged is
        /// raised on every set, even when the value is the same.
        /// </summary>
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
        /// This is the remaining-time estimate in ticks, written by ProgressionReport. UpdateStates
        /// resets it to 0 whenever a step starts, succeeds or fails.
        /// </summary>
        public long TimeToComplete
        {
            get { return _timeToComplete; }
            set
            {
                _timeToComplete = value;
                OnPropertyChanged("TimeToComplete");
            }
        }
        /// <summary>
        /// This is the progress of the current file, fed by FileProgressionReport. It is separate
        /// from the overall Progression.
        /// </summary>
        public int FileProgression
        {
            get { return fileProgression; }
            set
            {
                if (fileProgression != value)
                {
                    fileProgression = value;
                    OnPropertyChanged("FileProgression");
                }
            }
        }

        public Visibility FileProgressionVisibility
        {
            get { return fileProgressionVisibility; }
            set
            {
                if (fileProgressionVisibility != value)
                {
                    fileProgressionVisibility = value;
                    OnPropertyChanged("FileProgressionVisibility");
                }
            }
        }

        public bool IsCancelationAllowed
        {
            get { return isCancelationAllowed; }
            set
            {
                if (value != isCancelationAllowed)
                {
                    isCancelationAllowed = value;
                    OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }
        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get { return processInfos; }
            set
            {
                processInfos = value;
                OnPropertyChanged("ProcessInfos");
            }
        }

        /// <summary>
        /// Bound to CancelCreation; its can-execute check always returns true.
        /// </summary>
        public ICommand CancelCreationCommand { get; private set; }

        #endregion

        #region Private Methods
        /// <summary>
        /// Called by the handler through the notifier when the media must be put back in for
        /// verification. It only shows an OK box with no callback, so it does not change any step
        /// state.
        /// </summary>
        private static void ReInsertMediaMessage()
        {
            UILoger.Log("ReInsertMediaMessage");
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                      {
                                                                                          ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_INSERT_MEDIA_STRING"), MessageBoxButton.OK,
                                                                                                              null);
                                                                                      }));
        }

        /// <summary>
        /// Records the outcome in the activity log as a full system backup archive. Any exception
        /// is logged and swallowed, such as a NullReferenceException when SelectedDrive is null, so
        /// logging never breaks the completion flow.
        /// </summary>
        private static void LogActivity(string errorMsg, bool succeed)
        {
            try
            {
                int nbMedia = (int)ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.TotalMedia;
                MediaType mediaType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType;
                // A zero or negative media count from the drive is stored as 0.
                if (nbMedia <= 0)
                {
                    nbMedia = 0;
                }
                // Creating Log object:
                var info = new ArchivingInfo
                {
                    ComponentID = Component.FullSystemBackup,
                    Success = succeed,
                    ErrorMessage = errorMsg,
                    Date = DateTime.Now,
                    NbMedia = nbMedia,
                    MediaType = mediaType
                };

                ActivityLogHandler.Instance.AddActivity(info);
            }
            catch (Exception ex)
            {
                UILoger.Log(ex.Message);
            }
        }
        /// <summary>
        /// Callback for the final "done" message. It clears the taskbar state and then moves either
        /// to the migration flow or to the home view. Unlike GoToHomePage, it does not call
        /// RestorePowerState.
        /// </summary>
        private static bool GoNextStep(STUIMvvmCommon.Service.MessageBoxResult messageboxresult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            if(MigrationSingleton.Instance.IsMigrationMode)
            {
                // In migration mode the registry step is set to "1" before the migration main view
                // and its end sub-view are shown.
                RegistryHelper.WriteInRegistryDataSafe("CurrentMigrationStep", "1");
                var migrationMainView = new MigrationMainView {VM = new MigrationMainViewModel(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_019"))};
                ViewBase.ChangeMainView(migrationMainView);

                var migrationEndView = new MigrationEndView { VM = new MigrationEndViewModel() };
                ViewBase.ChangeSubView(migrationEndView);
            }
            else
            {
                var homeView = new Home {VM = new HomeViewModel()};
                ViewBase.ChangeMainView(homeView);
            }

            return true;
        }

        /// <summary>
        /// Callback for the failure messages. It clears the taskbar, restores the power state
        /// requested in the constructor, and shows either the migration notification view or the
        /// home view.
        /// </summary>
        private static bool GoToHomePage(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            PowerNativeMethods.RestorePowerState();
            if (MigrationSingleton.Instance.IsMigrationMode)
            {
                var migrationTestAndCutView = new MigrationNotificationView { VM = new MigrationNotificationViewModel() };
                ViewBase.ChangeMainView(migrationTestAndCutView);
            }
            else
            {
            var homeView = new Home {VM = new HomeViewModel()};
            ViewBase.ChangeMainView(homeView);
            }
            return true;
        }

        /// <summary>
        /// Always enabled. The command does not look at IsCancelationAllowed, so that property
        /// affects only whatever reads it.
        /// </summary>
        private static bool OnCanCancelCreation(object o)
        {
            return true;
        }
        /// <summary>
        /// The notifier callbacks may arrive off the UI thread. Each one sets the taskbar state
        /// directly and marshals the step update to the dispatcher with a synchronous Invoke, so
        /// the caller waits until the row has changed.
        /// </summary>
        private void InitializingStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(0, ProcessControlState.InProgress)));
        }

        private void InitializingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(0, ProcessControlState.Succeeded)));
        }

        private void CopyStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            // The copy step restarts the time base for the remaining-time estimate.
            // UpdateStates(1, InProgress) already sets _timeStart, so the second assignment only
            // moves it a few moments later.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(()=>
                                                                                       {
                                                                                           UpdateStates(1, ProcessControlState.InProgress);
                                                                                           _timeStart = DateTime.Now.Ticks;
                                                                                       }));
        }

        private void CopyFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(1, ProcessControlState.Succeeded)));
        }

        private void BurningStartedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(2, ProcessControlState.InProgress)));
        }

        private void BurningFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(2, ProcessControlState.Succeeded)));
        }

        private void VerifyingStartedHandler()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(3, ProcessControlState.InProgress)));
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
        }

        private void VerifyingFinishedHandler()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(3, ProcessControlState.Succeeded)));
        }

        /// <summary>
        /// Called when another disc is needed. Every row goes back to waiting, the taskbar is
        /// paused and the user is asked with OK/Cancel. OK resumes the taskbar and Cancel aborts,
        /// both through ConfirmMediaInsertinnCallback.
        /// </summary>
        private void InsertNewMediaHandler()
        {
            try
            {
                UILoger.Log("Enter InsertNewMediaHandler");
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)ResetStates);
                MediaType mediaType = MediaType.None;
                // The media type defaults to None when there is no selection or no selected drive,
                // and that value is formatted into the prompt.
                if ((ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection != null) && 
                    (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive != null))
                {
                    mediaType = ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.MediaType;
                }
                UILoger.Log("About to display message for inserting new media");
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Paused;
                // This runs as a synchronous Invoke, so the thread that raised the notification is
                // held until ShowMessageBox returns.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    ViewModelFactory.ShowMessageBox(
                        string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_RMC_144"), mediaType),
                        MessageBoxButton.OKCancel, ConfirmMediaInsertinnCallback)));
            }
            catch (Exception eXC)
            {
                // Any failure while preparing the prompt is only logged. In that case no prompt is
                // shown and the taskbar may stay paused.
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred while requesting next media: {0} Stack {1}",
                                           eXC.Message, eXC.StackTrace));
            }
        }

        /// <summary>
        /// Moves the step rows forward. Every row before the index becomes Succeeded, and the
        /// target row gets the given state. For example, UpdateStates(2, InProgress) marks rows 0
        /// and 1 Succeeded, sets Progression and TimeToComplete to 0, restarts _timeStart and marks
        /// row 2 InProgress. An index outside 0..4 throws from the collection indexer.
        /// </summary>
        private void UpdateStates(int processToUpdateIndex, ProcessControlState state)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "UpdateStates: processToUpdateIndex={0} state={1}", processToUpdateIndex, state));
            // Earlier rows are forced to Succeeded, so a notifier that skips a step's Finished
            // callback still leaves the rows consistent.
            for (int i = 0; i < processToUpdateIndex; i++)
            {
                ProcessInfos[i].State = ProcessControlState.Succeeded; // Update le process precedent à l'état "Succédé"
            }

            switch (state)
            {
                case ProcessControlState.InProgress:
                    Progression = 0;
                    TimeToComplete = 0;
                    _timeStart = DateTime.Now.Ticks;
                    break;
                // Success and failure both show a full bar and clear the estimate.
                // WaitingExecution leaves the progress values untouched.
                case ProcessControlState.Succeeded:
                    Progression = 100;
                    TimeToComplete = 0;
                    break;
                case ProcessControlState.Failed:
                    Progression = 100;
                    TimeToComplete = 0;
                    break;
                case ProcessControlState.WaitingExecution:
                    break;
            }
            ProcessInfos[processToUpdateIndex].State = state;
        }

        /// <summary>
        /// Puts every row back to waiting, without touching Progression or the timer. Only
        /// InsertNewMediaHandler uses it, before asking for the next media.
        /// </summary>
        private void ResetStates()
        {
            UILoger.Log("Enter ResetStates");
            foreach (ProcessInfo processInfo in ProcessInfos)
            {
                processInfo.State = ProcessControlState.WaitingExecution;
            }
        }

        /// <summary>
        /// Runs on a worker thread. It builds the media handler, wires every notifier callback to
        /// this view model, sets device and volume names, registers the recovery points for the
        /// expected media count and then archives synchronously. The result is an ErrorCode from
        /// StartArchiving, or false on exception.
        /// </summary>
        private void BgwBurnRmcDoWork(object sender, DoWorkEventArgs e)
        {

            if (!(e.Argument is DeviceType))
            {
                return;
            }

            // The handler is kept in a field so that ConfirmCancellationCallback can call
            // AbortProcess on it later.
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
                                                  InsertNewMediaHandler = InsertNewMediaHandler,
                                                  ReInsertMediaForVerification = ReInsertMediaMessage,
                                                  FileCopyProgression = FileProgressionReport
                                              }
                                   };

            recoveryMediaHandler.SetDeviceType(e.Argument as DeviceType);
            recoveryMediaHandler.SetVolumeName(ArchiverMode.Delete,
                                               GenericTranslateManager.Instance.getValueByKey("IDS_RMC_128"),
                                               GenericTranslateManager.Instance.getValueByKey("IDS_RMC_128"),
                                               GenericTranslateManager.Instance.getValueByKey("IDS_RMC_134"));

            
            // TotalMedia comes from the user's selected drive and is registered with the backup
            // location before archiving starts.
            int nbMedia = (int)ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive.TotalMedia;
            LocalBackupHandler.RegisterRecoveryPointsCd(ApplicationEnvironment.GetInstance().FsbLocation, nbMedia);
            try
            {
                e.Result = recoveryMediaHandler.StartArchiving(ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive, ArchiverMode.All);
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Error while Archiving: {0} Stack {1}", ex.Message, ex.StackTrace));
                // Storing false rather than an ErrorCode makes the completion handler fall back to
                // its Error default, which produces the generic failure message.
                e.Result = false;
            }
        }

        /// <summary>
        /// Runs when the burn worker ends and decides the next step. Success starts the archiving
        /// worker with the FSB location. Aborted shows one message, and any other code shows
        /// another. All three failure paths log the activity and return to the home page through
        /// GoToHomePage.
        /// </summary>
        private void BgwBurnRmcRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.LogStringFormatted(LogLevelEnum.Error, "ErrorCode: {0}", e.Result);
            ViewBase.UnLockUI();
            // Error is the default, so a null result, a bool result or any non-ErrorCode result is
            // treated as a failure.
            creationErrorCode = STUIComponents.RecoveryMedia.ErrorCode.Error;
            if (e.Result != null && e.Result is STUIComponents.RecoveryMedia.ErrorCode)
            {
                creationErrorCode = e.Result as STUIComponents.RecoveryMedia.ErrorCode;
            }
            if (creationErrorCode == STUIComponents.RecoveryMedia.ErrorCode.Success)
            {
                Progression = 100;
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
                // Row 4 becomes InProgress, which also marks rows 0 to 3 Succeeded and resets the
                // bar to 0 for the archiving phase.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateStates(4, ProcessControlState.InProgress)));
                var bgwArchiving = new BackgroundWorker();
                bgwArchiving.DoWork += BgwArchivingDoWork;
                bgwArchiving.RunWorkerCompleted += BgwArchivingRunWorkerCompleted;
                bgwArchiving.RunWorkerAsync(ApplicationEnvironment.GetInstance().FsbLocation);
                // The success entry is logged as soon as archiving is started, before the archive
                // and indexing workers have finished.
                LogActivity(string.Empty, true);
            }
            else
            {
                // This is the code expected after a user cancellation. It shows the same text as
                // the cancel confirmation prompt.
                if (creationErrorCode == STUIComponents.RecoveryMedia.ErrorCode.Aborted)
                {
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    LogActivity(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_033"), false);
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_033"), MessageBoxButton.OK, GoToHomePage);
                }
				else if (creationErrorCode == STUIComponents.RecoveryMedia.ErrorCode.CopyFailed)
                {
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    LogActivity(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_034"), false);
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_034"), MessageBoxButton.OK, GoToHomePage);
                }
                else
                {
					// Error codes other than Success and Aborted end with the same text and log
					// entry as CopyFailed.
					TaskBarManagerInfoView.GetInstance().EndState(false);
                    LogActivity(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_034"), false);
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_034"), MessageBoxButton.OK, GoToHomePage);
                }
            }
        }
       
        /// <summary>
        /// Runs on a worker thread. Nothing happens unless the argument is a BkpDrvInfo, and the
        /// completion handler starts indexing either way.
        /// </summary>
        private void BgwArchivingDoWork(object sender, DoWorkEventArgs e)
        {
            if ((e.Argument == null) || !(e.Argument is BkpDrvInfo))
            {
                return;
            }
            ArchiveFullSystemBackup(e.Argument as BkpDrvInfo);
        }

        /// <summary>
        /// Indexing starts whether or not archiving succeeded, because this worker's result and
        /// error are not inspected.
        /// </summary>
        private void BgwArchivingRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            StartIndexing();
        }
       
        /// <summary>
        /// Runs on the archiving worker, so the progress updates are raised from a background
        /// thread. The bar moves 0, 15, 33, 66 as the image list is restored, the recovery point is
        /// deleted and the image is unregistered. Only the file restore is wrapped in try/catch, so
        /// a failure in the later calls ends the worker and skips the remaining progress values.
        /// </summary>
        private void ArchiveFullSystemBackup(BkpDrvInfo currentDriveInfo)
        {
            ProgressionReport(0);
            // The ".copy" file is the saved version of the image list. Its lines are written back
            // over the live list path.
            string sourcePath = SystemEnvironment.GetInstance().GetImageLstPath() + ".copy";
            string destPath = SystemEnvironment.GetInstance().GetImageLstPath();
            try
            {
                // The copy goes line by line, so line endings are rewritten with the writer's
                // newline. The StreamWriter truncates any existing destination file.
                using (var inputFile = new StreamReader(sourcePath))
                using (var outputFile = new StreamWriter(destPath))
                {
                    string line;
                    while ((line = inputFile.ReadLine()) != null)
                    {
                        outputFile.WriteLine(line);
                    }
                }
                // The saved copy is deleted only after both streams are closed. If the copy
                // throws, the ".copy" file is left in place and the error is only logged.
                File.Delete(sourcePath);
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("Error move from {0} to {1}: {2}",
                           sourcePath, destPath, ex.Message);
            }
			// Elapsed time since the last step start drives ProgressionReport's estimate, so these
			// fixed values also yield a remaining-time figure.
			ProgressionReport(15);
                var localBackup = new LocalBackupHandler();
                localBackup.DeleteRecoveryPoint(currentDriveInfo.FullPathRepoLocation, 0);
                ProgressionReport(33);

                localBackup.UnRegisterImage(currentDriveInfo.FullPathRepoLocation);
                ProgressionReport(66);
        }

        /// <summary>
        /// A third BackgroundWorker is started from the archiving completion handler. Its DoWork
        /// runs the indexer and its completion ends the whole process.
        /// </summary>
        private void StartIndexing()
        {
            UILoger.Log("Enter StartIndexing");

            var worker = new BackgroundWorker();
            worker.DoWork += BgwIndexerDoWork;
            worker.RunWorkerCompleted += BgwIndexerRunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        private void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            // The field is preset to Error and changed only by the IndexationDone callback. If the
            // indexer never calls back, the end state is reported as a failure.
            indexationErrorCode = STUIComponents.Indexer.ErrorCode.Error;
            try
            {
                var indexerHandler = new IndexerHandler {IndexingDoneHandler = IndexationDone};
                UILoger.Log("Start DeleteFullSystemBackup");
               // e.Result is set, but the completion handler reads indexationErrorCode instead of
               // the result.
               e.Result = indexerHandler.DeleteFullSystemBackup(ApplicationEnvironment.GetInstance().FsbLocation.FullPathRepoLocation);
            }
            catch (Exception eXC)
            {
                UILoger.LogErrorStringFormatted(
                    "Error while launching DeleteFullSystemBackup: {0} Stack {1}", eXC.Message, eXC.StackTrace);
            }
        }

        /// <summary>
        /// Ends the process on the UI thread. It unlocks the UI, stops the elapsed timer and marks
        /// row 4 and all rows before it Succeeded whatever the indexation code. It then records the
        /// archive date and shows the end message, whose OK leads to GoNextStep.
        /// </summary>
        private void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.LogStringFormatted(LogLevelEnum.Error, "Indexation Done: {0}", indexationErrorCode);
            ViewBase.UnLockUI();
			_elapsedTimer.Stop();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                  (Action)(() => UpdateStates(4, ProcessControlState.Succeeded)));
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { Progression = 100; }));
            UserCfgTool.UpdateLastArchiveDate(DateTime.Now);
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_END_011"), MessageBoxButton.OK, GoNextStep);
            // The taskbar shows success for any indexation code except Error. The row display has
            // already been set to Succeeded.
            TaskBarManagerInfoView.GetInstance().EndState(indexationErrorCode != STUIComponents.Indexer.ErrorCode.Error);
        }

        /// <summary>
        /// Callback from IndexerHandler. It stores the code for BgwIndexerRunWorkerCompleted to
        /// read after the worker ends.
        /// </summary>
        private void IndexationDone(STUIComponents.Indexer.ErrorCode errorCode)
        {
            UILoger.LogStringFormatted(LogLevelEnum.Error, "Indexation Done: {0}", errorCode);
            indexationErrorCode = errorCode;
        }

        /// <summary>
        /// Sets the bar and estimates the remaining ticks as elapsed × (100 − p) / p. For example,
        /// 20 s elapsed at 25% gives 20 s × 75 / 25 = 60 s. At p = 0 the estimate is left
        /// unchanged, which avoids a division by zero.
        /// </summary>
        private void ProgressionReport(int progressionValue)
        {
            Progression = progressionValue;
            if (progressionValue > 0)
            {
                long timeCurrent = DateTime.Now.Ticks;
                TimeToComplete = (timeCurrent - _timeStart) * (100 - progressionValue) / progressionValue;
            }
        }

        /// <summary>
        /// Only row 2, the burning step, shows the file currently being written.
        /// </summary>
        private void FileProgressionReport(int progressionValue, string newFile)
        {
            FileProgression = progressionValue;
            ProcessInfos[2].CurrentFile = newFile;
        }

        /// <summary>
        /// Handles the insert-media prompt. Cancel goes through the cancellation path as if the
        /// user had already answered Yes, and OK only resumes the taskbar progress.
        /// </summary>
        private bool ConfirmMediaInsertinnCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Cancel)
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
        /// On Yes it blocks further cancellation, stops the elapsed timer and asks the media
        /// handler to abort. It then restores the image list from its ".copy" file in the same way
        /// as ArchiveFullSystemBackup. Any other answer does nothing.
        /// </summary>
        private bool ConfirmCancellationCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;
				_elapsedTimer.Stop();
                // After the abort, the burn worker is expected to end with an Aborted code. The
                // completion handler then logs the activity and navigates home.
                recoveryMediaHandler.AbortProcess();
                string sourcePath = SystemEnvironment.GetInstance().GetImageLstPath() + ".copy";
                string destPath = SystemEnvironment.GetInstance().GetImageLstPath(); 
                try
                {
                    using (var inputFile = new StreamReader(sourcePath))
                    using (var outputFile = new StreamWriter(destPath))
                    {
                        string line;
                        while ((line = inputFile.ReadLine()) != null)
                        {
                            outputFile.WriteLine(line);
                        }
                    }
                    File.Delete(sourcePath);
                }
                catch (Exception ex)
                {
                    UILoger.LogErrorStringFormatted("Error move from {0} to {1}: {2}",
                               sourcePath, destPath, ex.Message);
                }
               
            }
            return true;
        }
        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Asks for confirmation with Yes/No before anything is aborted. The answer is handled by
        /// ConfirmCancellationCallback.
        /// </summary>
        private void CancelCreation(object o)
        {
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_033"), MessageBoxButton.YesNo, ConfirmCancellationCallback);
        }

        #endregion

        #region Private properties

        private int progression;
        private int fileProgression;
        private Visibility fileProgressionVisibility;
        private bool isCancelationAllowed;
        private ObservableCollection<ProcessInfo> processInfos;
        /// <summary>
        /// Written by the indexer callback and read by BgwIndexerRunWorkerCompleted, possibly on
        /// different threads.
        /// </summary>
        private STUIComponents.Indexer.ErrorCode indexationErrorCode;
        /// <summary>
        /// Created in BgwBurnRmcDoWork, so it is null until the first worker has started running.
        /// </summary>
        private RecoveryMediaHandler recoveryMediaHandler;
        private STUIComponents.RecoveryMedia.ErrorCode creationErrorCode;
        /// <summary>
        /// Start of the current step in DateTime ticks. It is set by UpdateStates on InProgress and
        /// by CopyStartedHandler, and read by ProgressionReport.
        /// </summary>
        private long _timeStart;
        /// <summary>
        /// Created and started in the constructor. It is stopped either when indexing completes or
        /// when cancellation is confirmed.
        /// </summary>
        private DispatcherTimer _elapsedTimer;
        private long _timeElapsed;
        private long _timeToComplete;
        #endregion


        
    }
}
