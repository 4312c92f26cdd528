/*
 * Drives a two-step system backup relocation screen. A background worker moves the full-system
 * backup through LocalBackupHandler. A second worker re-indexes it, and a third locates the backup
 * storage before returning to the system backup main page. Progress callbacks from the handlers
 * are marshalled onto the UI dispatcher, where they update Progression, the taskbar and a
 * remaining-time estimate measured from _timeStart. The move result arrives through
 * MoveRepoChainEnd into moveErrorCode and is read only when the move worker completes. The
 * constructor locks the UI and requests continuous power, and both are undone on the failure path
 * or after the storage is located.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using STUIViews.Backup.SystemBackup;
using STUIComponents.SystemBackup;
using STUIMvvmCommon.ViewModel;
using STUICore.Logging;
using STUIMvvmCommon.View;
using STUICore.Backup.SystemBackup;
using STUIViews;
using STUIViews.Backup;
using STUIMvvmCommon.Service;
using WeldeVia;
using System.Windows.Shell;
using System.Windows.Threading;
using STUIMvvmCommon.TaskBar;
using STUIComponents.Indexer;
using STUIComponents.RescueDisk;
using STUICore.Core;
using DsProtectionIndex;
using STUICore.Pulse;
using STUICore.DashBoard;
using STUICore.Pipe;
using WCFComm;
using STUICore.ActivityLog;
using STUICore.Power;
using TranslateFrmk;

namespace WeldeVia.Implementation.Backup.System
{
    public class MoveProcessViewModel : ViewModelBase
    {
        //Move process vars
        private readonly LocalBackupHandler localBackupHandler;
        /// <summary>
        /// Used only for the post-upgrade update run at the start of the indexing step.
        /// </summary>
        private readonly StMasterDiskHandler stMasterDiskHandler;
        private int progression;
        private bool isCancelationAllowed;
        private bool isCancelCommandVisible;
        private ObservableCollection<ProcessInfo> processInfos;
        /// <summary>
        /// Written by MoveRepoChainEnd during the move and read once, when the move worker
        /// completes, to choose between the success and failure paths.
        /// </summary>
        private STUIComponents.SystemBackup.ErrorCode moveErrorCode;
        private BackgroundWorker bgwMoveRpc;
        private BackgroundWorker bgwGetFsbLocation;
        /// <summary>
        /// Reset to Error at the start of indexing work and changed by IndexationDone, or to
        /// Success when there is no backup to process; it is only logged, never used to pick a
        /// path.
        /// </summary>
        private STUIComponents.Indexer.ErrorCode indexationErrorCode;
        /// <summary>
        /// Ticks at the start of the current step; it is reset when indexing begins, so the
        /// remaining-time estimate covers only that step.
        /// </summary>
        private long _timeStart;
        private DispatcherTimer _elapsedTimer;
        /// <summary>
        /// Elapsed time in ticks for the whole run; it is not reset between the move and indexing
        /// steps.
        /// </summary>
        private long _timeElapsed;
        /// <summary>
        /// Estimated remaining time in ticks, recomputed on each positive progress report.
        /// </summary>
        private long _timeToComplete;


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

        public MoveProcessViewModel()
        {
            Progression = 0;
            IsCancelationAllowed = false;
            IsCancelCommandVisible = false;

            
            // The can-execute delegate always returns true, so the command is always enabled;
            // whether the cancel button shows depends on IsCancelCommandVisible, which starts
            // false.
            CancelCreationCommand = new DelegateCommand<object>(CancelDriveCreation, OnCanCancelDriveCreation);

            // Index 0 is the move step and index 1 the indexing step; later code addresses them by
            // these indexes, so their order must not change.
            ProcessInfos = new ObservableCollection<ProcessInfo>
                       {
                           new ProcessInfo{ Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_039"),State=ProcessControlState.ToDo},
                           new ProcessInfo{ Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_070"),State=ProcessControlState.ToDo}
                       };
            ProcessInfos[0].State = ProcessControlState.Processing;
            TaskBarManagerInfoView.GetInstance().Description = ProcessInfos[0].Description;
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

            // Keeps the machine awake during the move; power is restored only in GoToMainPage.
            PowerNativeMethods.SetContinuousPower();

            // DateTime.MinValue.Ticks is 0, so the elapsed counter starts at zero.
            TimeElapsed = DateTime.MinValue.Ticks;
            _elapsedTimer = new DispatcherTimer();
            _elapsedTimer.Interval = new TimeSpan(0, 0, 1);
            _elapsedTimer.Tick += IncreaseTime;
            _elapsedTimer.Start();


            // The UI stays locked for the whole run and is unlocked on a move failure or after the
            // storage location is found.
            ViewBase.LockUI(false);
            // ProgressionReport marshals its work onto the dispatcher itself, so the handler can
            // call it from its worker thread.
            localBackupHandler = new LocalBackupHandler
                                        {
                                            MoveProgressFunc = ProgressionReport,
                                            MoveEndFunc = MoveRepoChainEnd,
                                            GetFsbLocationDoneFunc = GetFsbLocationDone
                                        };
            stMasterDiskHandler = new StMasterDiskHandler
                                          {
                                          };

            // All three drive-detection events share one handler, which only logs when the move
            // target is no longer ready; the move itself is not stopped.
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent += MoveProcessViewModelFixedDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent += MoveProcessViewModelFixedDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent += MoveProcessViewModelFixedDriveDetectionEvent;

            //Launch move thread
            bgwMoveRpc = new BackgroundWorker();
            bgwMoveRpc.DoWork += BgwMoveRpcDoWork;
            bgwMoveRpc.RunWorkerCompleted += BgwMoveRpcRunWorkerCompleted;
            // Started last, after the callbacks and subscriptions are wired, so no report from the
            // move arrives before its handler exists.
            bgwMoveRpc.RunWorkerAsync();
        }


        private void IncreaseTime(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Adds 10,000,000 ticks, one second, per timer tick.
                TimeElapsed += new TimeSpan(0, 0, 1).Ticks;
            }));
        }

        /// <summary>
        /// Detaches the handlers from and disposes the move and location workers; the indexing
        /// worker is local to StartIndexing and is not held here.
        /// </summary>
        ~MoveProcessViewModel()
        {
            if (bgwMoveRpc != null)
            {
                bgwMoveRpc.DoWork -= BgwMoveRpcDoWork;
                bgwMoveRpc.RunWorkerCompleted -= BgwMoveRpcRunWorkerCompleted;
                bgwMoveRpc.Dispose();
                bgwMoveRpc = null;
            }
            if (bgwGetFsbLocation != null)
            {
                bgwGetFsbLocation.DoWork -= BgwGetFsbLocationDoWork;
                bgwGetFsbLocation.RunWorkerCompleted -= BgwGetFsbLocationRunWorkerCompleted;
                bgwGetFsbLocation.Dispose();
                bgwGetFsbLocation = null;
            }
        }

        public int Progression
        {
            get
            {
                return progression;
            }
            set
            {
                // The change guard means repeated equal reports neither touch the taskbar nor
                // raise PropertyChanged.
                if (value != progression)
                {
                    progression = value;
                    TaskBarManagerInfoView.GetInstance().ProgressValue = progression;
                    OnPropertyChanged("Progression");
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
                if (value != isCancelationAllowed)
                {
                    isCancelationAllowed = value;
                    OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        public bool IsCancelCommandVisible
        {
            get
            {
                return isCancelCommandVisible;
            }
            set
            {
                if (value != isCancelCommandVisible)
                {
                    isCancelCommandVisible = value;
                    OnPropertyChanged("IsCancelCommandVisible");
                }
            }
        }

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

        public ICommand CancelCreationCommand { get; private set; }
        
		
		/// <summary>
		/// Callback from LocalBackupHandler.GetFsbLocation. It stores the drive info globally even
		/// when it is null. Only a non-null drive together with an existing dashboard record
		/// updates the dashboard, the pulse info and the protection index.
		/// </summary>
		private static void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo drvInfo)
        {
            UILoger.Log("Get FSB LOCATION DONE");
            ApplicationEnvironment.GetInstance().FsbLocation = drvInfo;
            if (drvInfo != null)
            {
                DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                if (dashBoardInfo != null)
                {
                    dashBoardInfo.FsbLocation = drvInfo.Type;
                    DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
                 
                    PulseXmlManager.GetInstance().PulseInfo.FsbLocation = (long)drvInfo.Type;
                    // Scales FreeSpace by 1,048,576; for example, 500 becomes 524,288,000.
                    PulseXmlManager.GetInstance().PulseInfo.SpaceRemaining = drvInfo.FreeSpace * 1024 * 1024;
                    // The index is recomputed after the new location is saved. The dashboard
                    // record is then read again and saved with the new index, so it holds the same
                    // value as the pulse info.
                    DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                    PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                    DashBoardInfo dashBI = DashBoardInfoHandler.GetDashBoardInfo();
                    dashBI.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                    DashBoardInfoHandler.SaveDashBoardInfo(dashBI);

                    // Pulse info is saved once, after the location, space and index have all been
                    // set.
                    PulseXmlManager.GetInstance().SavePulseInfo();
                }
            }
        }

        private static void CancelDriveCreation(object o)
        {

        }

        private static bool OnCanCancelDriveCreation(object o)
        {
            return true;
        }

        private void MoveProcessViewModelFixedDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (localBackupHandler != null)
            {
                // Only logs; the move continues regardless.
                if (!localBackupHandler.TargetMoveDriveIsReady())
                {
                    UILoger.Log("Target move is Unplugged !", LogLevelEnum.Error);
                }

            }

        }


        private void BgwMoveRpcDoWork(object sender, DoWorkEventArgs e)
        {
            // The start time is written on the dispatcher, the same thread where ProgressionReport
            // reads it.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                _timeStart = DateTime.Now.Ticks;
            }));
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            // Blocks this worker until the move ends; progress and the result come back through
            // the handler callbacks.
            localBackupHandler.MoveFsb();
        }

        private void BgwMoveRpcRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
            // The outcome comes from the code stored by MoveRepoChainEnd during MoveFsb.
            if (moveErrorCode == STUIComponents.SystemBackup.ErrorCode.Success)
            {
                Progression = 100;
                ProcessInfos[0].State = ProcessControlState.Processed;
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.None;
                // On success the flow chains straight into the indexing step on the UI thread.
                StartIndexing();
            }
            else
            {
                // On failure the taskbar is marked failed, the UI is unlocked, the step is reset
                // and a failed activity entry is recorded. A message box then appears, and its OK
                // returns to the main page through GoToMainPage.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                ViewBase.UnLockUI();
                ProcessInfos[0].State = ProcessControlState.ToDo;
                // A failure to write the activity log is logged and swallowed, so the message box
                // still appears.
                try
                {
                    var backupInfo = new BackupFSBInfo
                    {
                        ComponentID = STUICore.ActivityLog.Component.SystemBackup,
                        Success = false,
                        ErrorMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_006"),
                        Date = DateTime.Now
                    };

                    ActivityLogHandler.Instance.AddActivity(backupInfo);
                }
                catch (Exception ex)
                {
                    UILoger.LogErrorStringFormatted("Unable to add in activity log : {0} Stack : {1} ", ex.Message, ex.StackTrace);
                }
                ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_006"),STUIMvvmCommon.Service.MessageBoxButton.Ok, GoToMainPage);
            }
        }

        private void StartIndexing()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            UILoger.Log("Enter StartIndexing");
            // The progress bar restarts from zero for the indexing step.
            Progression = 0;
            ProcessInfos[1].State = ProcessControlState.Processing;
            
			// The start time and estimate are reset so the indexing estimate is not based on the
			// move's start.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    _timeStart = DateTime.Now.Ticks;
                    TimeToComplete = 0;
                }));
            var bgwIndexer = new BackgroundWorker();
            bgwIndexer.DoWork += BgwIndexerDoWork;
            bgwIndexer.RunWorkerCompleted += BgwIndexerRunWorkerCompleted;
            bgwIndexer.RunWorkerAsync();
        }

        private void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            // Starts as Error and stays so unless IndexationDone reports otherwise or there is no
            // backup to process.
            indexationErrorCode = STUIComponents.Indexer.ErrorCode.Error;
            try
            {
                // manage update only process
                string Win81ValueReg = RegistryHelper.ReadInRegistryDataSafe("Win81Upgrade");
                UILoger.Log("Win81Upgrade flag set value : " + Win81ValueReg);
                if (!string.IsNullOrEmpty(Win81ValueReg))
                {
                    int nb;
                    // TryParse leaves nb at 0 for an empty or non-numeric value, so only a
                    // positive number triggers the update.
                    int.TryParse(Win81ValueReg, out nb);
                    if (nb > 0)
                    {
                        UILoger.Log("Launch UpdateAfterUpgradeToWin81 method");
                        stMasterDiskHandler.UpdateAfterUpgradeToWin81();
                    }
                }

                //end of update only process
                if (STImageManagement.GetFsbCount() > 0)
                {
                    var indexerHandler = new IndexerHandler
                                             {
                                                 IndexingProgressHandler = ProgressionReport,
                                                 IndexingDoneHandler = IndexationDone
                                             };

                    UILoger.Log("Start MoveFullSystemBackup");
                    // The source and target paths come from the saved move info, not from this
                    // view model.
                    STUICore.Backup.SystemBackup.MoveInfo moveInfo = STUICore.Backup.SystemBackup.MoveManagement.LoadMoveInfos();
                    indexerHandler.MoveFullSystemBackup(moveInfo.SourcePath, moveInfo.TargetPath);
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                }
                else
                {
                    indexationErrorCode = STUIComponents.Indexer.ErrorCode.Success;
                    TaskBarManagerInfoView.GetInstance().EndState(true);
                }
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("Error while  launching MoveFullSystemBackup: {0} Stack {1}", ex.Message, ex.StackTrace);
                // Rethrowing makes the completion handler see e.Error, reset the step and show the
                // error message.
                throw;
            }
        }

        private void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The step state depends only on e.Error; a non-success indexationErrorCode without an
            // exception still marks the step Processed.
            ProcessInfos[1].State = e.Error == null ? ProcessControlState.Processed : ProcessControlState.ToDo;
            UILoger.LogStringFormatted(LogLevelEnum.Fatal, "Indexation Done: {0}", indexationErrorCode);
            if (e.Error != null)
            {
                ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_006"), STUIMvvmCommon.Service.MessageBoxButton.Ok, null);
            }

            if (SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                // backup rp files in prod only
                SystemEnvironment.GetInstance().BackupRpFiles();
            }

            // Runs after both success and error, so the flow always continues to locating the
            // storage and returning to the main page.
            GetFsbLocation();

        }

        private void IndexationDone(STUIComponents.Indexer.ErrorCode errorCode)
        {
            UILoger.LogStringFormatted(LogLevelEnum.Fatal, "Indexation Done: {0}", errorCode);

            indexationErrorCode = errorCode;
        }

        /// <summary>
        /// Runs on the dispatcher so properties change on the UI thread. The estimate is elapsed
        /// ticks × (100 − p) / p. For example, 30 s elapsed (300,000,000 ticks) at p = 25 gives
        /// 300,000,000 × 75 / 25 = 900,000,000 ticks, or 90 s.
        /// </summary>
        private void ProgressionReport(int progressionValue)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    Progression = progressionValue;
                    // A report of 0 only updates Progression, avoiding a division by zero.
                    if (progressionValue > 0)
                    {
                        long _timeEnd = DateTime.Now.Ticks;
                        TimeToComplete = (_timeEnd - _timeStart) * (100 - progressionValue) / progressionValue;
                    }
                }));
        }

        /// <summary>
        /// Only stores the code; BgwMoveRpcRunWorkerCompleted acts on it after MoveFsb returns.
        /// </summary>
        private void MoveRepoChainEnd(STUIComponents.SystemBackup.ErrorCode errorCode)
        {
            moveErrorCode = errorCode;
        }

        /// <summary>
        /// Shared exit for both the failure and the finished paths: it resets the taskbar, restores
        /// the power state set in the constructor and shows a fresh system backup main view.
        /// </summary>
        private bool GoToMainPage(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            PowerNativeMethods.RestorePowerState();

            var systemBackupMainView = new SystemBackupMainView { VM = new SystemBackupMainViewModel() };
            ViewBase.ChangeSubView(systemBackupMainView, true);
            return true;
        }

        #region GetFsbLocation

        /// <summary>
        /// Third worker; its completion ends the whole flow.
        /// </summary>
        private void GetFsbLocation()
        {
            bgwGetFsbLocation = new BackgroundWorker();
            bgwGetFsbLocation.DoWork += BgwGetFsbLocationDoWork;
            bgwGetFsbLocation.RunWorkerCompleted += BgwGetFsbLocationRunWorkerCompleted;
            bgwGetFsbLocation.RunWorkerAsync();
        }

        private void BgwGetFsbLocationDoWork(object sender, DoWorkEventArgs e)
        {
            // The result is delivered through the GetFsbLocationDone callback set in the
            // constructor.
            localBackupHandler.GetFsbLocation();
        }

        private void BgwGetFsbLocationRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ViewBase.UnLockUI();

            UILoger.Log("Sending Protection Index Change Notification");
            // Sends the protection index change message through the pipe client on the dispatcher.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => PipeClient.sendMsg(ToasterMessageEnum.ProtectionIndChgNotifMsg.ToString())));

            GoToMainPage(STUIMvvmCommon.Service.MessageBoxResult.OK);
        }

        #endregion
    }
}
