/*
 * Loads the computer entries stored on the chosen rescue disk drive into a bindable list, and
 * deletes a selected entry after the user confirms. Loading is a chain of background workers, each
 * started from the previous one's completion handler: first the disk handler's drive path, then
 * the backup repository location, then the entry list. The handlers return results through
 * callbacks wired in the constructor, which store them in fields that later steps read. Deletion
 * passes through one or two message boxes and its own worker, then updates the list or switches to
 * drive selection. A cancel flag guarded by a lock stops each step once Cleanup has run.
 */
namespace WeldeVia.Implementation.DiskMaster.Manage
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;
    using STOLIndexManagement;
    using STUICore;
    using STUICore.ActivityLog;
    using Component = STUICore.ActivityLog.Component;
    using STUICore.Backup.SystemBackup;
    using STUICore.Logging;
    using WeldeVia.Helper;
    using TranslateFrmk;

    /// <summary>
    /// The rescue disk manage view model.
    /// </summary>
    /// <remarks>
    /// This also handles all the communication with STDiskHandler
    /// </remarks>
    public class ManageViewModel : STUIMvvmCommon.ViewModel.ViewModelBase
    {
        /// <summary>
        /// The sync lock.
        /// </summary>
        private static readonly object SyncLock = new object();

        /// <summary>
        /// The Stmaster disk handler.
        /// </summary>
        private readonly STUIComponents.RescueDisk.StMasterDiskHandler masterDiskHandler;

        /// <summary>
        /// The local backup handler.
        /// </summary>
        private readonly STUIComponents.SystemBackup.LocalBackupHandler localBackupHandler;

        /// <summary>
        /// The computers list.
        /// </summary>
        private eu_me_UserControlWPF.Core.ObservableCollectionEx<ComputerInfo> computersList;

        /// <summary>
        /// The selected computer info.
        /// </summary>
        private ComputerInfo selectedComputerInfo;

        /// <summary>
        /// Can delete computer entry
        /// </summary>
        private bool isDeleteCommandEnable;

        /// <summary>
        /// The isLoading flag
        /// </summary>
        private bool isLoadingDrives = false;

        /// <summary>
        /// The fsb location on drive
        /// </summary>
        private BkpDrvInfo fsbDrive;

        /// <summary>
        /// The repo location missing flag
        /// </summary>
        private bool isRepoLocationMissing;

        /// <summary>
        /// Flag to handle task cancel
        /// </summary>
        private bool operationCancelled;

        /// <summary>
        /// Selected recovery point chain drive found flag.
        /// </summary>
        private bool recoveryPointChainOnSelectedDrive;

        /// <summary>
        /// ComputerRescueDiskFullPath
        /// </summary>
        private string computerRescueDiskFullPath = string.Empty;

        /// <summary>
        /// List of computer infos.
        /// </summary>
        private List<ComputerInfo> computerInfos = new List<ComputerInfo>();

        /// <summary>
        /// The bgw rescue disk full path.
        /// </summary>
        private AbortableBackgroundWorker bgwRescueDiskFullPath;

        /// <summary>
        /// The bgw get fsb location.
        /// </summary>
        private AbortableBackgroundWorker bgwGetFsbLocation;

        /// <summary>
        /// The bgw get entries.
        /// </summary>
        private AbortableBackgroundWorker bgwGetEntries;

        /// <summary>
        /// The bgw delete entries.
        /// </summary>
        private AbortableBackgroundWorker bgwDeleteEntries;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageViewModel"/> class.
        /// </summary>
        public ManageViewModel()
        {
            // The can-execute check OnCanDeleteComputerEntry always returns true, so the command
            // itself never reports disabled. The separate IsDeleteCommandEnable property is what
            // this class toggles as the list fills or empties.
            this.DeleteComputerFromDiskCommand = new STUIMvvmCommon.ViewModel.DelegateCommand<object>(this.DeleteComputerEntry, OnCanDeleteComputerEntry);
            this.ComputersList = new eu_me_UserControlWPF.Core.ObservableCollectionEx<ComputerInfo>();

            // The backup handler reports the repository location through FsbLocationReceived. That
            // callback stores the location in fsbDrive and isRepoLocationMissing, which
            // CheckRepoOnSelectedDrive reads after the location worker completes.
            this.localBackupHandler = new STUIComponents.SystemBackup.LocalBackupHandler()
            {
                GetFsbLocationDoneFunc = new STUIComponents.SystemBackup.LocalBackupHandler.GetFsbLocationDoneFunction(this.FsbLocationReceived)
            };

            // Both callbacks only write fields. GetEntriesListDone replaces computerInfos, which
            // the entries worker's completion handler copies into ComputersList. DriveInfo stores
            // the drive path that CheckRepoOnSelectedDrive compares against the repository drive.
            this.masterDiskHandler = new STUIComponents.RescueDisk.StMasterDiskHandler()
            {
                GetEntriesListDone = new Action<List<ComputerInfo>>(this.GetEntriesListDone),
                DriveInfo = driveLetterPath => this.computerRescueDiskFullPath = driveLetterPath
            };

            // Starts the load chain at construction: drive path, then repository location, then
            // entry list, each started from the previous worker's completion handler.
            this.GetComputerRescueDiskFullPath();

            this.operationCancelled = false;
        }

        /// <summary>
        /// Gets the command to deleteComputer from disk
        /// </summary>
        public ICommand DeleteComputerFromDiskCommand { get; private set; }

        /// <summary>
        /// Gets or sets the list of computer infos
        /// </summary>
        public eu_me_UserControlWPF.Core.ObservableCollectionEx<ComputerInfo> ComputersList
        {
            get { return this.computersList; }
            set
            {
                this.computersList = value;
                this.OnPropertyChanged("ComputersList");
            }
        }

        /// <summary>
        /// Gets or sets the selectedComputerInfo
        /// </summary>
        public ComputerInfo SelectedComputerInfo
        {
            get { return this.selectedComputerInfo; }
            set
            {
                this.selectedComputerInfo = value;
                this.OnPropertyChanged("SelectedComputerInfo");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is delete Command enabled
        /// </summary>
        public bool IsDeleteCommandEnable
        {
            get
            {
                return this.isDeleteCommandEnable;
            }

            set
            {
                this.isDeleteCommandEnable = value;
                this.OnPropertyChanged("IsDeleteCommandEnable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading drives.
        /// </summary>
        public bool IsLoadingDrives
        {
            get
            {
                return this.isLoadingDrives;
            }

            set
            {
                // Set true while entries reload or while a confirmed deletion runs. It is set
                // false when the entries worker completes without cancellation, or when
                // RefreshControlStatus finds entries in the list.
                this.isLoadingDrives = value;
                this.OnPropertyChanged("IsLoadingDrives");
            }
        }

        /// <summary>
        /// The cancel action.
        /// </summary>
        public override void CancelAction()
        {
            // Cancelling the screen and clearing its events both run the same Cleanup, so either
            // one stops any worker chain still in flight.
            this.Cleanup();
        }

        /// <summary>
        /// The clear event.
        /// </summary>
        public override void ClearEvent()
        {
            this.Cleanup();
        }

        /// <summary>
        /// Check if able to delete computer entry
        /// </summary>
        private static bool OnCanDeleteComputerEntry(object o)
        {
           // Always allows execution. DeleteComputerEntry itself returns early when nothing is
           // selected or the screen has been cancelled.
           return true;
        }

        /// <summary>
        /// The cleanup.
        /// </summary>
        private void Cleanup()
        {
            // The flag is written under SyncLock, the same lock IsCancel reads it under. The disk
            // handler is notified inside the same lock. SyncLock is static, so every instance
            // shares one lock object, while the flag belongs to each instance.
            lock (SyncLock)
            {
                this.operationCancelled = true;

                if (this.masterDiskHandler != null)
                {
                    this.masterDiskHandler.OperationCancelled();
                }
            }

            // The four workers are handled alike: each is aborted only if it is still busy, then
            // disposed. A worker not created yet is null and is skipped, so Cleanup can run at any
            // point in the chain. The completion handlers also check IsAbort.
            if (this.bgwRescueDiskFullPath != null)
            {
                if (this.bgwRescueDiskFullPath.IsBusy)
                {
                    STUICore.Logging.UILoger.Log("Rescue Disk Full Path Aborting .. ", LogLevelEnum.Info);
                    this.bgwRescueDiskFullPath.Abort();
                }

                this.bgwRescueDiskFullPath.Dispose();
            }

            if (this.bgwGetFsbLocation != null)
            {
                if (this.bgwGetFsbLocation.IsBusy)
                {
                    STUICore.Logging.UILoger.Log("Get Fsb Location Aborting .. ", LogLevelEnum.Info);
                    this.bgwGetFsbLocation.Abort();
                }

                this.bgwGetFsbLocation.Dispose();
            }

            if (this.bgwGetEntries != null)
            {
                if (this.bgwGetEntries.IsBusy)
                {
                    STUICore.Logging.UILoger.Log("Get Entries Aborting .. ", LogLevelEnum.Info);
                    this.bgwGetEntries.Abort();
                }

                this.bgwGetEntries.Dispose();
            }

            if (this.bgwDeleteEntries != null)
            {
                if (this.bgwDeleteEntries.IsBusy)
                {
                    STUICore.Logging.UILoger.Log("Delete Entries Aborting .. ", LogLevelEnum.Info);
                    this.bgwDeleteEntries.Abort();
                }

                this.bgwDeleteEntries.Dispose();
            }
        }

        /// <summary>
        /// Get entries list completed method
        /// </summary>
        /// <param name="newComputerInfos">list of computer infos found</param>
        private void GetEntriesListDone(List<ComputerInfo> newComputerInfos)
        {
            // Assigned as the handler's GetEntriesListDone callback. The list is replaced, not
            // merged. BgwGetEntriesRunWorkerCompleted copies whatever list is held here when it
            // runs, which is the initial empty list if the callback has not fired yet.
            this.computerInfos = newComputerInfos;
        }

        /// <summary>
        /// The get rescue disk full path.
        /// </summary>
        private void GetComputerRescueDiskFullPath()
        {
            // First link of the load chain. A new worker is assigned to the field, so Cleanup
            // disposes the one most recently started.
            this.bgwRescueDiskFullPath = new AbortableBackgroundWorker();
            this.bgwRescueDiskFullPath.DoWork += new DoWorkEventHandler(this.BgwRescueDiskFullPathDoWork);
            this.bgwRescueDiskFullPath.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwRescueDiskFullPathRunWorkerCompleted);

            this.bgwRescueDiskFullPath.RunWorkerAsync();
        }

        /// <summary>
        /// Retrieve rescue disk full path doWork
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">parameter</param>
        private void BgwRescueDiskFullPathDoWork(object sender, DoWorkEventArgs e)
        {
            // The cancel check runs before the one-second sleep. A cancel that arrives during the
            // sleep is seen only by the completion handler, not here.
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Retrieve Rescue Disk Full Path Canceled .. ", LogLevelEnum.Warning);
                return;
            }

            System.Threading.Thread.Sleep(1000);
            // Nothing is put in e.Result. The drive path used later reaches this class only
            // through the DriveInfo callback, which writes computerRescueDiskFullPath.
            this.masterDiskHandler.GetDriveFullPath();
        }

        /// <summary>
        /// Retrieve rescue disk full path completed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">parameter</param>
        private void BgwRescueDiskFullPathRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stops the chain if the worker was cancelled, the screen was cleaned up, or the
            // worker was aborted. Otherwise it moves on to the repository location lookup.
            if (e.Cancelled || this.IsCancel() || this.bgwRescueDiskFullPath.IsAbort)
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            this.GetFsbLocation();
        }

        /// <summary>
        /// The get fsb location.
        /// </summary>
        private void GetFsbLocation()
        {
            // Rechecked because this runs from the previous worker's completion, and Cleanup may
            // have set the flag by then.
            if (this.IsCancel())
            {
                return;
            }

            this.bgwGetFsbLocation = new AbortableBackgroundWorker();
            this.bgwGetFsbLocation.DoWork += new DoWorkEventHandler(this.BgwGetFsbLocationDoWork);
            this.bgwGetFsbLocation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwGetFsbLocationRunWorkerCompleted);

            this.bgwGetFsbLocation.RunWorkerAsync();
        }

        /// <summary>
        /// The bgw get fsb location do work.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwGetFsbLocationDoWork(object sender, DoWorkEventArgs e)
        {
            if (this.IsCancel())
            {
                return;
            }

            STUICore.Logging.UILoger.Log("Enter BgwGetFsbLocationDoWork");
            // The result is delivered through FsbLocationReceived rather than e.Result, so the
            // completion handler works from the fields that callback set.
            this.localBackupHandler.GetFsbLocation();
        }

        /// <summary>
        /// The bgw get fsb location completed method.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwGetFsbLocationRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || this.IsCancel() || this.bgwGetFsbLocation.IsAbort)
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // recoveryPointChainOnSelectedDrive is worked out before the entries reload. That way
            // it is in place by the time an entry can be selected and ConfirmDeletionCallback
            // reads it.
            this.CheckRepoOnSelectedDrive();
            this.RefreshEntries();
        }

        /// <summary>
        /// The FSB location received.
        /// </summary>
        /// <param name="newIsRepoLocationMissing">
        /// The new Is Repo Location Missing.
        /// </param>
        /// <param name="drvInfo">
        /// The new Location.
        /// </param>
        private void FsbLocationReceived(bool newIsRepoLocationMissing, BkpDrvInfo drvInfo)
        {
            STUICore.Logging.UILoger.Log("Enter FsbLocationReceived");
            // A callback that arrives after Cleanup leaves fsbDrive and isRepoLocationMissing
            // unchanged.
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            this.fsbDrive = drvInfo;
            this.isRepoLocationMissing = newIsRepoLocationMissing;
        }

        /// <summary>
        /// The check repo on selected drive.
        /// </summary>
        private void CheckRepoOnSelectedDrive()
        {
            STUICore.Logging.UILoger.Log("Enter CheckRepoOnSelectedDrive");
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // The drive comparison needs both a reported repository location and a non-null drive.
            // If either is missing, the else branch sets the flag false.
            if (!this.isRepoLocationMissing && this.fsbDrive != null)
            {
                STUICore.Logging.UILoger.LogStringFormatted(LogLevelEnum.Info, "ComputerRescueDiskFullPath: {0}", this.computerRescueDiskFullPath);
                STUICore.Logging.UILoger.LogStringFormatted(LogLevelEnum.Info, "SelectedDrive: {0}", this.fsbDrive.FullPathRepoLocation);

                // With an empty or null rescue disk path, the flag keeps its previous value, which
                // is false for a new instance.
                if (!string.IsNullOrEmpty(this.computerRescueDiskFullPath))
                {
                    // Compares only the first character of each string, case-sensitively. For a
                    // path "E:\..." and a drive letter "E:", both give "E" and the flag becomes
                    // true. "e" against "E" gives false.
                    this.recoveryPointChainOnSelectedDrive
                      = this.computerRescueDiskFullPath.Substring(0, 1) == this.fsbDrive.DriveLetter.Substring(
                          0,
                          1);
                }
            }
            else
            {
                // Reached when the repository location is reported missing, when fsbDrive is null,
                // or both. Only a null drive gets the extra warning.
                if (this.fsbDrive == null)
                {
                    STUICore.Logging.UILoger.Log("No Selected Drive found ! ", LogLevelEnum.Warning);
                }

                STUICore.Logging.UILoger.Log("Recovery Point Chain is missing, no need to check for location");
                this.recoveryPointChainOnSelectedDrive = false;
            }
        }

        /// <summary>
        /// Method send command to hander to get all the ComputerEntries
        /// </summary>
        private void RefreshEntries()
        {
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // The list is cleared and deletion disabled before the worker starts, so no stale
            // entries remain selectable while loading.
            this.IsLoadingDrives = true;
            this.ComputersList.Clear();
            this.IsDeleteCommandEnable = false;

            // Each refresh creates a new worker and replaces the field. A refresh after a failed
            // delete therefore reruns the whole entries load.
            this.bgwGetEntries = new AbortableBackgroundWorker();
            this.bgwGetEntries.DoWork += new DoWorkEventHandler(this.BgwGetEntriesDoWork);
            this.bgwGetEntries.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwGetEntriesRunWorkerCompleted);

            this.bgwGetEntries.RunWorkerAsync();
        }

        /// <summary>
        /// The bgwGetEntries DoWork method.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwGetEntriesDoWork(object sender, DoWorkEventArgs e)
        {
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // The drive comes from the shared user selection, not from fsbDrive. With no
            // selection, the result is an error code and the completion handler treats the load as
            // failed.
            BkpDrvInfo drive = ApplicationEnvironment.GetInstance()
                                                     .RescueDiskUserSelection.SelectedDrive;

            if (drive == null)
            {
                // This is the SystemBackup ErrorCode. The completion handler reads e.Result as a
                // RescueDisk ErrorCode, and any value of another type leaves that handler's
                // default of Error in place.
                e.Result = STUIComponents.SystemBackup.ErrorCode.Error;
                return;
            }

            // The handler is given just the first character of the drive letter before the list is
            // requested. The selection is read from ApplicationEnvironment again for
            // GetEntriesList.
            this.masterDiskHandler.SetStMasterDiskLetter(drive.DriveLetter.Substring(0, 1));
            e.Result = this.masterDiskHandler.GetEntriesList(
                ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive);
        }

        /// <summary>
        /// The bgwGetEntries RunWorker completed method.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwGetEntriesRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled, cleaned-up or aborted loads return here, before the list or the selection
            // is touched.
            if (e.Cancelled || this.IsCancel() || this.bgwGetEntries.IsAbort)
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            this.IsLoadingDrives = false;
            // Starts from Error, so a null or differently typed result counts as a failure. Only a
            // RescueDisk ErrorCode in e.Result can replace it.
            var errorCode = STUIComponents.RescueDisk.ErrorCode.Error;

            var code = e.Result as STUIComponents.RescueDisk.ErrorCode;
            if (code != null)
            {
                errorCode = code;
            }

            // On failure the list stays empty from the Clear in RefreshEntries, the selection is
            // dropped, and deletion stays disabled.
            if (errorCode == STUIComponents.RescueDisk.ErrorCode.Error)
            {
                this.SelectedComputerInfo = null;
                return;
            }

            // Copies the list delivered through GetEntriesListDone. An empty list falls through to
            // RefreshControlStatus, which clears the selection.
            foreach (var ci in this.computerInfos)
            {
                this.ComputersList.Add(ci);
            }

            this.RefreshControlStatus();
        }

        /// <summary>
        /// Refersh control status.
        /// </summary>
        private void RefreshControlStatus()
        {
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // Selects the first entry after a load or a successful delete, so whenever this leaves
            // the list non-empty, a selection exists for the delete command to act on.
            if (this.ComputersList != null && this.ComputersList.Count > 0)
            {
                this.IsLoadingDrives = false;
                this.SelectedComputerInfo = this.ComputersList[0];
                this.IsDeleteCommandEnable = true;

                STUICore.Logging.UILoger.Log("SelectedComputerInfo Path: " + this.SelectedComputerInfo.Path);
            }
            else
            {
                this.SelectedComputerInfo = null;
                this.IsDeleteCommandEnable = false;
            }
        }

        #region Action Methods performed on this screen buttons

        /// <summary>
        /// The delete computer entry.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void DeleteComputerEntry(object o)
        {
            // Entry point of the delete command. Nothing happens without a selected entry, and the
            // actual removal waits for the user's answer in ConfirmDeletionCallback.
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            if (this.SelectedComputerInfo == null)
            {
                return;
            }

            var confirmMessage = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_028");

            // The answer is handled in ConfirmDeletionCallback, so this method returns without
            // deleting anything itself.
            ViewModelFactory.ShowMessageBox(confirmMessage, STUIMvvmCommon.Service.MessageBoxButton.YesNo, this.ConfirmDeletionCallback);
        }

        /// <summary>
        /// The confirm deletion callback.
        /// </summary>
        /// <param name="messageBoxResult">
        /// The message box result.
        /// </param>
        private bool ConfirmDeletionCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            // Only Yes goes ahead. Any other answer returns false and leaves the entry and
            // IsLoadingDrives untouched.
            if (messageBoxResult == STUIMvvmCommon.Service.MessageBoxResult.Yes)
            {
                STUICore.Logging.UILoger.Log("Enter ConfirmDeletionCallback");
                STUICore.Logging.UILoger.Log(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "SelectedComputerInfo to delete: {0}",
                    this.SelectedComputerInfo.Path));
                // Set before either branch. On the delete path it is cleared again by a reload, or
                // by RefreshControlStatus when entries remain.
                this.IsLoadingDrives = true;

                // When the rescue disk and the backup repository share the same drive letter, the
                // user gets a second question before deleting. Otherwise deletion starts at once.
                if (this.recoveryPointChainOnSelectedDrive)
                {
                    ViewModelFactory.ShowMessageBox(
                        GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_029"),
                        STUIMvvmCommon.Service.MessageBoxButton.YesNo,
                        this.ConfirmMoveRepo);
                }
                else
                {
                    this.DeleteEntry();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The confirm move repo.
        /// </summary>
        /// <param name="messageboxresult">
        /// The messageboxresult.
        /// </param>
        /// <returns>always false</returns>
        private bool ConfirmMoveRepo(STUIMvvmCommon.Service.MessageBoxResult messageboxresult)
        {
            // Yes leaves this screen for the backup location page without deleting. Any other
            // answer deletes the entry. The return value is false in both cases.
            if (messageboxresult.Equals(STUIMvvmCommon.Service.MessageBoxResult.Yes))
            {
                // The backup main view is set first, and the location view is then placed as its
                // sub view.
                var backMainView = new STUIViews.Backup.BackupMainView
                {
                    VM = new WeldeVia.Implementation.Backup.BackupMainViewModel()
                };
                STUIMvvmCommon.View.ViewBase.ChangeMainView(backMainView, true);

                var locationView = new STUIViews.Backup.SystemBackup.LocationView
                {
                    VM = new WeldeVia.Implementation.Backup.System.LocationViewModel()
                };
                STUIMvvmCommon.View.ViewBase.ChangeSubView(locationView, true);
            }
            else
            {
                this.DeleteEntry();
            }

            return false;
        }

        /// <summary>
        /// The delete entry.
        /// </summary>
        private void DeleteEntry()
        {
            // The UI is locked for the delete. The completion handler unlocks it as its first
            // step, before the cancel check, so the cancelled branch still unlocks it.
            STUIMvvmCommon.View.ViewBase.LockUI(false);

            this.bgwDeleteEntries = new AbortableBackgroundWorker();
            this.bgwDeleteEntries.DoWork += new DoWorkEventHandler(this.BgwDeleteEntryDoWork);
            this.bgwDeleteEntries.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BgwDeleteEntryRunWorkerCompleted);

            // The path is passed as the worker argument. DoWork only checks that argument's type
            // and reads SelectedComputerInfo again to build the name.
            this.bgwDeleteEntries.RunWorkerAsync(this.SelectedComputerInfo.Path);
        }

        /// <summary>
        /// The bgwDeleteEntry DoWork method.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwDeleteEntryDoWork(object sender, DoWorkEventArgs e)
        {
            if (this.IsCancel())
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // A non-string argument, such as a null Path, ends with an error result.
            if (!(e.Argument is string))
            {
                e.Result = STUIComponents.SystemBackup.ErrorCode.Error;
                return;
            }

            // Drops the first two characters of the path and passes the rest as the computer name:
            // a Path of "ABCDEF" gives "CDEF".
            var compName = this.SelectedComputerInfo.Path.Substring(2);
            e.Result = this.masterDiskHandler.RemoveEntryByComputerName(compName);
        }

        /// <summary>
        /// The bgwDeleteEntry RunWorker completed method.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwDeleteEntryRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            STUICore.Logging.UILoger.Log("Enter BgwDeleteEntryRunWorkerCompleted");
            STUIMvvmCommon.View.ViewBase.UnLockUI();
            if (e.Cancelled || this.IsCancel() || this.bgwDeleteEntries.IsAbort)
            {
                STUICore.Logging.UILoger.Log("Worker Aborted ..", LogLevelEnum.Warning);
                return;
            }

            // Same default-to-Error pattern as the entries load. Only a RescueDisk ErrorCode equal
            // to Success counts as a removed entry.
            var errorCode = STUIComponents.RescueDisk.ErrorCode.Error;

            var code = e.Result as STUIComponents.RescueDisk.ErrorCode;
            if (code != null)
            {
                errorCode = code;
            }

            STUICore.Logging.UILoger.LogStringFormatted(LogLevelEnum.Info, "errorCode: {0}", errorCode);

            if (errorCode == STUIComponents.RescueDisk.ErrorCode.Success)
            {
                // Writing to the activity log is best effort. Any exception from building or
                // adding the record is logged, and the list update still goes ahead.
                try
                {
                    var log = new RescueDiskManageInfo
                    {
                        ComponentID = Component.RescueDiskManagement,
                        Success = true,
                        ErrorMessage = string.Empty,
                        Date = DateTime.Now,
                        ComputerInfo = this.SelectedComputerInfo
                    };
                    ActivityLogHandler.Instance.AddActivity(log);
                }
                catch (Exception ex)
                {
                    UILoger.Log(ex.Message);
                }

                STUICore.Logging.UILoger.Log("Success, remove computer");

                // The handler has already reported Success, so only the bound list is updated
                // here.
                if (this.SelectedComputerInfo != null)
                {
                    this.ComputersList.Remove(this.SelectedComputerInfo);
                }

                // If entries remain, the first one is selected again. If none remain, the screen
                // switches to drive selection.
                if (this.ComputersList.Count > 0)
                {
                    this.RefreshControlStatus();
                }
                else
                {
                    // Load the drive selection view
                    var driveSelectionView = new STUIViews.DiskMaster.DriveSelectionView
                    {
                        VM = new DriveSelectionViewModel()
                    };

                    STUIMvvmCommon.View.ViewBase.ChangeSubView(driveSelectionView, true);
                }
            }
            else
            {
                // The failure is recorded in the activity log with the same translated message the
                // user is shown. The entries are then reloaded so the list reflects what the disk
                // now holds.
                try
                {
                    var log = new RescueDiskManageInfo
                    {
                        ComponentID = Component.RescueDiskManagement,
                        Success = false,
                        ErrorMessage = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_035"),
                        Date = DateTime.Now,
                        ComputerInfo = this.SelectedComputerInfo
                    };
                    ActivityLogHandler.Instance.AddActivity(log);
                }
                catch (Exception ex)
                {
                    UILoger.Log(ex.Message);
                }

                ViewModelFactory.ShowMessageBox(
                    GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_035"),
                    STUIMvvmCommon.Service.MessageBoxButton.Ok,
                    null);

                // The reload ends in RefreshControlStatus through the entries completion handler,
                // which restores a selection if entries remain.
                this.RefreshEntries();
            }
        }

        /// <summary>
        /// Check if we are still in use
        /// </summary>
        /// <returns>return true if in use</returns>
        private bool IsCancel()
        {
            // The four DoWork bodies and their completion handlers all call this, so after Cleanup
            // they return without doing further work.
            lock (SyncLock)
            {
                return this.operationCancelled;
            }
        }
        #endregion
    }
}
