/*
 * Drives the screen that deletes the recovery points on the drive found to hold the full system
 * backups. At construction it subscribes to external and optical device events and starts an STA
 * thread that asks the backup handler to locate that drive. The handler answers through
 * GetFsbLocationDone, which records the drive and allows deletion only when at least one backup
 * exists. Confirming deletion runs two BackgroundWorkers in sequence: the first removes the
 * recovery points, then the second rebuilds the index. After that the UI is unlocked and a success
 * or error message is shown. Device events can restart the search, and CancelAction or ClearEvent
 * detaches them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using STUIComponents.Upgrade;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;
using STUICore.Migration;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Migration;
using STUIViews;
using STUIViews.Migration;
using STUIViews.Upgrade;
using STUIComponents.Indexer;
using STUIComponents.SystemBackup;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using ErrorCode = STUIComponents.Indexer.ErrorCode;

namespace WeldeVia.Implementation.Manage.Delete
{
    public class DeleteMainViewModel : ViewModelBase
    {
        private readonly LocalBackupHandler localBackupHandler;
        private bool isDeletionAllowed;
        private bool isDeletionProcessing;
        private bool isDetecting;
        /// <summary>
        /// Drive reported by the last location search; null until a search finds one or after that
        /// drive is removed, and used as the target of both deletion and indexing.
        /// </summary>
        private BkpDrvInfo fsbLocationDrive;
        /// <summary>
        /// Set to Error before indexing starts and overwritten by the IndexationDone callback; it
        /// is only logged, while the success check reads the worker result instead.
        /// </summary>
        private ErrorCode indexationErrorCode;
		/// <summary>
		/// Thread currently running DoWorkProcess; the reference is replaced on each optical
		/// arrival and interrupted and dropped by CancelAction.
		/// </summary>
		private Thread thLaunchProcess;

		public DeleteMainViewModel()
        {
            // The command can always execute; whether deletion is offered is exposed separately
            // through IsDeletionAllowed.
            DeleteFsbCommand = new DelegateCommand<object>(DeleteFsb, OnCanDeleteFsb);
            IsDeletionProcessing = false;
            IsDeletionAllowed = false;

            // Handlers stay attached to the shared SystemDeviceHelper until ClearEvent removes
            // them.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += SystemDeviceHelperExternalDriveDetectionEvent;
			SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
			SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += SystemDeviceHelperOpticalMediaDetectionEvent;

            // The callback must be set before the search thread starts, since the search reports
            // its result through it.
            localBackupHandler = new LocalBackupHandler {GetFsbLocationDoneFunc = GetFsbLocationDone};
			// The search runs on its own STA thread so the constructor returns without waiting for
			// drive detection.
			thLaunchProcess = new Thread(DoWorkProcess);
			thLaunchProcess.TrySetApartmentState(ApartmentState.STA);
			thLaunchProcess.Start();
        }

        public System.Windows.Input.ICommand DeleteFsbCommand { get; private set; }

        public bool IsDeletionAllowed
        {
            get { return this.isDeletionAllowed; }
            set
            {
                if (value != this.isDeletionAllowed)
                {
                    this.isDeletionAllowed = value;
                    this.OnPropertyChanged("IsDeletionAllowed");
                }
            }
        }

        public bool IsDeletionProcessing
        {
            get { return this.isDeletionProcessing; }
            set
            {
                if (value != this.isDeletionProcessing)
                {
                    this.isDeletionProcessing = value;
                    this.OnPropertyChanged("IsDeletionProcessing");
                }
            }
        }

        public bool IsDetecting
        {
            get { return isDetecting; }
            set
            {
                if (value != isDetecting)
                {
                    isDetecting = value;
                    this.OnPropertyChanged("IsDetecting");
                }
            }
        }

        public override void ClearEvent()
        {
			SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= SystemDeviceHelperOpticalMediaDetectionEvent;
			SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
			SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -= SystemDeviceHelperExternalDriveDetectionEvent;
        }

        public override void CancelAction()
        {
            UILoger.Log("Action Canceled");
            base.CancelAction();
            ClearEvent();
			// Interrupt only breaks a wait, sleep or join the thread is in; a search that is not
			// blocked keeps running, and GetFsbLocationDone still checks IsCancelAction before
			// touching any state.
			if (this.thLaunchProcess != null)
			{
				this.thLaunchProcess.Interrupt();
				this.thLaunchProcess = null;
			}
        }

        /// <summary>
        /// Callback of the success message. In migration mode it records migration step 1 in the
        /// registry and moves to the migration end view; otherwise it returns home. It returns true
        /// whatever the button.
        /// </summary>
        private static bool FsbDeleted(MessageBoxResult messageboxresult)
        {
            if (MigrationSingleton.Instance.IsMigrationMode)
            {
                UILoger.Log("Fsb Deleting step 1");
                RegistryHelper.WriteInRegistryDataSafe("CurrentMigrationStep", "1");
                var viewMigrationEnd = new MigrationEndView
                {
                    VM = new MigrationEndViewModel() { }
                };

                ViewBase.ChangeMainView(viewMigrationEnd);
            }
            else
            {
                var viewHome = new Home { VM = new HomeViewModel() };
                ViewBase.ChangeMainView(viewHome);
            }
            return true;
        }

        private static bool OnCanDeleteFsb(object o)
        {
            return true;
        }

        /// <summary>
        /// Marks detection as running and starts a synchronous location search; the outcome arrives
        /// later through GetFsbLocationDone, which clears IsDetecting.
        /// </summary>
        private void DoWorkProcess()
        {
            IsDetecting = true;
			if(this.localBackupHandler != null) 
			{
				this.localBackupHandler.GetFsbLocation();
			}
        }

        /// <summary>
        /// On each optical media arrival a fresh STA search thread is started, replacing the
        /// reference in thLaunchProcess; other event types are only logged.
        /// </summary>
        private void SystemDeviceHelperOpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs args)
        {
            if (this.IsCancelAction)
            {
                return;
            }

            UILoger.Log("Media Detected");
            if (args.DeviceEventType == DeviceEventType.Arrival)
            {
                UILoger.Log("Media insert");
				this.thLaunchProcess = new Thread(DoWorkProcess);
				this.thLaunchProcess.TrySetApartmentState(ApartmentState.STA);
				this.thLaunchProcess.Start();
            }
        }

        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs mediaDetectionEventArgs)
        {
            if (this.IsCancelAction)
            {
                return;
            }
            
            UILoger.Log("Media Detected");
            if (mediaDetectionEventArgs.DeviceEventType == DeviceEventType.Arrival)
            {
                UILoger.Log("Media insert");
				this.thLaunchProcess = new Thread(this.DoWorkProcess);
				this.thLaunchProcess.TrySetApartmentState(ApartmentState.STA);
				this.thLaunchProcess.Start();
            }
        }
        /// <summary>
        /// Unlike the optical handlers, this one has no IsCancelAction check and searches on the
        /// event's own thread. Removing the drive that holds the backups reports a missing
        /// location, which clears fsbLocationDrive. A later arrival starts a new search only while
        /// no drive is known.
        /// </summary>
        private void SystemDeviceHelperExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (args.DrvInfo == null)
                return;
            if (args.DeviceEventType == DeviceEventType.Removal)
            {
                if (args.DrvInfo.CompareDriveLetter(this.fsbLocationDrive))
                {
                    GetFsbLocationDone(true, null);
                }
            }
            else if (args.DeviceEventType == DeviceEventType.Arrival)
            {
                if (fsbLocationDrive != null) return;
                localBackupHandler.GetFsbLocation();
            }
        }

        /// <summary>
        /// Only asks for confirmation; the work itself starts in ConfirmDeletion when the user
        /// answers Yes.
        /// </summary>
        private void DeleteFsb(object o)
        {
            ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_END_012"), MessageBoxButton.YesNo, ConfirmDeletion);

        }

        /// <summary>
        /// Result of a location search. When isRepoLocationMissing is true it stores the drive
        /// (possibly null) and stops, leaving IsDeletionAllowed as it was. Otherwise a backup count
        /// of 0 disables deletion and shows an error whose callback is GoToHome. That message box
        /// goes through the application dispatcher so it is shown on the dispatcher's thread
        /// whichever thread reports the result.
        /// </summary>
        private void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo drvInfo)
        {
            if (this.IsCancelAction)
            {
                return;
            }
            
            IsDetecting = false;
            fsbLocationDrive = drvInfo;
            if (isRepoLocationMissing) return;

            if (STImageManagement.GetFsbCount() == 0)
            {
                UILoger.Log("No FSB to delete", LogLevelEnum.Warning);
                IsDeletionAllowed = false;

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_037"),MessageBoxButton.Ok, GoToHome);
                }));
                return;
            }
            IsDeletionAllowed = true;
        }

        /// <summary>
        /// Answers other than Yes change nothing. Yes disables deletion, flags processing and locks
        /// the UI before queueing the work, so nothing else starts until
        /// BgwIndexerRunWorkerCompleted unlocks it.
        /// </summary>
        private bool ConfirmDeletion(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsDeletionAllowed = false;
                IsDeletionProcessing = true;

                ViewBase.LockUI();

                var bgw = new BackgroundWorker();
                bgw.DoWork += BgwFsbDeletionDoWork;
                bgw.RunWorkerCompleted += BgwFsbDeletionRunWorkerCompleted;
                bgw.RunWorkerAsync();
            }
            return true;
        }

        /// <summary>
        /// Runs on a thread-pool thread; the returned value becomes the worker result, but the
        /// completion handler moves on to indexing without reading it.
        /// </summary>
        private void BgwFsbDeletionDoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = localBackupHandler.DeleteAllRecoveryPoint(fsbLocationDrive);
        }

        private void BgwFsbDeletionRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            StartIndexing();
        }

        /// <summary>
        /// Indexing runs as a second worker so it starts only after the recovery point deletion has
        /// completed.
        /// </summary>
        private void StartIndexing()
        {
            UILoger.Log("Enter StartIndexing");

            var bgw = new BackgroundWorker();
            bgw.DoWork += BgwIndexerDoWork;
            bgw.RunWorkerCompleted += BgwIndexerRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        private void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            // Preset to Error so the log shows failure if IndexationDone is never called.
            indexationErrorCode = ErrorCode.Error;

            // An exception, including one from a null fsbLocationDrive, is logged and leaves
            // e.Result null, which the completion handler treats as failure.
            try
            {
                var indexation = new IndexerHandler();
                indexation.IndexingDoneHandler = IndexationDone;
                UILoger.Log("Start DeleteFullSystemBackup");
                e.Result = indexation.DeleteFullSystemBackup(fsbLocationDrive.FullPathRepoLocation);
                
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Error while launching DeleteFullSystemBackup: {0} Stack {1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Unlocks the UI and backs up the RP files whatever the outcome. Only a result equal to
        /// ErrorCode.Success shows the success message that leads to FsbDeleted. Anything else,
        /// including null, shows IDS_ERR_012 and re-enables deletion for a retry.
        /// </summary>
        private void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Indexation Done: {0}", indexationErrorCode));
            ViewBase.UnLockUI();
            //backup repo after operation.
            SystemEnvironment.GetInstance().BackupRpFiles();
            IsDeletionProcessing = false;
            if ((e.Result is ErrorCode) && ((e.Result as ErrorCode) == ErrorCode.Success))
            {
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_END_013"), MessageBoxButton.Ok, FsbDeleted);
            }
            else
            {
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_012"), MessageBoxButton.Ok, GoToHome);
                IsDeletionAllowed = true;
            }
        }

        /// <summary>
        /// Detaches the device events. It switches views only in migration mode, to the migration
        /// notification view, and always returns false.
        /// </summary>
        private bool GoToHome(MessageBoxResult messageboxresult)
        {
            ClearEvent();
            if (MigrationSingleton.Instance.IsMigrationMode)
            {
                var viewMigration = new MigrationNotificationView { VM = new MigrationNotificationViewModel() };
                ViewBase.ChangeMainView(viewMigration);
            }
            return false;
        }

        /// <summary>
        /// Indexer callback; the stored code is used only by the completion log line.
        /// </summary>
        private void IndexationDone(ErrorCode errorCode)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Indexation Done: {0}", errorCode));
            this.indexationErrorCode = errorCode;
        }
    }
}
