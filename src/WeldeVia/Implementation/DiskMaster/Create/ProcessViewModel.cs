/*
 * Drives a multi-step creation of a rescue disk on the drive the user selected, and shows each
 * step's state, a percentage and time estimates in a bound list of ProcessInfo rows. The
 * constructor builds the row list, starts an elapsed-time timer and launches a chain of
 * BackgroundWorkers in which each RunWorkerCompleted handler starts the next stage: look up the
 * backup repository, resolve the disk's full path, detect whether the drive is already a master
 * disk, create or register the disk, copy content, optionally copy ADR archives, then optionally
 * move the repository and index it. The stages share state through private fields that the handler
 * objects' callbacks set, and the row indexes passed to UpdateStates must match the order in which
 * rows were added. Failures in the create, copy and move stages end the chain with a logged
 * activity and a message box leading back to a main view; success updates the dashboard and pulse
 * data first.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using STUIComponents;
using STUIComponents.RescueDisk;
using STUICore;
using STUICore.ActivityLog;
using Component = STUICore.ActivityLog.Component;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.Pipe;
using STUICore.Pulse;
using STUICore.RecoveryMedia.Adr;
using STUICore.RecoveryMedia.Rmc;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.DiskMaster.Create;
using TranslateFrmk;
using WCFComm;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace WeldeVia.Implementation.DiskMaster.Create
{
    /// <summary>
    /// Creating an instance starts the whole process, because the constructor itself starts the
    /// first background stage; later stages read the drive choice from ApplicationEnvironment's
    /// RescueDiskUserSelection, so that choice must be set before construction.
    /// </summary>
    public class ProcessViewModel : ViewModelBase
    {
        #region Attributes

        /// <summary>
        /// Reports through its IsDiskMasterDiskDone callback whether the selected drive already
        /// holds a master disk; the constructor wires that callback to CheckDiskType.
        /// </summary>
        private readonly StMasterDiskHelper stMasterDiskHelper;

        /// <summary>
        /// Performs disk creation, copying and path lookups; the stages reassign its callback
        /// properties (DriveInfo and the two progression reports) before use, so the most recent
        /// assignment decides where results go.
        /// </summary>
        private readonly StMasterDiskHandler stMasterDiskHandler;

        /// <summary>
        /// Percentage from 0 to 100 for the current row, reset to 0 when a row starts and set to
        /// 100 when it ends or fails.
        /// </summary>
        private int progression;

        /// <summary>
        /// DateTime ticks at which the current stage began; ProgressionReport divides the time
        /// since then by the progress to estimate what remains, so each stage restamps it when it
        /// starts.
        /// </summary>
        private long _timeStart;

        /// <summary>
        /// Fires every second to advance TimeElapsed; the only call that stops it is in
        /// ProcessSucceeded.
        /// </summary>
        private DispatcherTimer _elapsedTimer;

        /// <summary>
        /// Elapsed ticks since construction; it starts at 0 and grows by 10,000,000 ticks (one
        /// second) per timer tick.
        /// </summary>
        private long _timeElapsed;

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

        /// <summary>
        /// Estimated remaining ticks for the current stage; it is set to 0 whenever a row starts,
        /// ends or fails.
        /// </summary>
        private long _timeToComplete;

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
        /// Bound flag, set to true once the disk create stage succeeds; the cancel command's
        /// CanExecute does not read it.
        /// </summary>
        private bool isCancelationAllowed;

        /// <summary>
        /// Rows shown to the user. UpdateStates addresses them by position, so the order of
        /// insertion fixes which stage owns which index.
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;

        /// <summary>
        /// Outcome of the repository move, written by MoveRepoChainEnd and read once the move
        /// worker has completed.
        /// </summary>
        private STUIComponents.SystemBackup.ErrorCode moveErrorCode;

        /// <summary>
        /// Set by CheckDiskType. GetSelectedDiskType clears it first, so if the helper never calls
        /// back, the dedicated-creation branch is taken.
        /// </summary>
        private bool isSelectedDriveDiskMaster;

        /// <summary>
        /// Outcome of indexing; BgwIndexerDoWork starts it at Error, and only IndexationDone or the
        /// no-backup branch changes it.
        /// </summary>
        private STUIComponents.Indexer.ErrorCode indexationErrorCode;

        /// <summary>
        /// Set from the repository lookup; when it is true, StartMoveFsbProcess skips the move and
        /// shows an error instead.
        /// </summary>
        private bool isLocationMissing;

        /// <summary>
        /// Root path of the rescue disk, filled in by whichever DriveInfo callback is attached when
        /// GetDriveFullPath reports; the move target is "System Recovery" under it.
        /// </summary>
        private string computerRescueDiskFullPath;

        /// <summary>
        /// Repository path found by the first stage, used as the source of the move.
        /// </summary>
        private string currentFsbLocation;

        #endregion

        #region Constructor

        public ProcessViewModel()
        {
            this.Progression = 0;
            this.IsCancelationAllowed = false;
            this.CancelCreationCommand =
                new DelegateCommand<object>(this.CancelDriveCreation, ProcessViewModel.OnCanCancelDriveCreation);

            // Row 0 tracks the create stage and row 1 the content copy; the optional third row, at
            // index 2, tracks the ADR copy.
            this.ProcessInfos = new ObservableCollection<ProcessInfo>
                {
                    new ProcessInfo
                        {
                            Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_001"),
                            State = ProcessControlState.ToStart
                        },
                    new ProcessInfo
                        {
                            Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_HOME_003"),
                            State = ProcessControlState.ToStart
                        }
                };
            // The same archive count is checked again after the content copy to decide whether
            // CopyAdrContent runs. That stage writes to row 2, so the row exists only if both
            // checks agree.
            if (AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0)
            {
                this.ProcessInfos.Add(
                    new ProcessInfo
                        {
                            Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_064"),
                            State = ProcessControlState.ToStart
                        });
            }

            // DateTime.MinValue.Ticks is 0, so the counter starts from zero.
            TimeElapsed = DateTime.MinValue.Ticks;
            _elapsedTimer = new DispatcherTimer();
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += IncreaseTime;
            _elapsedTimer.Start();

            ViewBase.LockUI(false);

            // init progress bar
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            // Marks row 0 as running and stamps _timeStart before any worker starts; Invoke blocks
            // until the dispatcher has run the update.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(() => this.UpdateStates(0, ProcessControlState.InProgress)));

            // BgwRetrieveDriveFullPathDoWork later replaces this DriveInfo lambda with
            // GetDriveFullPathDone; both store the reported path in computerRescueDiskFullPath.
            this.stMasterDiskHandler = new STUIComponents.RescueDisk.StMasterDiskHandler { DriveInfo = fullPath => this.computerRescueDiskFullPath = fullPath };
            this.stMasterDiskHelper = new StMasterDiskHelper { IsDiskMasterDiskDone = this.CheckDiskType };

            UILoger.Log("Start Retrieving REPO location");
            // First link of the worker chain; each later stage is started from a
            // RunWorkerCompleted handler.
            this.GetFsbLocation();
        }

        #endregion

        #region Properties

        public int Progression
        {
            get
            {
                return this.progression;
            }

            set
            {
                this.progression = value;
                // Mirrors the value onto the taskbar progress, so the taskbar follows every reset
                // to 0 and every completion at 100.
                TaskBarManagerInfoView.GetInstance().ProgressValue = this.progression;
                this.OnPropertyChanged("Progression");
            }
        }

        public bool IsCancelationAllowed
        {
            get
            {
                return this.isCancelationAllowed;
            }

            set
            {
                this.isCancelationAllowed = value;
                this.OnPropertyChanged("IsCancelationAllowed");
            }
        }

        /// <summary>
        /// Backed by the shared RescueDiskUserSelection rather than a field. A null value reads as
        /// false, and a value set here stays in the shared selection after this view model is gone.
        /// </summary>
        public bool IsRecoveryPointsMoveRequested
        {
            get
            {
                return
                    ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested.HasValue
                    && ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested.Value;
            }

            set
            {
                ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested = value;
                this.OnPropertyChanged("IsRecoveryPointsMoveRequested");
            }
        }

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

        public ICommand CancelCreationCommand { get; private set; }

        #endregion

        /// <summary>
        /// Timer handler; it adds one second (10,000,000 ticks) to TimeElapsed through the
        /// dispatcher.
        /// </summary>
        private void IncreaseTime(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.TimeElapsed += new TimeSpan(0, 0, 1).Ticks;
            }));
        }

        #region Private Methods

        /// <summary>
        /// Marks every row before processToUpdateIndex as Ended, then gives that row the requested
        /// state. For example, UpdateStates(2, InProgress) ends rows 0 and 1, resets Progression
        /// and TimeToComplete to 0, restamps _timeStart and shows row 2 as running. The index must
        /// be below ProcessInfos.Count or the indexer throws. States other than InProgress, Ended
        /// and Failed change only the rows.
        /// </summary>
        private void UpdateStates(int processToUpdateIndex, ProcessControlState state)
        {
            ViewBase.LockUI(false);
            UILoger.Log(
                                            "UpdateStates: processToUpdateIndex=" + processToUpdateIndex + " state=" + state);
            int i;
            for (i = 0; i < processToUpdateIndex; i++)
            {
                this.ProcessInfos[i].State = ProcessControlState.Ended;
            }

            switch (state)
            {
                case ProcessControlState.InProgress:
                    this.Progression = 0;
                    this.TimeToComplete = 0;
                    this._timeStart = DateTime.Now.Ticks;
                    break;
                case ProcessControlState.Ended:
                    this.Progression = 100;
                    this.TimeToComplete = 0;
                    break;
                case ProcessControlState.Failed:
                    this.Progression = 100;
                    this.TimeToComplete = 0;
                    break;
            }

            this.ProcessInfos[processToUpdateIndex].State = state;
        }

        /// <summary>
        /// Callback handed to stMasterDiskHelper; the value it stores chooses between
        /// BgwCreateDoWorkAddEntry and BgwCreateDoWorkDedicated.
        /// </summary>
        private void CheckDiskType(bool isDiskMasterDisk)
        {
            this.isSelectedDriveDiskMaster = isDiskMasterDisk;
        }


        /// <summary>
        /// Shared progress callback for the create, copy, move and indexing stages. It can be
        /// called from worker threads, so the update is marshalled to the dispatcher.
        /// </summary>
        private void ProgressionReport(int progressionValue)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.Progression = progressionValue;
                    if (progressionValue > 0)
                    {
                        long ticks = DateTime.Now.Ticks;
                        // Remaining time is the elapsed time scaled by the share still left. With
                        // 30 s elapsed (300,000,000 ticks) at 25 %, the result is 300,000,000 × 75
                        // / 25 = 900,000,000 ticks, which is 90 s. The progressionValue > 0 guard
                        // avoids a division by zero on a first report of 0.
                        this.TimeToComplete = (ticks - this._timeStart) * (100 - progressionValue) / progressionValue;
                    }
                }));
        }

        #region Create Rescue Disk

        /// <summary>
        /// Worker body for a drive that is not yet a master disk: it creates the disk on the drive
        /// letter passed as the argument and returns the handler's ErrorCode as the result.
        /// </summary>
        private void BgwCreateDoWorkDedicated(object sender, DoWorkEventArgs e)
        {
            var selectedDrive = e.Argument.ToString();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
               {
                   this._timeStart = DateTime.Now.Ticks;
               }));

            e.Result = this.stMasterDiskHandler.CreateBackupDisk(selectedDrive);
        }

        /// <summary>
        /// Worker body for a drive that is already a master disk: it registers the drive letter,
        /// then adds an entry for the current computer.
        /// </summary>
        private void BgwCreateDoWorkAddEntry(object sender, DoWorkEventArgs e)
        {
            var selectedDrive = e.Argument.ToString();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this._timeStart = DateTime.Now.Ticks;
            }));

            var result = this.stMasterDiskHandler.SetStMasterDiskLetter(selectedDrive);
            // Only an explicit Error stops here. Any other result from SetStMasterDiskLetter goes
            // on to AddEntryForCurrentComputer, whose result replaces it.
            if (Equals(result, ErrorCode.Error))
            {
                e.Result = result;
            }
            else
            {
                result = this.stMasterDiskHandler.AddEntryForCurrentComputer();
                e.Result = result;
            }
        }

        /// <summary>
        /// Completion of the create stage. A thrown exception (e.Error set), or a result that is
        /// not an ErrorCode, leaves errorCode at Error, so both cases end in ProcessError;
        /// ErrorCode is cast with as, so it is a reference type here.
        /// </summary>
        private void BgwCreateRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ErrorCode errorCode = ErrorCode.Error;
            var res = e.Error == null ? e.Result as ErrorCode : null;
            if (res != null)
            {
                errorCode = res;
            }

            // no need to check Cancelled flag since we have no way to cancel the BGW
            if (!Equals(errorCode, ErrorCode.Success))
            {
                this.ProcessError(errorCode);
                return;
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // Row 0 is done. From here the cancel flag is raised and the content copy
                    // starts.
                    this.UpdateStates(0, ProcessControlState.Ended);
                }));

            this.IsCancelationAllowed = true;
            this.CopyRmcContent();
        }
        #endregion

        #region Copy Rmc Content
        /// <summary>
        /// Clears the master-disk flag, then runs the helper's detection in the background; its
        /// completion starts the create stage.
        /// </summary>
        private void GetSelectedDiskType()
        {
            this.isSelectedDriveDiskMaster = false;
            var bgw = new BackgroundWorker();
            bgw.DoWork += this.BgwRetrieveSelectedDriveTypeDoWork;
            bgw.RunWorkerCompleted += this.BgwRetrieveSelectedDriveTypeRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        private void BgwRetrieveSelectedDriveTypeDoWork(object sender, DoWorkEventArgs e)
        {
            // The helper reports through IsDiskMasterDiskDone (CheckDiskType). The completion
            // handler reads isSelectedDriveDiskMaster after this returns, so the branch relies on
            // that callback having run by then.
            this.stMasterDiskHelper.IsSelectedDiskMasterDisk(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive);
        }

        private void BgwRetrieveSelectedDriveTypeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.stMasterDiskHandler.DiskCreationProgressionReport = this.ProgressionReport;
            var bgw = new BackgroundWorker() { WorkerReportsProgress = true };
            bgw.RunWorkerCompleted += this.BgwCreateRunWorkerCompleted;
            // Only the first character of the drive letter is passed, so "E:\" becomes "E"; an
            // empty DriveLetter would make Substring throw.
            var selectedDrive = ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive.DriveLetter.Substring(0, 1);
            if (this.isSelectedDriveDiskMaster)
            {
                bgw.DoWork += this.BgwCreateDoWorkAddEntry;
                bgw.RunWorkerAsync(selectedDrive);
            }
            else
            {
                bgw.DoWork += this.BgwCreateDoWorkDedicated;
                bgw.RunWorkerAsync(selectedDrive);
            }
        }

        /// <summary>
        /// Starts the content copy; its worker marks row 1 as running before copying.
        /// </summary>
        private void CopyRmcContent()
        {
            this.Progression = 0;
            this.stMasterDiskHandler.ContentCopyProgressionReport = this.ProgressionReport;
            var bgw = new BackgroundWorker() { WorkerReportsProgress = true };
            bgw.RunWorkerCompleted += this.BgwCopyRmcRunWorkerCompleted;
            bgw.DoWork += this.BgwCopyRmcDoWork;
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Optional ADR stage at row 2, reached only when archives are waiting to be written.
        /// </summary>
        private void CopyAdrContent()
        {
            this.Progression = 0;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.UpdateStates(2, ProcessControlState.InProgress);
            }));
            this.stMasterDiskHandler.ContentCopyProgressionReport = this.ProgressionReport;
            var bgw = new BackgroundWorker() { WorkerReportsProgress = true };
            bgw.RunWorkerCompleted += this.BgwCopyAdrRunWorkerCompleted;
            bgw.DoWork += this.BgwCopyAdrDoWork;
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Row state and _timeStart are set through Invoke before the copy begins, so this stage's
        /// time estimates are measured from the start of the copy.
        /// </summary>
        private void BgwCopyRmcDoWork(object sender, DoWorkEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.UpdateStates(1, ProcessControlState.InProgress);
                this._timeStart = DateTime.Now.Ticks;
            }));
            e.Result = this.stMasterDiskHandler.CopyFactoryToMasterDisk();
        }

        /// <summary>
        /// Uses the same error mapping as the create stage. On success the next stage is chosen in
        /// this order: the ADR copy if archives remain, otherwise the repository move if it was
        /// requested, otherwise the final success handling.
        /// </summary>
        private void BgwCopyRmcRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ErrorCode errorCode = ErrorCode.Error;
            var res = e.Error == null ? e.Result as ErrorCode : null;
            if (res != null)
            {
                errorCode = res;
            }

            // no need to check Cancelled flag since we have no way to cancel the BGW
            if (!Equals(errorCode, ErrorCode.Success))
            {
                this.ProcessError(errorCode);
                return;
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.UpdateStates(1, ProcessControlState.Ended);
                }));

            if (AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0)
            {
                this.CopyAdrContent();
            }
            else
            {
                if (this.IsRecoveryPointsMoveRequested)
                {
                    this.StartMoveFsbProcess();
                }
                else
                {
                    this.ProcessSucceeded();
                }
            }
        }

        /// <summary>
        /// The copy runs first and _timeStart is restamped only afterwards. Progress during this
        /// copy is therefore estimated from the stamp set by UpdateStates(2, InProgress) in
        /// CopyAdrContent.
        /// </summary>
        private void BgwCopyAdrDoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = this.stMasterDiskHandler.CopyAdrToMasterDisk();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this._timeStart = DateTime.Now.Ticks;
                }));
        }

        private void BgwCopyAdrRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ErrorCode errorCode = ErrorCode.Error;
            var res = e.Error == null ? e.Result as ErrorCode : null;
            if (res != null)
            {
                errorCode = res;
            }

            // no need to check Cancelled flag since we have no way to cancel the BGW
            if (!Equals(errorCode, ErrorCode.Success))
            {
                this.ProcessError(errorCode);
                return;
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.UpdateStates(2, ProcessControlState.Ended);
                }));

            // The archiving count is incremented and the refresh message is sent over the pipe
            // only after a successful ADR copy.
            AdrArchiveCountManagement.IncrementAdrArchivingCount(DateTime.Now);
            PipeClient.sendMsg(WCFComm.ToasterMessageEnum.ADR_ARCHIVED_REFRESH_DETECTION.ToString());

            if (this.IsRecoveryPointsMoveRequested)
            {
                this.StartMoveFsbProcess();
            }
            else
            {
                this.ProcessSucceeded();
            }
        }
        #endregion

        #region Get Fsb Location

        /// <summary>
        /// First stage of the chain: it clears the missing-location flag and looks up the backup
        /// repository in the background.
        /// </summary>
        private void GetFsbLocation()
        {
            this.isLocationMissing = false;
            var bgw = new BackgroundWorker();
            bgw.DoWork += this.BgwGetFsbLocationDoWork;
            bgw.RunWorkerCompleted += this.BgwGetFsbLocationRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// The handler reports through FsbLocationReceived. The completion handler reads
        /// IsRecoveryPointsMoveRequested and relies on that callback having updated it first.
        /// </summary>
        private void BgwGetFsbLocationDoWork(object sender, DoWorkEventArgs e)
        {
            UILoger.Log("Enter BgwGetFsbLocationDoWork");
            var handler = new STUIComponents.SystemBackup.LocalBackupHandler()
            {
                GetFsbLocationDoneFunc = this.FsbLocationReceived
            };
            handler.GetFsbLocation();
        }

        /// <summary>
        /// Stores the repository location for the application, for the pulse data and as the source
        /// of the later move. When the repository sits on the drive chosen for the rescue disk, a
        /// move is requested so that the move stages run.
        /// </summary>
        private void FsbLocationReceived(bool isRepoLocationMissing, STUICore.Backup.SystemBackup.BkpDrvInfo drvInfo)
        {
            UILoger.Log("Enter FsbLocationReceived");
            this.isLocationMissing = isRepoLocationMissing;
            ApplicationEnvironment.GetInstance().FsbLocation = drvInfo;
            PulseXmlManager.GetInstance().PulseInfo.FsbLocation = (long)drvInfo.Type;
            // FreeSpace is multiplied by 1024 × 1024 before it is stored; for example, 2048
            // becomes 2,147,483,648.
            PulseXmlManager.GetInstance().PulseInfo.SpaceRemaining = drvInfo.FreeSpace * 1024 * 1024;
            this.currentFsbLocation = drvInfo.FullPathRepoLocation;
            UILoger.Log(string.Format("Current Fsb Location before Creating Rescue Disk: {0}", this.currentFsbLocation));
            if (drvInfo.CompareDriveLetter(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive))
            {
                UILoger.Log("Move Fsb location from default external hard drive location, to rescue disk location");
                this.IsRecoveryPointsMoveRequested = true;
            }
        }

        /// <summary>
        /// When a move is requested, two rows are appended for the move and indexing stages, which
        /// MoveFsbToRescueDisk and StartIndexing address as Count − 2 and Count − 1. With the ADR
        /// row present, Count is 5 and they are rows 3 and 4; without it, they are rows 2 and 3.
        /// </summary>
        private void BgwGetFsbLocationRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.IsRecoveryPointsMoveRequested)
            {
                this.ProcessInfos.Add(
                new ProcessInfo
                {
                    Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BACK_001"),
                    State = ProcessControlState.ToStart
                });
                this.ProcessInfos.Add(
                    new ProcessInfo
                        {
                            Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_BACK_070"),
                            State = ProcessControlState.ToStart
                        });
            }

            this.GetRescueDiskInfo();
        }
        #endregion

        #region Manage Existing Rescue Disk
        /// <summary>
        /// Resolves the rescue disk path in the background, then goes on to detect the disk type.
        /// </summary>
        private void GetRescueDiskInfo()
        {
            UILoger.Log("Enter GetRescueDiskInfo");
            var bgw = new BackgroundWorker();
            bgw.DoWork += this.BgwRetrieveDriveFullPathDoWork;
            bgw.RunWorkerCompleted += this.BgwRetrieveDriveFullPathRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        private void BgwRetrieveDriveFullPathDoWork(object sender, DoWorkEventArgs e)
        {
            // Replaces the constructor's DriveInfo lambda; the new callback stays attached and is
            // reused by BgwRescueDiskFullPathDoWork.
            this.stMasterDiskHandler.DriveInfo = this.GetDriveFullPathDone;
            this.stMasterDiskHandler.GetDriveFullPath();
        }
        
        private void GetDriveFullPathDone(string fullPath)
        {
            UILoger.Log(string.Format("FullPath: {0}", fullPath));
            this.computerRescueDiskFullPath = fullPath;
        }
        
        private void BgwRetrieveDriveFullPathRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Calling GetSelectedDiskType");
            this.GetSelectedDiskType();
        }

        /// <summary>
        /// Refreshes the rescue disk path just before the move, through the DriveInfo callback that
        /// is already attached.
        /// </summary>
        private void GetComputerRescueDiskFullPath()
        {
            var bgw = new BackgroundWorker();
            bgw.DoWork += this.BgwRescueDiskFullPathDoWork;
            bgw.RunWorkerCompleted += this.BgwRescueDiskFullPathRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        private void BgwRescueDiskFullPathDoWork(object sender, DoWorkEventArgs e)
        {
            
            this.stMasterDiskHandler.GetDriveFullPath();
        }

        private void BgwRescueDiskFullPathRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Start MoveFsbToRescueDisk");
            this.MoveFsbToRescueDisk();
        }

        #endregion

        #region Move FSB

        /// <summary>
        /// Entry to the move stage. If the repository location was missing, the failure goes to the
        /// activity log (an exception from logging is only written to UILoger), a message box sends
        /// the user back through GoToHomePage, and the move is skipped.
        /// </summary>
        private void StartMoveFsbProcess()
        {
            // MoveFsbToRescueDisk restamps _timeStart again through UpdateStates(…, InProgress).
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>this._timeStart = DateTime.Now.Ticks));
            if (this.isLocationMissing)
            {
                try
                {
                    var moveReportLog = new RescueDiskCreationInfo
                    {
                        ComponentID = Component.RescueDisk,
                        Success = false,
                        ErrorMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_007"),
                        Date = DateTime.Now
                    };
                    ActivityLogHandler.Instance.AddActivity(moveReportLog);
                }
                catch (Exception ex)
                {
                    UILoger.Log(ex.Message);
                }

                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_007"), MessageBoxButton.OK, this.GoToHomePage);
            }
            else
            {
                UILoger.Log("Start GetComputerRescueDiskFullPath");
                this.GetComputerRescueDiskFullPath();
            }
        }

        private void MoveFsbToRescueDisk()
        {
            // Marks the move row (Count − 2) as running before the worker starts.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(() => this.UpdateStates(this.ProcessInfos.Count - 2, ProcessControlState.InProgress)));

            var bgwFsbLocation = new BackgroundWorker();
            bgwFsbLocation.DoWork += this.BgwMoveFsbDoWork;
            bgwFsbLocation.RunWorkerCompleted += this.BgwMoveFsbRunWorkerCompleted;
            bgwFsbLocation.RunWorkerAsync();
        }

        /// <summary>
        /// The move reports progress through ProgressionReport and its outcome through
        /// MoveRepoChainEnd. The target is "System Recovery" under the rescue disk path, so "F:\"
        /// gives "F:\System Recovery"; Path.Combine throws if computerRescueDiskFullPath is null.
        /// </summary>
        private void BgwMoveFsbDoWork(object sender, DoWorkEventArgs e)
        {
            var handler = new STUIComponents.SystemBackup.LocalBackupHandler
            {
                MoveProgressFunc = this.ProgressionReport,
                MoveEndFunc = this.MoveRepoChainEnd
            };
            UILoger.Log(string.Format("_currentFsbLocation: {0}, _computerRescueDiskFullPath: {1}", this.currentFsbLocation, this.computerRescueDiskFullPath));
            handler.SetMoveInfoToRescueDisk(this.currentFsbLocation, Path.Combine(this.computerRescueDiskFullPath, "System Recovery"));
            handler.MoveFsb();
        }

        /// <summary>
        /// Decides on moveErrorCode rather than e.Result, so MoveRepoChainEnd must have delivered
        /// the outcome before the worker finished. Success ends the move row and starts indexing.
        /// Any other code logs a failed activity and goes back through GoToHomePage.
        /// </summary>
        private void BgwMoveFsbRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.moveErrorCode == STUIComponents.SystemBackup.ErrorCode.Success)
            {
                this.Progression = 100;
                Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)
                (() =>
                this.UpdateStates(
                    this.ProcessInfos.Count
                    - 2, ProcessControlState.Ended)));
                
                // Get indexing
                this.StartIndexing();
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                try
                {
                    var moveReportLog = new RescueDiskCreationInfo
                    {
                        ComponentID = Component.RescueDisk,
                        Success = false,
                        ErrorMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_038"),
                        Date = DateTime.Now
                    };
                    ActivityLogHandler.Instance.AddActivity(moveReportLog);
                }
                catch (Exception ex)
                {
                    UILoger.Log(ex.Message);
                }
                ViewBase.UnLockUI();
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_038"), MessageBoxButton.OK, this.GoToHomePage);
            }
        }

        private void MoveRepoChainEnd(STUIComponents.SystemBackup.ErrorCode errorCode)
        {
            this.moveErrorCode = errorCode;
        }


        #endregion

        #region Final Process
        /// <summary>
        /// Final stage: it switches the taskbar to indeterminate progress, marks the last row as
        /// running and restamps _timeStart before indexing in the background.
        /// </summary>
        private void StartIndexing()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            UILoger.Log("Enter StartIndexing");
            this.Progression = 0;
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(() => { this.UpdateStates(this.ProcessInfos.Count - 1, ProcessControlState.InProgress); this._timeStart = DateTime.Now.Ticks; }));
            var bgwIndexing = new BackgroundWorker();
            bgwIndexing.DoWork += this.BgwIndexerDoWork;
            bgwIndexing.RunWorkerCompleted += this.BgwIndexerRunWorkerCompleted;
            bgwIndexing.RunWorkerAsync();
        }

        private void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            // Starting at Error means a thrown exception below leaves the stage recorded as
            // failed.
            this.indexationErrorCode = STUIComponents.Indexer.ErrorCode.Error;
            try
            {
                // A non-empty Win81Upgrade registry value that parses to a positive number runs
                // UpdateAfterUpgradeToWin81 first. A value that fails to parse leaves flag at 0,
                // and the call is skipped.
                var flagValue = RegistryHelper.ReadInRegistryDataSafe("Win81Upgrade");
                UILoger.Log("Win81Upgrade flag set value : " + flagValue);
                if (!string.IsNullOrEmpty(flagValue))
                {
                    int flag;
                    int.TryParse(flagValue, out flag);
                    if (flag > 0)
                    {
                        UILoger.Log("Launch UpdateAfterUpgradeToWin81 method");
                        this.stMasterDiskHandler.UpdateAfterUpgradeToWin81();
                    }
                }
                // With at least one backup image, the backups are moved through IndexerHandler
                // using the saved move information. With none, there is nothing to index and the
                // stage counts as a success.
                if (STImageManagement.GetFsbCount() > 0)
                {
                    var handler = new STUIComponents.Indexer.IndexerHandler
                    {
                        IndexingProgressHandler = this.ProgressionReport,
                        IndexingDoneHandler = this.IndexationDone
                    };
                    UILoger.Log("Start MoveFullSystemBackup");
                    var moveInfo = MoveManagement.LoadMoveInfos();
                    handler.MoveFullSystemBackup(moveInfo.SourcePath, moveInfo.TargetPath);
                }
                else
                {
                    this.indexationErrorCode = STUIComponents.Indexer.ErrorCode.Success;
                    TaskBarManagerInfoView.GetInstance().EndState(true);
                }
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format("Error while  launching MoveFullSystemBackup: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Ends the last row and calls ProcessSucceeded whatever indexationErrorCode holds; the
        /// code is only logged.
        /// </summary>
        private void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(() => this.UpdateStates(this.ProcessInfos.Count - 1, ProcessControlState.Ended)));
            UILoger.Log(string.Format("Indexation Done: {0}", this.indexationErrorCode));
            ViewBase.UnLockUI();
            if (SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                SystemEnvironment.GetInstance().BackupRpFiles();
            }
            this.ProcessSucceeded();
        }

        private void IndexationDone(STUIComponents.Indexer.ErrorCode errorCode)
        {
            UILoger.Log(string.Format("Indexation Done: {0}", errorCode));
            this.indexationErrorCode = errorCode;
        }

        #endregion

        /// <summary>
        /// Stamps the rescue disk and USB dates in the pulse data, increments the USB counter and
        /// saves. A null NbRmcUsb becomes 1, and a value of 4 becomes 5. When a move was requested
        /// it reads SelectedDrive.FreeSpace, so it must run before SelectedDrive is cleared.
        /// </summary>
        private void UpdatePulse()
        {
            UILoger.Log("Update Pulse");
            PulseXmlManager.GetInstance().PulseInfo.RescueDisk = DateTime.Now;
            PulseXmlManager.GetInstance().PulseInfo.RmcUsb = DateTime.Now;
            if (!PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb.HasValue)
            {
                PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb = 0;
            }

            PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb =
                PulseXmlManager.GetInstance().PulseInfo.NbRmcUsb + 1;
            if (AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0)
            {
                PulseXmlManager.GetInstance().PulseInfo.AdrUsb = DateTime.Now;
            }

            if (this.IsRecoveryPointsMoveRequested)
            {
                PulseXmlManager.GetInstance().PulseInfo.FsbLocation = (long)DriveTypeEnum.ExternalHardDrive;
                PulseXmlManager.GetInstance().PulseInfo.FsbSize =
                    ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive.FreeSpace;
            }
                

            PulseXmlManager.GetInstance().SavePulseInfo();
        }

        /// <summary>
        /// Applies the matching updates to the stored dashboard and creates the RMC flags. Nothing
        /// here is written if no dashboard is returned.
        /// </summary>
        private void UpdateDashboard()
        {
            UILoger.Log("Update Dashboard");
            var dashBoard = DashBoardInfoHandler.GetDashBoardInfo();
            if (dashBoard != null)
            {
                dashBoard.RescueDisk = DateTime.Now;
                if (this.IsRecoveryPointsMoveRequested)
                {
                    dashBoard.FsbLocation = DriveTypeEnum.ExternalHardDrive;
                }

                dashBoard.RmcUsb = DateTime.Now;
                if (!dashBoard.NbRmcUsb.HasValue)
                {
                    dashBoard.NbRmcUsb = 0;
                }

                dashBoard.NbRmcUsb = dashBoard.NbRmcUsb + 1;
                if (AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0)
                {
                    dashBoard.AdrUsb = DateTime.Now;
                }

                RmcManagement.CreateRmcFlags();

                DashBoardInfoHandler.SaveDashBoardInfo(dashBoard);

                // DON'T MOVE the two following lines !
                DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex =
                    DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                // The dashboard is reloaded after the index update, so this second save stores the
                // new Index on top of the fields saved above.
                DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                dashBoardInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);

                PulseXmlManager.GetInstance().SavePulseInfo();
            }
        }

        /// <summary>
        /// Success path: it stops the timer, logs a successful activity (an exception from logging
        /// is only written to UILoger), unlocks the UI, updates the dashboard and then the pulse,
        /// notifies over the pipe and shows the final message, whose OK leads to GoToHomePage.
        /// </summary>
        private void ProcessSucceeded()
        {
            _elapsedTimer.Stop();
            TaskBarManagerInfoView.GetInstance().EndState(true);
            try
            {
                var moveReportLog = new RescueDiskCreationInfo
                {
                    ComponentID = Component.RescueDisk,
                    Success = true,
                    ErrorMessage = string.Empty,
                    Date = DateTime.Now
                };
                ActivityLogHandler.Instance.AddActivity(moveReportLog);
            }
            catch (Exception ex)
            {
                UILoger.Log(ex.Message);
            }
            ViewBase.UnLockUI();
            this.UpdateDashboard();
            this.UpdatePulse();

            PipeClient.sendMsg(ToasterMessageEnum.ADR_ARCHIVED_REFRESH_DETECTION.ToString());

            // Cleared only after UpdatePulse, which reads SelectedDrive when a move was requested.
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive = null;

            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_END_003"), MessageBoxButton.OK, this.GoToHomePage);
        }

        /// <summary>
        /// Failure path for the create and copy stages: it ends the taskbar in a failed state, logs
        /// a failed activity, shows a specific message for AlreadyExist and a generic one
        /// otherwise, and returns through GoToHome.
        /// </summary>
        private void ProcessError(ErrorCode errorCode)
        {
            TaskBarManagerInfoView.GetInstance().EndState(false);
            var moveReportLog =
           new RescueDiskCreationInfo
               {
                   ComponentID = Component.RescueDisk,
                   Success = false,
                   ErrorMessage = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_024"),
                   Date = DateTime.Now
               };
            ActivityLogHandler.Instance.AddActivity(moveReportLog);
            ViewBase.UnLockUI();
            string messageToDisplay;
            if (Equals(errorCode, ErrorCode.AlreadyExist))
            {
                messageToDisplay = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_079");
            }
            else
            {
                messageToDisplay = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_024");
            }
            ViewModelFactory.ShowMessageBox(messageToDisplay, MessageBoxButton.OK, this.GoToHome);
        }

        /// <summary>
        /// Resets the taskbar and shows the disk-master main view; it returns true to the message
        /// box callback.
        /// </summary>
        private bool GoToHome(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            MainView view = new MainView { VM = new CreateMainViewModel() };
            ViewBase.ChangeSubView(view, true);
            return true;
        }

        /// <summary>
        /// Used after success or a failed move. If the user also asked to create recovery points
        /// (the flag is exactly true, not null), the flag is reset to null and the backup main view
        /// opens, going straight to the backup process when no backup image exists yet; otherwise
        /// the disk-master main view is shown.
        /// </summary>
        private bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();

            if (ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsCreationRequested ==
                true)
            {
                ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsCreationRequested = null;
                var nextMainView = new STUIViews.Backup.BackupMainView();
                ViewBase.ChangeMainView(nextMainView, false);
                nextMainView.VM = new WeldeVia.Implementation.Backup.BackupMainViewModel();
                if (STImageManagement.GetFsbCount() == 0)
                {
                    var nextSubView = new STUIViews.Backup.SystemBackup.BackupProcessView() { VM = new WeldeVia.Implementation.Backup.System.CreateProcessViewModel() };
                    ViewBase.ChangeSubView(nextSubView, false);
                }
            }
            else
            {
                MainView view = new MainView { VM = new CreateMainViewModel() };
                ViewBase.ChangeSubView(view, true);
            }

            return true;
        }

        /// <summary>
        /// Returns true unconditionally, so the command's enabled state never depends on
        /// IsCancelationAllowed.
        /// </summary>
        private static bool OnCanCancelDriveCreation(object o)
        {
            return true;
        }

        /// <summary>
        /// Only navigates back to the main view. Workers already running are not signalled and
        /// carry on with their chain.
        /// </summary>
        private void CancelDriveCreation(object o)
        {
            MainView view = new MainView { VM = new CreateMainViewModel() };
            ViewBase.ChangeSubView(view, true);
        }
        #endregion
    }
}
