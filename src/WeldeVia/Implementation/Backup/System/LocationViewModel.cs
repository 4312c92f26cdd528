using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using STUICore.Core;
using STUICore.Logging;
using System.ComponentModel;
using System.Globalization;
using System.Configuration;

using STUIComponents.SystemBackup;
using STUIViews.Backup.SystemBackup;
using STUICore.Backup.SystemBackup;
using STUICore.DashBoard;
using STUIComponents.RescueDisk;
using STUIViews;
using STUIViews.DiskMaster;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIMvvmCommon.Service;
using System.IO;
using System.Windows.Threading;
using WeldeVia.Implementation.DiskMaster;


namespace WeldeVia.Implementation.Backup.System
{
    #region "Class"
    /// <summary>
    /// Class for Drive Selection Page
    /// </summary>
    public class LocationViewModel : ViewModelBase
    {
        #region "Attributes"

        /// <summary>
        /// Local Backup Handler Object
        /// </summary>
        private readonly LocalBackupHandler localBackupHandler;

        StMasterDiskHandler stMasterDiskHandler;

        private string rescueDiskCapacityLimit;
        private bool isLoadingDrives;
        private BkpDrvInfo selectedDrive;
        /// <summary>
        /// Snapshot of the location found when loading. It is null when the repository location is
        /// missing.
        /// </summary>
        private BkpDrvInfo currentDriveInfo;
        private int selectedIndex;
        /// <summary>
        /// ObservableCollectionEX for availables Drives
        /// </summary>
        private ObservableCollectionEx<BkpDrvInfo> availableDrivesList;

        /// <summary>
        /// Master disk letters, searched by single character. Set by the loading chain before
        /// UpdateAvailableDrives reads it.
        /// </summary>
        string masterDiskList;
        /// <summary>
        /// This computer's rescue disk path from the first loading step. Drives are matched against
        /// it with CompareDriveLetter.
        /// </summary>
        string computerRescueDiskFullPath;

        /// <summary>
        /// Written both by UpdateAvailableDrives and by the removal of the FsbLocation drive.
        /// </summary>
        bool isRepoLocationMissing;
        #endregion

        #region "Contructor"
        /// <summary>
        /// Drive Selection Constructor
        /// </summary>
        public LocationViewModel()
        {
            //Initialise the two command
            ValidateLocationCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
            CancelLocationCommand = new DelegateCommand<object>(CancelLocationSelection, OnCanCancelLocationSelection);

            //Add Event on DriveChangeWatcher BackupHandler
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += DriveSelectionViewModelExternalDriveDetectionEvent;

            string RescueDiskSizeLimitstr = ConfigurationManager.AppSettings["RescueDiskCapacityLimit"];
            // The raw setting text goes into the translated message, while UpdateAvailableDrives
            // parses the same setting as a number.
            RescueDiskCapacityLimit = string.Format(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_RESCUE_DISK_TOO_SMALL"), RescueDiskSizeLimitstr);

            //Get the Local Handler Instance
            localBackupHandler = new LocalBackupHandler();
            // Must be wired before GetAvailableDrivesList runs below, because the loading chain
            // ends in GetAvailableFsbLocation, whose results arrive only through this callback.
            localBackupHandler.GetAvailableLocationsDoneFunc = UpdateAvailableDrives;

            //Update Drive Available setting, this value is updated after getting Available Drive
            IsDriveAvailable = false;

            //Best Place to getting StMasterDisk Drive
            stMasterDiskHandler = new StMasterDiskHandler();

            //Retrieve List of Available Drives using local Handler
            GetAvailableDrivesList();


            // Warns when more than one fixed hard disk media PnP id is present. Construction
            // continues either way.
            int selectionCount = SystemDeviceHelper.GetInstance().FixedHardDiskMediaPnpIdList.Count;
            if (selectionCount > 1)
            {
                //Display Message , More to one Harddrive detected
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_368") + "\r\n" + TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_369"), MessageBoxButton.OK, null);
            }
            
        }

        /// <summary>
        /// Inverse of GoodSystemEnvironment.
        /// </summary>
        public bool DisplayMsg
        {
            get
            {
                //Added for DEF-4417
                return !SystemEnvironment.GetInstance().GoodSystemEnvironment;
            }
        }
        #endregion

        #region "properties"

        public string RescueDiskCapacityLimit
        {
            get
            {
                return rescueDiskCapacityLimit;
            }
            set
            {
                rescueDiskCapacityLimit = value;
                OnPropertyChanged("RescueDiskCapacityLimit");
            }
        }
        public bool GoodSystemEnvironment
        {
            get
            {
                return SystemEnvironment.GetInstance().GoodSystemEnvironment;
            }
        }

        /// <summary>
        /// Flag to notify the user that the list of drives is loading, used by the UI to display a spinner
        /// </summary>
        public bool IsLoadingDrives
        {
            get
            {
                return this.isLoadingDrives;
            }
            set
            {
                this.isLoadingDrives = value;
                OnPropertyChanged("IsLoadingDrives");
            }
        }
        /// <summary>
        /// SelectedDrive object , bind on Ui Selected item
        /// </summary>
        public BkpDrvInfo SelectedDrive
        {
            get
            {
                return selectedDrive;
            }
            set
            {
                selectedDrive = value;
                OnPropertyChanged("SelectedDrive");
            }
        }

        bool _isDriveAvailable;
        public bool IsDriveAvailable
        {
            get
            {
                return _isDriveAvailable;
            }
            set
            {
                _isDriveAvailable = value;OnPropertyChanged("IsDriveAvailable");
            }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Getter Setter 
        /// </summary>
        public ObservableCollectionEx<BkpDrvInfo> AvailableDrivesList
        {
            get
            {
                return availableDrivesList;
            }
            set
            {
                availableDrivesList = value;
                OnPropertyChanged("AvailableDrivesList");
            }
        }
        #endregion

        #region "ICommands"
        public ICommand ValidateLocationCommand
        {
            get;
            set;
        }

        public ICommand CancelLocationCommand
        {
            get;
            set;
        }
        #endregion

        #region "methodes"

        /// <summary>
        /// ClearEvent
        /// </summary>
        public override void ClearEvent()
        {
            //Clear the event on Closing
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -= DriveSelectionViewModelExternalDriveDetectionEvent;
        }

        /// <summary>
        /// Called when the Cancel command is executed
        /// </summary>
        private static void CancelLocationSelection(object o)
        {
            //Clicks on cancel button
            //Display UI Step 1
            var systemBackupMainView = new SystemBackupMainView
                {
                    VM = new SystemBackupMainViewModel()
                };
            ViewBase.ChangeSubView(systemBackupMainView, true);
        }

        private static bool OnCanValidateDriveSelection(object o)
        {
            //Always Return True
            return true;
        }

        /// <summary>
        /// Is the cancel command active
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private static bool OnCanCancelLocationSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Get The AvailableDrive List, first time and each time a Removable Device is detected
        /// </summary>
        void GetAvailableDrivesList()
        {
            IsLoadingDrives = true;

            // Loading is a chain of three background workers, each started from the previous
            // step's callback: drive full path, then master disk list, then available locations.
            // The order matters because UpdateAvailableDrives reads masterDiskList and
            // computerRescueDiskFullPath, which the first two steps set. IsLoadingDrives is
            // cleared only when the last worker completes, so it stays true if any step never
            // calls back.
            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += BgwRetrieveDriveFullPathDoWork;
            bgw.RunWorkerCompleted += BgwRetrieveDriveFullPathRunWorkerCompleted;

            //start worker
            bgw.RunWorkerAsync();
        }

        /// <summary>  
        /// DrivelettersChange EventHandle
        /// </summary>
        /// <param name="sender">Object that call Event</param>
        /// <param name="args">SystemDeviceHelper.DeviceDetectionEventArgs</param>
        private void DriveSelectionViewModelExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            //Removable Device Changed Add or Remove
            if (args.DeviceEventType == DeviceEventType.DevNodesChanged)
            {
                //Get New List Of Availables Drives
                GetAvailableDrivesList();
            }
            //Detect only Drive Remove
            else if (args.DeviceEventType == DeviceEventType.DevNodeRemoved)
            {
                // Unplugging the drive that holds FsbLocation sets isRepoLocationMissing, so the
                // next validation asks about a new chain instead of moving.
                if (ApplicationEnvironment.GetInstance().FsbLocation != null && ApplicationEnvironment.GetInstance().FsbLocation.CompareDriveLetter(args.DrvInfo))
                {
                    //Check if the Drive is_FsbLocation in the application (full repository given) is no longer reachabled
                    isRepoLocationMissing = true;
                    if (args.DrvInfo != null)
                    {
                        UILoger.Log(string.Format(CultureInfo.InvariantCulture,"External drive {0} containing FSB location has been unplugged", args.DrvInfo.DriveLetter));
                    }
                }
                else
                {
                    UILoger.Log("FsbLocation is null", LogLevelEnum.Warning);
                }
                // Removing the selected drive moves the selection to the first remaining drive, or
                // clears it when none remain.
                if (SelectedDrive != null && SelectedDrive.CompareDriveLetter(args.DrvInfo))
                {
                    // The removal and the reselection run on MainDispatcher because
                    // AvailableDrivesList and SelectedDrive are bound to the view. SelectedDrive
                    // is read when the action runs, not when it is queued.
                    MainDispatcher.BeginInvoke((Action)(() =>
                    {
                        //Remove the Current selected drive
                        AvailableDrivesList.Remove(SelectedDrive);
                        if (AvailableDrivesList.Count > 0)
                        {
                            //Set the new Selected Drive
                            UILoger.Log("Setting SelectedDrive to first item of the list");
                            BkpDrvInfo sd = null;
                            try
                            {
                                sd = AvailableDrivesList[0];
                            }
                            catch
                            {
                                UILoger.Log("Unable To get SelectedDrive", LogLevelEnum.Error);
                            }
                            //Update the flag
                            IsDriveAvailable = true;
                            //Set the Selected Drive
                            SelectedDrive = sd;
                        }
                        else
                        {
                            UILoger.Log("Setting SelectedDrive to null",LogLevelEnum.Warning);
                            IsDriveAvailable = false;
                            SelectedDrive = null;
                        }
                        SelectedIndex = 0;
                    }));
                }
                else if (AvailableDrivesList != null)
                {
                    foreach (BkpDrvInfo drvInfo in AvailableDrivesList)
                    {
                        if (drvInfo.CompareDriveLetter(args.DrvInfo))
                        {
                            // Removal is deferred to the dispatcher, so this enumeration is never
                            // modified. Only the first drive with a matching letter is removed.
                            MainDispatcher.BeginInvoke((Action)(() => AvailableDrivesList.Remove(drvInfo)), DispatcherPriority.DataBind);
                            break;
                        }
                    }
                }
            }
        }

        #region"bgw  getDisk First Time"
        /// <summary>
        /// Do work that retrieves the drive full path
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwRetrieveDriveFullPathDoWork(object sender, DoWorkEventArgs e)
        {
            if (stMasterDiskHandler != null)
            {
                // The handler has a single DriveInfo callback slot, so it is reassigned before
                // each request to send the result to the step that asked for it.
                stMasterDiskHandler.DriveInfo = GetDriveFullPathDone;
                stMasterDiskHandler.GetDriveFullPath();
            }
        }

        /// <summary>
        /// Catch the event when fullPath Retrieved
        /// </summary>
        /// <param name="fullPath"></param>
        private void GetDriveFullPathDone(string fullPath)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture,"FullPath: {0}", fullPath), LogLevelEnum.Info);
            computerRescueDiskFullPath = fullPath;

            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += BgwRetrieveMasterDisksListDoWork;
            bgw.RunWorkerCompleted += BgwRetrieveMasterDisksListRunWorkerCompleted;

            //start worker
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Catch the event when fullpath has been retrieved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwRetrieveDriveFullPathRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Do work that retrieves the list of master disks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwRetrieveMasterDisksListDoWork(object sender, DoWorkEventArgs e)
        {
            if (stMasterDiskHandler != null)
            {
                // Same callback slot as the full-path step, now pointing at the next link of the
                // chain.
                stMasterDiskHandler.DriveInfo = GetMasterDisksListDone;
                stMasterDiskHandler.GetDisksList();
            }
        }

        /// <summary>
        /// Catch the event when the master disk list has been retrieved
        /// </summary>
        /// <param name="newMasterDiskList"></param>
        private void GetMasterDisksListDone(string newMasterDiskList)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "MasterDiskList: {0}", newMasterDiskList), LogLevelEnum.Info);
            masterDiskList = newMasterDiskList;

            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += BgwRetrieveSelectedDriveDoWork;
            bgw.RunWorkerCompleted += BgwRetrieveSelectedDriveRunWorkerCompleted;

            //start worker
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Catch the event when the master disk list has been retrieved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwRetrieveMasterDisksListRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Do work of Drive Retrieve
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwRetrieveSelectedDriveDoWork(object sender, DoWorkEventArgs e)
        {
            //Using Backup Handler, retrieve the drive information using via AvailableLocation Event
            if (localBackupHandler != null)
            {
                localBackupHandler.GetAvailableFsbLocation();
            }
        }

        /// <summary>
        /// Job Done, Hide the Loader Message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwRetrieveSelectedDriveRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only this last worker clears the flag. The first two completion handlers are empty
            // because their work continues in callbacks.
            IsLoadingDrives = false;
        }
        #endregion

        /// <summary>
        /// Method to be called back by LocalBackupHandler
        /// </summary>
        /// <param name="drvInfos">Result of call to Get Available Locations</param>
        private void UpdateAvailableDrives(bool newValueIsRepoLocationMissing, List<BkpDrvInfo> drvInfos, bool? noRepoCreatedYet, long? repoSize)
        {

            // Also set by the device-removal handler. It decides which branch
            // ValidateDriveSelection takes.
            isRepoLocationMissing = newValueIsRepoLocationMissing;

            // With no drives the selection is cleared and the method returns early.
            // AvailableDrivesList, IsDriveAvailable and currentDriveInfo keep their previous
            // values.
            if (drvInfos == null || drvInfos.Count == 0)
            {
                SelectedDrive = null;//Clear Drive Selection in case of no more drive
                SelectedIndex = -1;
                return;
            }

            List<BkpDrvInfo> availaibleMasterDisks = new List<BkpDrvInfo>();
            List<BkpDrvInfo> availaibleOtherDisks = new List<BkpDrvInfo>();

            BkpDrvInfo currentDrive = drvInfos[0];

            // Index 0 is the current drive and is handled after the loop. Drives with TotalSpace
            // under 1024 are skipped entirely, neither flagged nor listed. Non-master drives must
            // also exceed RescueDiskCapacityLimit * 1024; for example, a limit of 8 needs
            // TotalSpace above 8192. A limit of -1 turns that check off. long.Parse throws if the
            // setting is missing or not a number.
            for (int i = 1; i < drvInfos.Count; i++)
            {
                #region "check rescue disk capacity"

                //Rescue disk capacity if >= 1GB
                if (drvInfos[i].TotalSpace >= 1024)
                {
                    //Get The Value of Rescue Disk Capacity in Config File
                    long rescueDiskSizeLimit = long.Parse(ConfigurationManager.AppSettings["RescueDiskCapacityLimit"]);

                    //Check if this partition is a Master Disk 
                    drvInfos[i].IsMasterDisk = (masterDiskList.IndexOf(drvInfos[i].DriveLetter.Substring(0, 1)) == -1) ? false : true;

                    UILoger.Log("Drive LETTER : " + drvInfos[i].DriveLetter.Substring(0, 1));
                    UILoger.Log("IS MASTER DISK : " + drvInfos[i].IsMasterDisk);

                    // A drive counts as a master disk when the first character of its letter
                    // occurs anywhere in masterDiskList. For example, "F:\" matches a list of
                    // "EF".
                    if (drvInfos[i].IsMasterDisk)
                    {
                        UILoger.Log("computer rescue disk : " + computerRescueDiskFullPath);
                        //This Partition is a Master Disk, let's check if it is the master disk of the current computer
                        if (drvInfos[i].CompareDriveLetter(computerRescueDiskFullPath))
                        {
                            //Store This Partition Like a partition of the Computer
                            drvInfos[i].IsMasterDiskOfCurrentComputer = true;
                            // This computer's master disks go to the front and other master disks
                            // are appended, so this computer's disks rank first.
                            availaibleMasterDisks.Insert(0, drvInfos[i]);
                        }
                        else
                        {
                            //This Partition is a Master Disk but not of the current Computer
                            drvInfos[i].IsMasterDiskOfCurrentComputer = false;

                            //Store This Partition Into MasterDiskList
                            availaibleMasterDisks.Add(drvInfos[i]);
                        }
                    }
                    else
                    {
                        //Check if Rescue Disk Size is out of AvailableDriveList
                        if (rescueDiskSizeLimit == -1 || (drvInfos[i].TotalSpace > (rescueDiskSizeLimit * 1024)))
                        {
                            //Store This Partition into available drive
                            availaibleOtherDisks.Add(drvInfos[i]);
                        }
                    }
                }
                #endregion
            }

            //create a new BkpDrvInfoList _availableDrivesList
            if (AvailableDrivesList == null)
            {
                AvailableDrivesList = new ObservableCollectionEx<BkpDrvInfo>();
            }
            else
            {
                //Empty the List
                AvailableDrivesList.Clear();
            }

            //set the Data to AvailableDrivesList
            //Check currentDrive before adding it , because we use Ts.CurrentDrive the backup disk is a MasterDisk
            currentDrive.IsMasterDisk = (masterDiskList.IndexOf(currentDrive.DriveLetter.Substring(0, 1)) == -1) ? false : true;
            // currentDrive skipped the loop, so it gets its master-disk flags here. It is never
            // subject to the size limits.
            if (currentDrive.IsMasterDisk && currentDrive.CompareDriveLetter(computerRescueDiskFullPath))
            {
                currentDrive.IsMasterDiskOfCurrentComputer = true;
            }

            //Insert CurrentDrive with Priority
            availaibleMasterDisks.Insert(0, currentDrive);

            //Add Other Drives
            availaibleMasterDisks.AddRange(availaibleOtherDisks);

            // Final order is: current drive, this computer's master disks, other master disks,
            // then other drives. Each letter is taken once and the first occurrence wins. A letter
            // is recorded even when the display filter below hides the drive, so a later duplicate
            // cannot take its place. Matching is a substring search on the concatenated letters.
            string alreadyIncludedDriveLetters = string.Empty;

            foreach (BkpDrvInfo drvInfo in availaibleMasterDisks)
            {
                if (alreadyIncludedDriveLetters.IndexOf(drvInfo.DriveLetter) == -1)
                {
                    DriveInfo baseDi = drvInfo.GetBaseDriveInfo();
                    // Drives without a base DriveInfo are kept. Otherwise only ready, non-network
                    // drives pass.
                    if (baseDi == null || (baseDi.IsReady && baseDi.DriveType != DriveType.Network))
                    {
                        BkpDrvInfo bd = drvInfo;
                        alreadyIncludedDriveLetters += drvInfo.DriveLetter;
                        UILoger.Log("Add in AvailableDrive List : " + bd.DriveLetter);
                        //Master Disk List, DisplaySetting Information
                        //if motherBoardInfo is a GoodSystemEnvironment Computer or if it is a master disk of the current computer,
                        //It can be displayed in the list of available drives in the drive display screen.
                        if (GoodSystemEnvironment || bd.IsMasterDiskOfCurrentComputer)
                        {
                            // Outside a good system environment, only this computer's own master
                            // disks are listed.
                            AvailableDrivesList.Add(bd);
                        }
                    }
                }
            }

            //Check if the list is not empty
            if (AvailableDrivesList.Count > 0)
            {
                UILoger.Log("AvailableDrivesList count : " + AvailableDrivesList.Count);
                //Selected Drive Set as the first item of the list
                UILoger.Log("Setting SelectedDrive to first item of the list");
                IsDriveAvailable = true;
                SelectedDrive = AvailableDrivesList[0];
            }

            SelectedIndex = 0;

            // When the repository location is present, the first listed drive is snapshotted. It
            // is normally the current location. ValidateDriveSelection compares the user's choice
            // against this snapshot to decide whether anything must move.
            if (!newValueIsRepoLocationMissing)
            {
                UILoger.Log("Setting _currentDriveInfo");
                if (SelectedDrive != null)
                {
                    currentDriveInfo = SelectedDrive.Clone();
                }
            }
            else
            {
                currentDriveInfo = null;
            }
        }

        /// <summary>
        /// Event on Ok
        /// </summary>
        /// <param name="o"></param>
        private void ValidateDriveSelection(object o)
        {
            // Chooses between moving to the selected location and the new-chain prompt.
            if (!isRepoLocationMissing)
            {
                // Without a snapshot from loading, the drive stored in SystemBackupUserSelection
                // is used. With neither, validation does nothing.
                if (currentDriveInfo == null)
                {
                    UILoger.Log("_currentDriveInfo is null");
                    if (ApplicationEnvironment.GetInstance().SystemBackupUserSelection != null)
                    {
                        currentDriveInfo = ApplicationEnvironment.GetInstance().SystemBackupUserSelection.SelectedDrive;
                    }

                    if (currentDriveInfo == null)
                    {
                        UILoger.Log("_currentDriveInfo is still null, return");
                        return;
                    }
                }

                if (SelectedDrive == null)
                {
                    // Falls back to the snapshot only under the same rule that admits a drive to
                    // the list.
                    if (GoodSystemEnvironment || currentDriveInfo.IsMasterDiskOfCurrentComputer)
                    {
                        SelectedDrive = currentDriveInfo;
                    }
                    if (SelectedDrive == null)
                    {
                        UILoger.Log("SelectedDrive is still null, return");
                        return;
                    }
                }

                UILoger.LogStringFormatted(LogLevelEnum.Info,"_currentDriveInfo: {0} == SelectedDrive: {1}", currentDriveInfo.FullPathRepoLocation, SelectedDrive.FullPathRepoLocation);
                // The same repository path means there is nothing to move, so the user goes back
                // to the main view.
                if (currentDriveInfo.FullPathRepoLocation == SelectedDrive.FullPathRepoLocation)
                {
                    UILoger.Log("Selected location is current Fsb Location");
                    UILoger.Log("Go Back to SystemBackupMainView");
                    var systemBackupMainView = new SystemBackupMainView
                        {
                            VM = new SystemBackupMainViewModel()
                        };
                    ViewBase.ChangeSubView(systemBackupMainView, true);
                }
                else
                {
                    //DEF-8859
                    UILoger.Log((!currentDriveInfo.IsFsbOnMasterDisk).ToString() + " - " + (SelectedDrive.IsMasterDisk).ToString() + " - " + SelectedDrive.CompareDriveLetter(computerRescueDiskFullPath).ToString());
                    // If the current repository is not on a master disk and the chosen drive is
                    // this computer's master disk, the drive is marked as holding FSB there before
                    // move info is recorded.
                    if (!currentDriveInfo.IsFsbOnMasterDisk && SelectedDrive.IsMasterDisk && SelectedDrive.CompareDriveLetter(computerRescueDiskFullPath))
                    {
                        SelectedDrive.IsFsbOnMasterDisk = true;
                        SelectedDrive.MasterDiskPath = computerRescueDiskFullPath;
                    }
                    //END

                    //Selected Drive is Different from Current USB
                    //Check if the selected location, already contains a Repository Chain
                    if (currentDriveInfo!=null && !currentDriveInfo.CompareDriveLetter(SelectedDrive.DriveLetter) && LocalBackupHandler.IsRepoChainOnDrive(SelectedDrive))
                    {
                        //If yes, offer the user to rename it.
                        string msg = string.Format(CultureInfo.CurrentUICulture,"{0}\r\n{1}\r\n{2}\r\n{3}",
                            TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_382"),
                            TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_383"),
                            TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_384"),
                            TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_385"));
                        // An existing chain on another drive is renamed and the move goes ahead
                        // only on Yes. On No nothing happens and the page stays open.
                        ViewModelFactory.ShowMessageBox(msg, MessageBoxButton.YesNo, ConfirmFsbChainRenamingCallback);
                    }
                    else
                    {
                        //else continue without question
                        ValidateMoveInformation();
                    }
                }
            }
            else if (isRepoLocationMissing)
            {
                //Ask the User Confirm that task again due to the Repository file (date_size_cmpr)
                UILoger.Log("Repo Location is Missing, asking user to create a new repo chain or not", LogLevelEnum.Warning);
                // Of Yes, No and Cancel, only No acts, as handled in
                // ConfirmNewFsbChainCreationCallback.
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BKP_214"), MessageBoxButton.YesNoCancel, ConfirmNewFsbChainCreationCallback);
            }
        }


        private bool ConfirmFsbChainRenamingCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                //Rename the SelectedDrive's FsbChain
                LocalBackupHandler.RenameOldRepoChainOnDrive(SelectedDrive);

                ValidateMoveInformation();
            }
            return true;
        }

        private bool ConfirmNewFsbChainCreationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.No)
            {
                LocalBackupHandler.CreateNewRepoChain();
                
                //The drives listing may have been changed in the meantime (especially between the 2 possible runs)
                GetAvailableDrivesList();

                //In all other case than rename, the repository location is selected is not the defined one
                var systemBackupMainView = new SystemBackupMainView
                    {
                        VM = new SystemBackupMainViewModel()
                    };
                // The view changes without waiting for the background reload started above.
                ViewBase.ChangeSubView(systemBackupMainView, true);
            }

            return true;
        }

        /// <summary>
        /// Hands SelectedDrive to the rescue disk flow with both moving and creating recovery
        /// points requested. The main view changes before its view model is set.
        /// </summary>
        void CreateRescueDiskWithMove()
        {
            //Create new RescueMediaMain 
            var rescueMediaMain = new RescueMediaMain();

            //Change View
            ViewBase.ChangeMainView(rescueMediaMain, false);

            //Set VM
            rescueMediaMain.VM = new DiskMasterMainViewModel(false);

            //Associate SelectedDrive with RescueDisk,set one to another
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive = SelectedDrive;

            //set isRecoveryPointsMoveRequested flag with true value
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsMoveRequested = true;
            // The selection and flags are written before ProcessViewModel is built, so anything it
            // reads from RescueDiskUserSelection on creation is already in place.
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.IsRecoveryPointsCreationRequested = true;

            //Create new ProcessView Fot RescueDisk Creation 
            var processView = new STUIViews.DiskMaster.Create.ProcessView();

            //Set VM
            processView.VM = new WeldeVia.Implementation.DiskMaster.Create.ProcessViewModel();

            //Change SubView
            ViewBase.ChangeSubView(processView, true);
        }

        bool ConfirmWipeAndCreateRd(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult== MessageBoxResult.Yes)
            {
                CreateRescueDiskWithMove();
            }
            return true;
        }
        /// <summary>
        /// two cases: 1/ the repository explicitly given by the user is the same as the one found on the UBB
        /// (FindReference did its job). 2/ the repository explicitly given by the user is different from the one on the UBB
        /// (that means a new folder is given), offer to move the folder.
        /// </summary>
        void ValidateMoveInformation()
        {
            //DEF-7992
            localBackupHandler.SetMoveInfo(currentDriveInfo, SelectedDrive);

            // Move info was recorded above and is recorded again in the master-disk branch once
            // IsFsbOnMasterDisk and MasterDiskPath are set. Only the exact value "1" enables the
            // fixed-disk checks; otherwise the move view is shown directly.
            string FsbHddBootValue = ConfigurationManager.AppSettings["FsbHddBoot"];
            if (FsbHddBootValue != null && FsbHddBootValue.Equals("1"))  //For FSB HDD boot test only, check if FSB should be located on HDD instead of USB key
            {
                bool isFixedHardDisk = false;

                if (SystemDeviceHelper.GetInstance().FixedHardDiskMediaList != null)
                {
                    try
                    {
                        //Check if select Drive is located in hard drive
						//DEF-13165 - Some PC such as HP have CacheDrive, it's drive letter is same as SelectedDrive, it'll make isFixedHardDisk to be true, thus FSB will installa in HDD.
                        List<BkpDrvInfo> updatedDrvInfos = SystemDeviceHelper.GetInstance().FixedHardDiskMediaList.ToList();
                        // The drive counts as a fixed hard disk when its letter equals one in
                        // FixedHardDiskMediaList. Null entries are skipped.
                        isFixedHardDisk = updatedDrvInfos.Count(x => x != null && x.DriveLetter.Equals(SelectedDrive.DriveLetter)) > 0;
                    }
                    catch (Exception e)
                    {
                        UILoger.Log(string.Format("Error while retrieving Drive type: {0}", e.Message));
                        // On failure the method returns and no view is shown.
                        return;
                    }
                }
                else
                {
                    // With no list, the drive is treated as not a fixed hard disk.
                    UILoger.Log("FixedHardDriveList is empty...", LogLevelEnum.Warning);
                }

                UILoger.LogStringFormatted(LogLevelEnum.Info, "Selected drive {1} is fixed: {0} (type: {2})", isFixedHardDisk, SelectedDrive.DriveLetter, SelectedDrive.Type.Equals(DriveTypeEnum.Fixed));

                // Covers a drive typed Fixed whose letter is not among the fixed hard disk media.
                if (SelectedDrive.Type.Equals(DriveTypeEnum.Fixed) && !isFixedHardDisk )               
                {
                    UILoger.LogStringFormatted(LogLevelEnum.Info, "Selected drive {1} isMasterDisk: {0}",SelectedDrive.IsMasterDisk,SelectedDrive.DriveLetter);
                    if (SelectedDrive.IsMasterDisk)
                    {
                        //Finalize the Marker for a new Usb
                        string selectedDriveFullPath = null;
                        UILoger.LogStringFormatted(LogLevelEnum.Info, "Setting the MasterDiskLetter to {0}", SelectedDrive.DriveLetter);
                        stMasterDiskHandler.SetStMasterDiskLetter(SelectedDrive.DriveLetter.Substring(0, 1));

                        // selectedDriveFullPath is read right after the call, so it is set only if
                        // GetDriveFullPath invokes the callback before returning. This also
                        // replaces the loading chain's callback until the next load reassigns it.
                        stMasterDiskHandler.DriveInfo = (x) => { selectedDriveFullPath = x; };
                        stMasterDiskHandler.GetDriveFullPath();

                        UILoger.LogStringFormatted(LogLevelEnum.Info, "SelectedDrive fullPath: {0}", selectedDriveFullPath);
                        // A null or empty path means the selected master disk is not this
                        // computer's rescue disk.
                        bool IsCurrentRescueDiskOfComputer = !(String.IsNullOrEmpty(selectedDriveFullPath));
                        UILoger.LogStringFormatted(LogLevelEnum.Info, "IsCurrentRescueDiskOfComputer: {0}", IsCurrentRescueDiskOfComputer);

                        // The dashboard records a fixed FSB location in both outcomes below.
                        DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                        if (dashBoardInfo != null)
                        {
                            dashBoardInfo.FsbLocation = DriveTypeEnum.Fixed;
                            DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
                        }

                        //For setting DriveDisplaySetting
                        if (!IsCurrentRescueDiskOfComputer)
                        {
                            // Returns so the move view is not shown, and the rescue disk flow
                            // takes over with the move requested.
                            CreateRescueDiskWithMove();
                            return;
                        }
                        else
                        {
                            //Need to differentiate whether back-up should be set on MasterDisk or not, for completeness i.e. (mv, chCopy, edition)
                            SelectedDrive.IsFsbOnMasterDisk = true;
                            SelectedDrive.MasterDiskPath = selectedDriveFullPath;
                            localBackupHandler.SetMoveInfo(currentDriveInfo, SelectedDrive);
                        }
                    }
                    else
                    {
                        // A non-master fixed drive must become a rescue disk. Only Yes proceeds,
                        // and the move view is never shown from this branch.
                        ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_074"), MessageBoxButton.YesNo, ConfirmWipeAndCreateRd);
                        return; 
                    }
                }
            }
            //Display Move Info
            var moveProcessView = new MoveProcessView {VM = new MoveProcessViewModel()};
            ViewBase.ChangeSubView(moveProcessView, true);
        }

        #endregion
    }
    #endregion
}
