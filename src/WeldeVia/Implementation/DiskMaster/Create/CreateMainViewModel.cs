/*
 * Drives the rescue disk creation screen: it finds a drive to write the rescue disk to, checks
 * that the drive can be used, and then hands off to the process view or the drive selection view.
 * Work runs as a chain of background workers. The first refreshes the system's drive info, the
 * next measures the content size if no size is stored yet, and the last asks the master disk
 * helper for drives that can hold the disk. Callbacks from the helper and from the local backup
 * handler fill the drive list, pick the first drive and check where the FSB repository lives. The
 * chosen drive, the content size and the recovery point move choice live in the application-wide
 * RescueDiskUserSelection, so they carry over from one screen to the next. A single lock-guarded
 * cancel flag, set by Cleanup, makes every later step and event handler return at once.
 */
namespace WeldeVia.Implementation.DiskMaster.Create
{
    using System;
    using System.Collections.ObjectModel;
    using STUICore.Backup.SystemBackup;
    using STUICore.Core;
    using STUIComponents.RescueDisk;

    using STUIMvvmCommon.View;
    using ViewBase = STUIMvvmCommon.View.ViewBase;

    using STUIMvvmCommon.ViewModel;

    using System.Configuration;

    using STUIComponents;

    using STUICore.Logging;

    using STUIMvvmCommon.Service;

    using System.Threading;

    using STUIComponents.Upgrade;

    using STUIComponents.SystemBackup;

    using STUICore.RecoveryMedia;
    using System.ComponentModel;

    using System.Globalization;

    using STUICore.RecoveryMedia.Adr;

    using STUIViews;
    using STUIViews.DiskMaster.Create;

    using System.Windows.Controls;

    using TranslateFrmk;

    using STUIViews.DiskMaster;

    using WeldeVia.Helper;

    /// <summary>
    /// Defines Rescue Disk Creation form actions.
    /// </summary>
    public class CreateMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Synchronization lock object.
        /// </summary>
        private static readonly object SyncLock = new object();

        /// <summary>
        /// The master disk helper instance.
        /// </summary>
        private readonly StMasterDiskHelper masterDiskHelper;

        #region Fields

        /// <summary>
        /// The bkp drv info of available drives.
        /// </summary>
        private ObservableCollection<BkpDrvInfo> availableDriveList;

        /// <summary>
        /// True if create rescue disk command is enabled.
        /// </summary>
        private bool isCreateCommandEnable;

        /// <summary>
        /// Define whether drive is busy.
        /// </summary>
        private bool isLoadingDrive;

        /// <summary>
        /// Define whether drive is available.
        /// </summary>
        private bool isDriveAvailable;

        /// <summary>
        /// Rescue disk capacity limit.
        /// </summary>
        private string rescueDiskCapacityLimit;

        /// <summary>
        /// Check adr restore is availabe
        /// </summary>
        private bool isAdrRestoreAvailable;

        /// <summary>
        /// Check Fsb already created  within previous upgrade op.
        /// </summary>
        private bool isFsbAlreadyCreated;

        /// <summary>
        /// Is Rescue Disk creation can move forward.
        /// </summary>
        private bool canMakeRescueDisk;

        /// <summary>
        /// Check wether it is busy.
        /// </summary>
        private bool isBusy;
        #endregion

        #region Constructors
        /// <summary>
        /// Local Backup Handler instance
        /// </summary>
        private LocalBackupHandler lbh;

        /// <summary>
        /// Worker for getting drives
        /// </summary>
        private AbortableBackgroundWorker bgwRetrieveDrivesInfo;

        /// <summary>
        /// Worker for getting content size
        /// </summary>
        private AbortableBackgroundWorker bgwRetrieveContentSize;

        /// <summary>
        /// Worker for getting selected drive.
        /// </summary>
        private AbortableBackgroundWorker bgwRetrieveSelectedDrive;

        /// <summary>
        /// Is operation cancelled.
        /// </summary>
        private bool operationCancelled;

        /// <summary>
        /// Initializes a new instance of the CreateMainViewModel class.
        /// </summary>
        public CreateMainViewModel()
        {
            // The flag is read by worker threads through IsCancel, so it is written under the same
            // static lock.
            lock (SyncLock)
            {
                this.operationCancelled = false;
            }

            // Both CanExecute handlers always return true, so the commands are never disabled
            // through CanExecute; the checks that matter are in IsCreateCommandEnable and inside
            // CreateRescueDisk.
            this.OpenCreateRescueDiskCommand = new DelegateCommand<object>(this.CreateRescueDisk, OnCanCreateRescueDisk);
            this.OpenChangeDriveCommand = new DelegateCommand<object>(this.ChangeDrive, OnCanChangeDrive);

            // The screen starts in a loading, busy state with Create disabled; the worker chain
            // clears these flags as each step ends.
            this.IsCreateCommandEnable = false;
            this.IsLoadingDrive = true;

            this.IsBusy = true;
            // A missing key or the value "-1" means no capacity limit and gives an empty message.
            // Any other value, for example "16", is put into the IDS_RESCUE_DISK_TOO_SMALL text.
            string strRescueDiskCapacityLimit =
                ConfigurationManager.AppSettings["RescueDiskCapacityLimit"];
            this.RescueDiskCapacityLimit = ((strRescueDiskCapacityLimit != null) &&
                (strRescueDiskCapacityLimit != "-1")) ?
                string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_RESCUE_DISK_TOO_SMALL"), strRescueDiskCapacityLimit) : string.Empty;

            // ADR restore is offered only when at least one ADR archive is waiting to be burned.
            this.IsAdrRestoreAvailable = AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0;

            // This stays true unless GetFsbLocationDone finds that the chosen drive holds the FSB
            // repository and is not a master disk.
            this.canMakeRescueDisk = true;
            // The helper reports its results through these callbacks. GetAvailableDrivesListDone
            // leads to UpdateAvailableDriveList, and GetContentSizeDone stores the size and clears
            // IsBusy.
            this.masterDiskHelper = new StMasterDiskHelper
            {
                GetAvailableDrivesListDone = (driveList) => this.UpdateAvailableDriveList(driveList),
                GetContentSizeDone = (contentSize) => this.GetContentSizeDone(contentSize)
            };

            // The subscription lets drive plug and unplug events update the chosen drive while the
            // screen is open. Only ClearEvent removes it.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += new SystemDeviceHelper.DeviceDetectionEventHandler(this.SystemDeviceHelperExternalDriveDetectionEvent);

            // This starts the worker chain: drive info, then content size if none is stored yet,
            // then the search for a usable drive.
            this.bgwRetrieveDrivesInfo = new AbortableBackgroundWorker();
            this.bgwRetrieveDrivesInfo.WorkerSupportsCancellation = true;
            this.bgwRetrieveDrivesInfo.DoWork += new DoWorkEventHandler(this.BgwRetrieveDrivesInfoDoWork);
            this.bgwRetrieveDrivesInfo.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwRetrieveDrivesInfoRunWorkerCompleted);
            this.bgwRetrieveDrivesInfo.RunWorkerAsync();      
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the rescue disk Capacity Limit.
        /// </summary>
        public string RescueDiskCapacityLimit
        {
            get
            {
                return this.rescueDiskCapacityLimit;
            }

            set
            {
                this.rescueDiskCapacityLimit = value;
                this.OnPropertyChanged("RescueDiskCapacityLimit");
            }
        }

        /// <summary>
        /// Gets or sets the pre selected drive.
        /// </summary>
        public BkpDrvInfo PreSelectedDrive
        {
            get
            {
                // The value is read from and written to the shared user selection, not a local
                // field. A drive already stored there, for example one chosen on the drive
                // selection screen, is used as it is and no search runs.
                return ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive;
            }

            set
            {
                // Only a real change is written back and announced.
                if (ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive != value)
                {
                    ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive = value;
                    this.OnPropertyChanged("PreSelectedDrive");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether create command is enabled.
        /// </summary>
        public bool IsCreateCommandEnable
        {
            get
            {
                return this.isCreateCommandEnable;
            }

            set
            {
                // The setter raises PropertyChanged only on an actual change, as the other flag
                // properties below also do.
                if (this.isCreateCommandEnable != value)
                {
                    this.isCreateCommandEnable = value;
                    this.OnPropertyChanged("IsCreateCommandEnable");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether loading is busy.
        /// </summary>
        public bool IsLoadingDrive
        {
            get
            {
                return this.isLoadingDrive;
            }

            set
            {
                if (this.isLoadingDrive != value)
                {
                    this.isLoadingDrive = value;
                    this.OnPropertyChanged("IsLoadingDrive");
                }
            }
        }

        /// <summary>
        /// Gets or sets a valuer indicating whether drive is available.
        /// </summary>
        public bool IsDriveAvailable
        {
            get
            {
                return this.isDriveAvailable;
            }

            set
            {
                if (this.isDriveAvailable != value)
                {
                    this.isDriveAvailable = value;
                    this.OnPropertyChanged("IsDriveAvailable");
                }
            }
        }

        /// <summary>
        /// Gets or sets a valuer indicating whether there is any Adr data available for restore.
        /// </summary>
        public bool IsAdrRestoreAvailable
        {
            get
            {
                return this.isAdrRestoreAvailable;
            }

            set
            {
                if (this.isAdrRestoreAvailable != value)
                {
                    this.isAdrRestoreAvailable = value;
                    this.OnPropertyChanged("IsAdrRestoreAvailable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether Fsb repository is already created or not.
        /// </summary>
        public bool IsFsbAlreadyCreated
        {
            get
            {
                return this.isFsbAlreadyCreated;
            }

            set
            {
                if (this.isFsbAlreadyCreated != value)
                {
                    this.isFsbAlreadyCreated = value;
                    this.OnPropertyChanged("IsFsbAlreadyCreated");
                }
            }
        }

        /// <summary>
        /// Check whether it is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    this.OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Check wether Fsb installation will be preserved on USBDisk.
        /// </summary>
        public bool IsFsbCopySelected
        {            
            get
            {  
                // A null nullable value counts as false. The HasValue check repeats the null test,
                // and the cast only runs when a value exists.
                return ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested != null
                        && ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested.HasValue
                        && (bool)ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested;
            }

            set
            {                
                // A plain bool is compared with the nullable stored value, so setting false while
                // the stored value is null still counts as a change. It stores false and raises
                // the event.
                if (ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested != value)
                {
                    ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested = value;
                    this.OnPropertyChanged("IsFsbCopySelected");
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets the open create rescue disk command.
        /// </summary>
        public System.Windows.Input.ICommand OpenCreateRescueDiskCommand { get; set; }

        /// <summary>
        /// Gets or sets the open change drive command.
        /// </summary>
        public System.Windows.Input.ICommand OpenChangeDriveCommand { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clear event handler.
        /// </summary>
        public override void ClearEvent()
        {   
            // Cleanup cancels and stops the workers first; the handler is then detached so later
            // drive events no longer reach this instance. Because every handler also checks
            // IsCancel, any event that gets through in between is ignored.
            this.Cleanup();
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -= new SystemDeviceHelper.DeviceDetectionEventHandler(this.SystemDeviceHelperExternalDriveDetectionEvent);            
        }

        /// <summary>
        /// Cancel action when user hits cancel.
        /// </summary>
        public override void CancelAction()
        {
            // Cancel only runs Cleanup and leaves the drive detection handler attached; the cancel
            // flag makes that handler return at once.
            this.Cleanup();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Check if user can change drive
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Returns true or false</returns>
        private static bool OnCanChangeDrive(object o)
        {
            return true;
        }

        /// <summary>
        /// Check if user can create rescue disk.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Returns true or false</returns>
        private static bool OnCanCreateRescueDisk(object o)
        {
            return true;
        }

        /// <summary>
        /// Content Size operation is done
        /// </summary>
        /// <param name="contentSize">Content Size</param>
        private void GetContentSizeDone(long contentSize)
        {
            // The size is stored in the shared selection, so a later instance finds it set and
            // skips the content size worker.
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize = contentSize;
            this.IsBusy = false;
        }

        /// <summary>
        /// Cleanup handling
        /// </summary>
        private void Cleanup()
        {
            // The flag and the helper's cancel call are set together under the lock, so no step
            // checks IsCancel between the two. The workers are stopped after the lock is released.
            lock (SyncLock)
            {
                this.operationCancelled = true;
                if (this.masterDiskHelper != null)
                {
                    this.masterDiskHelper.OperationCancelled();
                }
            }

            // abort worker
            if (this.bgwRetrieveDrivesInfo != null)
            {
                // Only a running worker is aborted, but each one that exists is disposed. Workers
                // that were never created, such as the content size worker when a size was already
                // stored, are null and skipped.
                if (this.bgwRetrieveDrivesInfo.IsBusy)
                {
                    UILoger.Log("Worker to Retrieve Drives Info Aborting .. ", LogLevelEnum.Debug);
                    this.bgwRetrieveDrivesInfo.Abort();
                }

                this.bgwRetrieveDrivesInfo.Dispose();
            }

            if (this.bgwRetrieveContentSize != null)
            {
                if (this.bgwRetrieveContentSize.IsBusy)
                {
                    UILoger.Log("Worker to  Content Size Aborting .. ", LogLevelEnum.Debug);
                    this.bgwRetrieveContentSize.Abort();
                }

                this.bgwRetrieveContentSize.Dispose();
            }

            if (this.bgwRetrieveSelectedDrive != null)
            {
                if (this.bgwRetrieveSelectedDrive.IsBusy)
                {
                    UILoger.Log("Worker to Selected Drive .. ", LogLevelEnum.Debug);
                    this.bgwRetrieveSelectedDrive.Abort();
                }

                this.bgwRetrieveSelectedDrive.Dispose();
            }
        }        

        /// <summary>
        /// Raised when retrieve drive info is completed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Run worker completed event args</param>
        private void BgwRetrieveDrivesInfoRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {  
            // A cancelled worker or an instance already cancelled stops the chain here.
            if (e.Cancelled || this.IsCancel())
            {
                UILoger.Log("Worker cancelled .. ", LogLevelEnum.Debug);
                return;
            }

            // With no stored content size the chain goes through the content size worker first,
            // and that worker's completion calls RetrievePreSelectedDrive. Otherwise the size is
            // known, so IsBusy is cleared here and the drive search starts at once.
            if (ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize == null)
            {
                this.RetrieveContentSize();
            }
            else
            {
                this.IsBusy = false;
                this.RetrievePreSelectedDrive();
            }
            
            UILoger.LogStringFormatted(LogLevelEnum.Debug, "Nb Repo: {0}", STImageManagement.GetFsbCount());
            // An FSB copy can only be offered when the system has been upgraded and at least one
            // FSB repository exists.
            this.IsFsbAlreadyCreated = UpgradeHandler.IsSystemUpgraded() && STImageManagement.GetFsbCount() > 0;
            if (!this.IsFsbAlreadyCreated)
            {  
                // When no FSB repository exists from an upgrade, the recovery points move request
                // is reset to false so an old choice is not carried into creation.
                this.IsFsbCopySelected = false;              
            }
        }

        /// <summary>
        /// Raised when retrieve drive info is active
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Do work event args</param>
        private void BgwRetrieveDrivesInfoDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The one-second pause runs on the worker thread before the drive refresh; a cancel
            // during the pause is caught by the check that follows.
            Thread.Sleep(1000);
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve Drives Info Canceled .. ", LogLevelEnum.Info);
                return;
            }

            // All drive data is reset and then read again, so later filtering works on current
            // drive info.
            SystemDeviceHelper.GetInstance().ResetAllDrives();
            SystemDeviceHelper.GetInstance().RetrieveAllDrivesInfo();
        }

        /// <summary>
        /// Raised when retrieve Fsb Loc
        /// </summary>
        /// <param name="isrepolocationmissing">Is Repo location missing</param>
        /// <param name="drvinfo">Drive Info</param>
        private void GetFsbLocationDone(bool isrepolocationmissing, DrvInfo drvinfo)
        {
            if (this.IsCancel())
            {
                UILoger.Log("Get Fsb Location Done Canceled .. ", STUICore.Logging.LogLevelEnum.Info);
                return;
            }

            UILoger.Log("Is repo location is missing? : " + isrepolocationmissing);
            // The only case handled is a known repository location: creation is blocked when the
            // chosen drive has the same drive letter as the repository drive and is not itself a
            // master disk. If the location is missing, or either drive is null, canMakeRescueDisk
            // keeps its value.
            if (!isrepolocationmissing)
            {
                if (this.PreSelectedDrive != null)
                {
                    UILoger.LogStringFormatted(LogLevelEnum.Debug, "PreSelectedDrive letter: {0}, IsMasterDisk: {1}", this.PreSelectedDrive.DriveLetter, this.PreSelectedDrive.IsMasterDisk);
                }

                if (drvinfo != null)
                {
                    UILoger.Log("Drv info letter : " + drvinfo.DriveLetter);
                }

                if ((this.PreSelectedDrive != null) && (drvinfo != null) && this.PreSelectedDrive.DriveLetter.Equals(drvinfo.DriveLetter) && (!this.PreSelectedDrive.IsMasterDisk))
                {
                    // Nothing in this class sets the flag back to true, so for the rest of this
                    // instance CreateRescueDisk shows the IDS_RDIS_065 message instead of the
                    // confirmation.
                    this.canMakeRescueDisk = false;
                }
            }
        }

        /// <summary>
        /// Raised when drives detection is changed
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Device detection event args</param>
        private void SystemDeviceHelperExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (this.IsCancel())
            {
                UILoger.Log("System Device Helper External DriveDetection Event Canceled .. ", STUICore.Logging.LogLevelEnum.Info);
                return;
            }

            UILoger.Log("Rescue Disk Creation: External Hard Drive Detection Event");

            // Events that carry no drive info are ignored.
            if (args.DrvInfo == null)
            {
                return;
            }

            if (args.DeviceEventType == DeviceEventType.Removal)
            {
                UILoger.Log("Detection type: Removal");
                this.RemoveDrive(args.DrvInfo);
                // The list is updated first. If the removed drive was the chosen one,
                // UpdatePreSelectedDrive then picks the new first entry, or clears the choice when
                // the list is empty.
                if ((this.PreSelectedDrive != null) && args.DrvInfo.CompareDriveLetter(this.PreSelectedDrive))
                {
                    this.UpdatePreSelectedDrive();
                }
            }
            else if (args.DeviceEventType == DeviceEventType.Insertion)
            {
                UILoger.Log("Detection type: Insertion");
                // An inserted drive never replaces a drive already chosen; a search runs only when
                // nothing is chosen.
                if (this.PreSelectedDrive != null)
                {
                    return;
                }

                this.RetrievePreSelectedDrive();
            }
        }

        /// <summary>
        /// Action when user clicks create rescue disk
        /// </summary>
        /// <param name="o">Object</param>
        private void CreateRescueDisk(object o)
        {
            UILoger.Log(" canMakeRescueDisk : " + this.canMakeRescueDisk);

            // Three cases. With a drive and no FSB conflict a Yes/No confirmation is shown. With a
            // drive and a conflict only an information message is shown. With no drive nothing
            // happens.
            if (this.PreSelectedDrive != null && this.canMakeRescueDisk)
            {
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_084"), MessageBoxButton.YesNo, this.ConfirmCreationCallback);
            }
            else if (this.PreSelectedDrive != null && !this.canMakeRescueDisk)
            {
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_065"), MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Confirmation message box callback handling
        /// </summary>
        /// <param name="messageBoxResult">Confirmation message box callback handling</param>
        /// <returns>Returns true or false</returns>
        private bool ConfirmCreationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // ClearEvent runs before the switch so the workers stop and this view model no
                // longer gets drive events once the process view takes over. A No answer leaves
                // the screen as it is, and the callback returns true either way.
                this.ClearEvent();                
                ProcessView view = new ProcessView();
                view.VM = new ProcessViewModel();
                ViewBase.ChangeSubView(view, true);
            }
            
            return true;
        }

        /// <summary>
        /// Action when user clicks change drive
        /// </summary>
        /// <param name="o">Object</param>
        private void ChangeDrive(object o)
        {
            // The same teardown as before creation: stop the workers and detach events, then show
            // the drive selection view.
            this.ClearEvent();
            DriveSelectionView view = new DriveSelectionView();
            view.VM = new DriveSelectionViewModel();
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// Retrieve pre selected drive
        /// </summary>
        private void RetrievePreSelectedDrive()
        {
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve Pre Selected Drive .. ", STUICore.Logging.LogLevelEnum.Info);
                return;
            }

            // A worker is created only when no drive is chosen. Otherwise the stored drive is
            // accepted and the screen is marked ready at once.
            if (this.PreSelectedDrive == null)
            {   
                this.bgwRetrieveSelectedDrive = new AbortableBackgroundWorker();
                this.bgwRetrieveSelectedDrive.WorkerSupportsCancellation = true;
                this.bgwRetrieveSelectedDrive.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwRetrieveSelectedDriveDoWork);
                string strRescueDiskCapacityLimit =
                    ConfigurationManager.AppSettings["RescueDiskCapacityLimit"];
                // A set limit takes priority over the content size as the worker's argument.
                // long.Parse throws if the setting is not a whole number, for example "16GB".
                if ((ConfigurationManager.AppSettings["RescueDiskCapacityLimit"] != null) && (strRescueDiskCapacityLimit != "-1"))
                {
                    long rescueDiskCapacity = long.Parse(strRescueDiskCapacityLimit);
                    this.bgwRetrieveSelectedDrive.RunWorkerAsync(rescueDiskCapacity);
                }
                else
                {
                   // ContentSize is a nullable long. When it holds a value it is boxed as a plain
                   // long and passes the type check in the worker. When it is null the worker gets
                   // null and returns without searching, so IsLoadingDrive stays true.
                   this.bgwRetrieveSelectedDrive.RunWorkerAsync(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize); 
                }
                
            }
            else
            {
                this.IsLoadingDrive = false;
                this.IsDriveAvailable = true;
                this.IsCreateCommandEnable = true;
            }
        }

        /// <summary>
        /// Do work for retrieving selected drive
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Do work event args</param>
        private void BgwRetrieveSelectedDriveDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve selected Drive Do Work .. ", LogLevelEnum.Info);
                return;
            }

            // Any argument that is not a long, including null, ends the worker quietly.
            if (!(e.Argument is long))
            {
                return;
            }

            long contentSize = (long)e.Argument;
            // The helper returns its result through GetAvailableDrivesListDone, which leads to
            // UpdateAvailableDriveList.
            this.masterDiskHelper.GetAvailableDrivesList(contentSize);
        }

        /// <summary>
        /// Update available drive list
        /// </summary>
        /// <param name="driveList">Drive list</param>
        private void UpdateAvailableDriveList(ObservableCollection<BkpDrvInfo> driveList)
        {
            if (this.IsCancel())
            {
                UILoger.Log("Updat Available Drive List .. ", LogLevelEnum.Info);
                return;
            }

            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "UpdateAvailableDriveList: {0}", driveList.Count));
            string strRescueDiskCapacityLimit =
                ConfigurationManager.AppSettings["RescueDiskCapacityLimit"];
            // The filtering has two modes. With a limit set, drives are judged by total size
            // against the limit times 1024. Without one, they are judged by free space against the
            // content size.
            if ((strRescueDiskCapacityLimit != null) && (strRescueDiskCapacityLimit != "-1"))
            {
                foreach (BkpDrvInfo bkpdrvinfo in driveList)
                {
                    // This loop only writes each drive's scaled total space to the log and has no
                    // effect on the filtering.
                    UILoger.Log(string.Format("{0} < {1}", (bkpdrvinfo.TotalSpace * 1024 * 1024), 3000000000000));
                }

                long rescueDiskCapacity = long.Parse(strRescueDiskCapacityLimit);
                // Each call builds a new list, so drives dropped by this filter never stay in it.
                this.availableDriveList = new ObservableCollection<BkpDrvInfo>();
                foreach (BkpDrvInfo driveinfo in driveList)
                {
                    // A strict comparison: with a limit of "32" a drive must report TotalSpace
                    // above 32768. A drive at exactly 32768 is dropped.
                    if (driveinfo.TotalSpace > (rescueDiskCapacity * 1024))
                    {
                        bool isRTRdrive = false;
                        // Drives that share a letter with an entry in RemovableMediaList are left
                        // out of the list. The loop keeps running after a match, which does not
                        // change the result.
                        foreach (RmcDrvInfo rtrDrv in SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList)
                        {
                            if (rtrDrv.DriveLetter == driveinfo.DriveLetter)
                            {
                                isRTRdrive = true;
                            }
                        }

                        if (!isRTRdrive)
                        {
                            this.availableDriveList.Add(driveinfo);
                        }
                    }
                }
            }
            else
            {
                // With no stored content size the reserve is 0, so any drive with some free space
                // passes. With a size of 500 a drive needs FreeSpace of at least 501.
                long driveReservedSpace = ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize ?? 0;

                this.availableDriveList = new ObservableCollection<BkpDrvInfo>();
                foreach (BkpDrvInfo driveinfo in driveList)
                {
                    bool isRTRdrive = false;
                    foreach (RmcDrvInfo rtrDrv in SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList)
                    {
                        if (rtrDrv.DriveLetter == driveinfo.DriveLetter)
                        {
                            isRTRdrive = true;
                        }
                    }

                    if (!isRTRdrive && driveinfo.FreeSpace > driveReservedSpace)
                    {
                        this.availableDriveList.Add(driveinfo);
                    }
                }
            }

            // Re-selection always follows a rebuild of the list, so the chosen drive is the first
            // entry of the new list or null.
            this.UpdatePreSelectedDrive();
        }

        /// <summary>
        /// Update pre selected drive
        /// </summary>
        private void UpdatePreSelectedDrive()
        {
            if (this.IsCancel())
            {
                UILoger.Log("Update Pre Selected Drive Aborting .. ", LogLevelEnum.Info);
                return;
            }

            this.IsLoadingDrive = false;
            // An empty or missing list clears the choice and disables Create. The empty list can
            // come from the filter or from removals in RemoveDrive.
            if (this.availableDriveList == null || this.availableDriveList.Count == 0)
            {
                this.IsCreateCommandEnable = false;
                this.IsDriveAvailable = false;
                this.PreSelectedDrive = null;
                return;
            }

            UILoger.LogStringFormatted(
                STUICore.Logging.LogLevelEnum.Debug,
                "UpdatePreSelectedDrive: Count: {0}",
                this.availableDriveList.Count);
            UILoger.LogStringFormatted(
                STUICore.Logging.LogLevelEnum.Debug,
                "UpdatePreSelectedDrive: 0: {0}",
                this.availableDriveList[0].DriveLetter);

            // The first usable drive is chosen. The order is whatever the helper returned, after
            // filtering.
            this.PreSelectedDrive = this.availableDriveList[0];
            this.IsCreateCommandEnable = true;
            this.IsDriveAvailable = true;

            // A new handler is created on each call. Its callback GetFsbLocationDone may then
            // block creation when the chosen drive holds the FSB repository.
            this.lbh = new LocalBackupHandler
            {
                GetFsbLocationDoneFunc = new LocalBackupHandler.GetFsbLocationDoneFunction(this.GetFsbLocationDone)
            };
            UILoger.Log("Get FSB LOCATION");
            this.lbh.GetFsbLocation();
        }

        /// <summary>
        /// Remove drive
        /// </summary>
        /// <param name="drvInfo">Drive info</param>
        private void RemoveDrive(DrvInfo drvInfo)
        {
            // Drive events that arrive before the first list is built have nothing to remove.
            if (this.availableDriveList == null)
            {
                return;
            }

            foreach (BkpDrvInfo driveinfo in this.availableDriveList)
            {
                if (driveinfo.CompareDriveLetter(drvInfo))
                {
                    // The break is needed: changing an ObservableCollection during foreach makes
                    // the next step of the loop throw. Only the first match is removed.
                    this.availableDriveList.Remove(driveinfo);
                    break;
                }
            }
        }

        /// <summary>
        /// Retrieve content size
        /// </summary>
        private void RetrieveContentSize()
        {
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve Content Size Aborting .. ", LogLevelEnum.Info);
                return;
            }

            this.bgwRetrieveContentSize = new AbortableBackgroundWorker();
            // The completion handler continues the chain with RetrievePreSelectedDrive. IsBusy is
            // cleared by GetContentSizeDone, not here.
            this.bgwRetrieveDrivesInfo.WorkerSupportsCancellation = true;
            this.bgwRetrieveContentSize.DoWork += new DoWorkEventHandler(this.BgwRetrieveContentSizeDoWork);
            this.bgwRetrieveContentSize.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwRetrieveContentSizeRunWorkerCompleted);
            this.bgwRetrieveContentSize.RunWorkerAsync();
        }

        /// <summary>
        /// Call when retrieve content size does work.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Do work event args</param>
        private void BgwRetrieveContentSizeDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve Content Size Aborting .. ", LogLevelEnum.Info);
                return;
            }

            // The helper reports the size through GetContentSizeDone, which stores it in the
            // shared selection for the drive search that follows.
            this.masterDiskHelper.RetrieveContentSize();
        }

        /// <summary>
        /// Called when Retrieve Content Size is completed
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Do work event args</param>
        private void BgwRetrieveContentSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled worker or instance does not go on to the drive search.
            if (e.Cancelled || this.IsCancel())
            {
                return;
            }

            this.RetrievePreSelectedDrive();
        }

        /// <summary>
        /// Check if cancel
        /// </summary>
        /// <returns>Returns yes if cancelled, otherwise return false</returns>
        private bool IsCancel()
        {
            // The lock pairs with the writes in the constructor and in Cleanup, so worker threads
            // and event handlers read the current flag.
            lock (SyncLock)
            {
                return this.operationCancelled;
            }
        }

       #endregion
    }
}
