/*
 * Runs a file restore in the background and reports it to a progress screen. The constructor wires
 * three recovery handlers to the same callbacks and starts a BackgroundWorker. That worker splits
 * the profile into sub-profiles and, for each one, either uses the stored CDP target, restores
 * online, or finds a local archive on fixed, external, removable, optical or mapped network
 * drives. When no source is found, the search loops show a plug-in prompt, sleep two seconds and
 * rescan until the media appears or the user cancels. Handlers report through shared fields:
 * positions become overall progress, failed files go into restoreErrors and set restoreErrorCode,
 * and responseCode carries Continue or Abort back to them. RunWorkerCompleted reads
 * restoreErrorCode to log activity, notify, and move to the home page or the error log view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using DbrResources.Converters;
using STCommonData.BackupManagement;
using STCommonData.Context;
using STOLIndexManagement;
using STUIComponents.SelectiveRecovery;
using STUIComponents.SystemRestore;
using STUICore;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Notification;
using STUICore.RecoveryMedia;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Restore.DataRestore;
using TranslateFrmk;
using WCFComm;
using eu.velrabex.windows.progress;
using STUICore.ActivityLog;
using Component = STUICore.ActivityLog.Component;
using STUICore.Logging;
using STUICore.Pipe;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;



namespace WeldeVia.Implementation.Restore.Data
{
    /// <summary>
    /// State here is shared between the worker thread, the handlers' callbacks and UI commands, and
    /// the fields below are the only channel between them.
    /// </summary>
    public class RestoreIndexedDataProcessViewModel : ViewModelBase
    {
     
        /// <summary>
        /// All three handlers get the same callbacks in the constructor, so progress, errors and
        /// cancellation from any of them land in the same fields.
        /// </summary>
        readonly CDPRecoveryHandler cdpRestoreHandler;
        readonly OnlineRecoveryHandler onlineRestoreHandler;
        readonly PhSelectRecoveryHandler restoreHandler;

        /// <summary>
        /// The whole selection; DoWork splits it into sub-profiles and restores them one after
        /// another.
        /// </summary>
        readonly FileRestorationProfile fileRestorationProfile;

        /// <summary>
        /// Total number of versions in the whole profile; it is the denominator of the overall
        /// percentage and, minus totalCloudRange, the local file count logged on completion.
        /// </summary>
        private float totalRange;
        /// <summary>
        /// Version count of the sub-profile now restoring.
        /// </summary>
        private float currentRange;
        /// <summary>
        /// Sum of the version counts of sub-profiles started before the current one; it is advanced
        /// by the previous currentRange just before currentRange is replaced.
        /// </summary>
        private float currentBaseValue;
        /// <summary>
        /// Set to the version count of the online sub-profile being restored; it stays 0 when no
        /// online archive is involved, which suppresses the cloud activity log entries.
        /// </summary>
        private float totalCloudRange = 0;
        /// <summary>
        /// Byte total of downloaded online files, added once per change of file name in the online
        /// progress callback.
        /// </summary>
        private ulong cloudRestoreFileTotalSize = 0;
        /// <summary>
        /// Set by TargetSelect once a folder is chosen; it ends the wait in
        /// RestoreErrorEventhandler, and from then on codes 206 and 666 no longer take their
        /// special branches.
        /// </summary>
        bool doAlternateEnd = false;
        private string currentFileName = string.Empty;
        /// <summary>
        /// Folder picked in TargetSelect, handed to both local handlers when a 206 error is
        /// retried.
        /// </summary>
        string alternateRestoreTarget = string.Empty;
        bool doContinue = true;
        /// <summary>
        /// Value returned to the handlers in position and overwrite events: Continue normally,
        /// Abort after the user confirms cancellation. It is reset to Continue before each handler
        /// call.
        /// </summary>
        byte responseCode = (byte)ResponseCode.Continue;

        /// <summary>
        /// Outcome of the whole run. Success is the first member, so the unassigned field starts as
        /// Success; RestoreEnd only confirms it and never overrides a failure.
        /// </summary>
        private enum RestoreErrorCode
        {
            Success,
            Cancelled,
            Error,
            ArchiveNotFound,
        }

        private int progression;
        private bool isCancelationAllowed;
        private bool isNextAllowed;

        /// <summary>
        /// Shows the panel asking for an alternate target after a 206 error.
        /// </summary>
        Visibility longPathMgtVisibility = Visibility.Collapsed;

        /// <summary>
        /// Prompt shown while the worker waits for backup media; it is cleared once a source is
        /// found.
        /// </summary>
        string askForMediaMessage = string.Empty;
        Visibility onlineRestoreInfoVisibility = Visibility.Collapsed;
        Visibility restoreSpinnerVisibility = Visibility.Collapsed;

        string onlineFileRestoreNotification = string.Empty;
        float onlineFileRestoreProgress;

        /// <summary>
        /// Written by the worker, by the handler callbacks and by the cancellation callback on the
        /// UI thread; read by the search loops, the branch boundaries and RunWorkerCompleted.
        /// </summary>
        RestoreErrorCode restoreErrorCode;
        /// <summary>
        /// Target file names that failed; created at the start of DoWork and handed to
        /// RestoreLogViewModel when the run ends in error.
        /// </summary>
        List<string> restoreErrors;


        /// <summary>
        /// Wires the handlers and then starts the worker straight away, so restoring begins as soon
        /// as the view model exists. The taskbar stays indeterminate until DoWork has rescanned the
        /// drives and switches it to Normal.
        /// </summary>
        public RestoreIndexedDataProcessViewModel(FileRestorationProfile newFileRestorationProfile)
        {
            Progression = 0;
            IsCancelationAllowed = false;

            CancelCreationCommand = new DelegateCommand<object>(CancelRestore, OnCanCancelRestore);
            TargetSelectCommand = new DelegateCommand<object>(TargetSelect, OnCanTargetSelect);

            // The CDP and local handlers also route overwrite questions through responseCode; all
            // three feed the same progress, end, error and cancel callbacks.
            cdpRestoreHandler = new CDPRecoveryHandler
            {
                RestoreEndEvent = RestoreEnd,
                PositionChanged = PositionChangedEventHandler,
                RangeChanged = ExtractionRangeChangedEventHandler,
                RestoreErrorEvent = RestoreErrorEventhandler,
                Cancelled = CancelledEventHandler,
                RestoreOverwrite = RestoreOverWriteFileInformationEventHandler
            };

            restoreHandler= new PhSelectRecoveryHandler
            {
                RestoreEndEvent = RestoreEnd,
                PositionChanged = PositionChangedEventHandler,
                RangeChanged = ExtractionRangeChangedEventHandler,
                RestoreErrorEvent = RestoreErrorEventhandler,
                Cancelled = CancelledEventHandler,
                RestoreOverwrite = RestoreOverWriteFileInformationEventHandler
            };

            onlineRestoreHandler= new OnlineRecoveryHandler()
            {
                PositionChanged = PositionChangedEventHandler,
                RestoreEndEvent = RestoreEnd,
                RangeChanged = ExtractionRangeChangedEventHandler,
                RestoreErrorEvent = RestoreErrorEventhandler,
                Cancelled = CancelledEventHandler,
                RestoreOverwrite = RestoreOverWriteFileInformationEventHandler
            };

            fileRestorationProfile = newFileRestorationProfile;

            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            ViewBase.LockUI(false);

            // Forwards device detection events to the device helper for as long as this instance
            // stays subscribed.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += DriveSelectionViewModelExternalDriveDetectionEvent;

            // DoWork runs on a thread-pool thread, so it can block in Thread.Sleep while polling
            // for media; RunWorkerCompleted is raised through the synchronization context current
            // when RunWorkerAsync was called.
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += BgwCreateFfbDoWork;
            bgw.RunWorkerCompleted += BgwCreateFfbRunWorkerCompleted;            
            bgw.RunWorkerAsync();
        }

       
        /// <summary>
        /// The setter mirrors the value to the taskbar progress. ProgressionReport sets it through
        /// the dispatcher because position events arrive off the UI thread.
        /// </summary>
        public int Progression
        {
            get { return progression; }
            set
            {
                if (progression != value)
                {
                    progression = value;
                    TaskBarManagerInfoView.GetInstance().ProgressValue = progression;                  
                    OnPropertyChanged("Progression");
                }
            }
        }

        public bool IsCancelationAllowed
        {
            get { return isCancelationAllowed; }
            set
            {
                if (isCancelationAllowed != value)
                {
                    isCancelationAllowed = value;
                    OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        public bool IsNextAllowed
        {
            get { return isNextAllowed; }
            set
            {
                if (isNextAllowed != value)
                {
                    isNextAllowed = value;
                    OnPropertyChanged("IsNextAllowed");
                }
            }
        }

        #region New Ss
        /// <summary>
        /// Set from the worker thread during the media search and cleared once a source is found.
        /// </summary>
        public string AskForMediaMessage
        {
            get { return askForMediaMessage; }
            set
            {
                if (askForMediaMessage != value)
                {
                    askForMediaMessage = value;
                    OnPropertyChanged("AskForMediaMessage");
                }                
            }
        }

        public Visibility LongPathMgtVisibility
        {
            get { return longPathMgtVisibility; }
            set
            {
                if (longPathMgtVisibility != value)
                {
                    longPathMgtVisibility = value;
                    OnPropertyChanged("LongPathMgtVisibility");
                }
            }
        }
                
        public Visibility OnlineRestoreInfoVisibility
        {
            get { return onlineRestoreInfoVisibility; }
            set
            {
                if (onlineRestoreInfoVisibility != value)
                {
                    onlineRestoreInfoVisibility = value;
                    OnPropertyChanged("OnlineRestoreInfoVisibility");
                }
            }
        }

        public Visibility RestoreSpinnerVisibility
        {
            get { return restoreSpinnerVisibility; }
            set
            {
                if (restoreSpinnerVisibility != value)
                {
                    restoreSpinnerVisibility = value;
                    OnPropertyChanged("RestoreSpinnerVisibility");
                }
            }
        }        

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value repeats, unlike the other
        /// properties.
        /// </summary>
        public float OnlineFileRestoreProgress
        {
            get { return onlineFileRestoreProgress; }
            set
            {
                onlineFileRestoreProgress = value;
                OnPropertyChanged("OnlineFileRestoreProgress");
            }
        }

        public string OnlineFileRestoreNotification
        {
            get { return onlineFileRestoreNotification; }
            set
            {
                if (onlineFileRestoreNotification != value)
                {
                    onlineFileRestoreNotification = value;
                    OnPropertyChanged("OnlineFileRestoreNotification");
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Bound to the cancel button; cancellation itself only happens after the confirmation box.
        /// </summary>
        public ICommand CancelCreationCommand { get; set; }

        /// <summary>
        /// Bound to the alternate-target button shown by LongPathMgtVisibility.
        /// </summary>
        public ICommand TargetSelectCommand { get; set; }
    
        #endregion

        #region Private methods

        /// <summary>
        /// Logging failures are caught and written to the UI log, so a failing activity log does
        /// not interrupt the completion path.
        /// </summary>
        private static void AddActivitylog(string msg, bool success)
        {
            try
            {
                RestoreFilesInfo requestTrace = new RestoreFilesInfo()
                {
                    ComponentID = Component.Restore,
                    Success = success,
                    ErrorMessage = msg,
                    Date = DateTime.Now
                };

                ActivityLogHandler.Instance.AddActivity(requestTrace);                                    
            }
            catch (Exception e)
            {
                UILoger.Log("Add Activity log (2) " + e.Message, LogLevelEnum.ERROR);
            }
        }

        /// <summary>
        /// Same as the two-argument overload but also records the number of restored files.
        /// </summary>
        private static void AddActivitylog(string msg, int numberOfFile, bool success)
        {
            try
            {
                RestoreFilesInfo requestTrace = new RestoreFilesInfo()
                {
                    ComponentID = Component.Restore,
                    Success = success,
                    ErrorMessage = msg,
                    Date = DateTime.Now,
                    nbFile = numberOfFile
                };

                ActivityLogHandler.Instance.AddActivity(requestTrace);                                   
            }
            catch (Exception e)
            {
                UILoger.Log("Add Activity log (3) " + e.Message, LogLevelEnum.ERROR);
            }
        }

        /// <summary>
        /// Records an online restore under the cloud component, with file count and total
        /// downloaded bytes.
        /// </summary>
        private static void AddCloudActivitylog(string msg, int numberOfFile, ulong totalSize, bool success)
        {
            try
            {
                CloudRestoreFilesInfo CloudRequestTrace = new CloudRestoreFilesInfo()
                {
                    ComponentID = Component.Cloud_Online_Restore,
                    Success = success,
                    ErrorMessage = msg,
                    Date = DateTime.Now,
                    nbFile = numberOfFile,
                    TotalSize = totalSize
                };

                ActivityLogHandler.Instance.AddActivity(CloudRequestTrace);                                    
            }
            catch (Exception e)
            {
                UILoger.Log("Add Cloud Activity log " + e.Message, LogLevelEnum.ERROR);
            }
        }

        /// <summary>
        /// Message box callback for every outcome except the generic error case; it resets the
        /// taskbar and replaces the main view with a new home page.
        /// </summary>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {            
            TaskBarManagerInfoView.GetInstance().ResetState();

            Home newHome = new Home();
            newHome.VM = new HomeViewModel();
            ViewBase.ChangeMainView(newHome, true);
            
            return true;
        }

        /// <summary>
        /// Both commands are always enabled.
        /// </summary>
        private static bool OnCanCancelRestore(object o)
        {
            return true;
        }

        private static bool OnCanTargetSelect(object o)
        {
            return true;
        }

        /// <summary>
        /// Handles the sub-profiles in order, choosing each one's branch from the archive name of
        /// its first version. A cancellation checked at branch boundaries ends the foreach with
        /// break. Any exception ends the whole run as Error with responseCode Continue, and the
        /// finally turns partition protection back on whatever happened.
        /// </summary>
        private void BgwCreateFfbDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Rebuild the drive lists before searching, so the searches below match against a
                // fresh scan.
                SystemDeviceHelper.GetInstance().ResetAllDrives();
                SystemDeviceHelper.GetInstance().RetrieveAllDrivesInfo();
                SystemDeviceHelper.GetInstance().RetrieveOpticalDrives();

                // Leaves the indeterminate state set in the constructor now that real progress
                // values will follow.
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;

                var recoveryDrive = SystemEnvironment.GetInstance().RecoveryPartition.Letter;

                string folderToRestore = string.Empty;
                // Reset before any handler can report, because RestoreErrorEventhandler appends to
                // restoreErrors and reads doAlternateEnd.
                restoreErrors = new List<string>();
                alternateRestoreTarget = string.Empty;
                doAlternateEnd = false;

                // totalRange counts the versions of the whole profile, so a sub-profile that no
                // branch below handles still counts toward it and never reports progress.
                List<FileRestorationProfile> subProfiles = fileRestorationProfile.SplitByArchivePath();

                totalRange = fileRestorationProfile.VersionsToRestore.Count();
                currentRange = 0;
                currentBaseValue = 0;

                foreach (FileRestorationProfile currentFileRestorationProfile in subProfiles)
                {
                    bool doIt = false;
                    // Each sub-profile starts with the generic waiting prompt and no spinner; the
                    // branches replace or clear them.
                    AskForMediaMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ADR_018");
                    RestoreSpinnerVisibility = Visibility.Collapsed;

                    // Only the first version decides the branch and the media to look for; an
                    // empty sub-profile yields null and no branch runs for it.
                    IFileVersion local = currentFileRestorationProfile.VersionsToRestore.DefaultIfEmpty(null).FirstOrDefault();

                    // Null when the backup's target volume is not an LBVolume, which rules out the
                    // local branch.
                    LBVolume targetVolume = local?.Backup.TargetVolume as LBVolume;

                    OnlineRestoreInfoVisibility = Visibility.Collapsed;

                    // The CDP target is described by three registry values: a folder path, media
                    // info in the form id;name, and a volume serial. The original values are kept
                    // so that only changed values are written back after the search.
                    if (local != null && local.Backup.ArchiveName == "LD_ST_CDP")
                    {
                        UILoger.Log($"Archive is CDP ", LogLevelEnum.DEBUG);

                        string mediaIDInfo = RegistryHelper.ReadInRegistryDataSafe("CDPTargetMedia");
                        string oldMediaInfo = mediaIDInfo;
                        string pathToTest = RegistryHelper.ReadInRegistryDataSafe("CDPTargetPath");
                        string oldPathToTest = pathToTest;
                        string volumeSN= RegistryHelper.ReadInRegistryDataSafe("CDPTargetMediaEx");

                        if (string.IsNullOrEmpty(volumeSN))
                        {
                            UILoger.Log("VolumeSN is Empty ! ", LogLevelEnum.WARNING);
                        }


                        string mediaID = "ERROR MEDIA INFO NOT FOUND";
                        string driveNameToSearch = "ERROR";

                        // Search by Preferred Name for operation
                        if ((!string.IsNullOrEmpty(pathToTest)) && (Directory.Exists(pathToTest)))
                        {
                            doIt = true;
                        }
                        // Search by Label or MediaID
                        else if (!string.IsNullOrEmpty(mediaIDInfo))
                        {
                            // Only an exact two-part value is accepted; otherwise mediaID keeps
                            // its sentinel text, which later decides how the loop ends. Example:
                            // ABC123;MyDisk gives mediaID ABC123 and driveNameToSearch MyDisk.
                            var infoSplit = mediaIDInfo.Split(';');

                            if (infoSplit.Length == 2)
                            {
                                mediaID = infoSplit[0];
                                driveNameToSearch = infoSplit[1];
                            }
                        }

                        // Loops until a source is found or the user cancels from the UI thread;
                        // each miss with usable media info sleeps two seconds before scanning
                        // again.
                        while (!doIt && (restoreErrorCode != RestoreErrorCode.Cancelled))
                        {
                            DrvInfo drvToTest= null;

                            try
                            {
                                UILoger.Log("[LD_ST_CDP] Search in Fixed Hard Disk Media List", LogLevelEnum.DEBUG);

                                // Try to search on System Fixed Hard Disk and Ext Hard Disk
                                var fixedHardDrv = SystemDeviceHelper.GetInstance().FixedHardDiskMediaList.ToList();
                                if (fixedHardDrv.Count == 0)
                                {
                                    UILoger.Log("[LD_ST_CDP]  Fixed Hard Disk Media List is Empty ! ", LogLevelEnum.WARNING);
                                }

                                // First match by volume ID; CheckBackupFolderPath then keeps the
                                // drive only if the stored folder exists under that drive's
                                // letter.
                                drvToTest = fixedHardDrv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeID == mediaID)).FirstOrDefault();


                                // Unable to find the drive 
                                // Checking if file exist
                                drvToTest = CheckBackupFolderPath(pathToTest, drvToTest, false);


                                // Fallback by volume serial, comparing the invariant-culture text
                                // of VolumeSN with the registry value.
                                if ((drvToTest == null) && (!string.IsNullOrEmpty(volumeSN)))
                                {
                                    UILoger.Log($"[LD_ST_CDP] Fixed Hard Disk Media List is Empty trying to find similar target ! S/N: {volumeSN}", LogLevelEnum.WARNING);
                                    var fixedHardDrive = fixedHardDrv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == volumeSN)).FirstOrDefault();
                                    drvToTest = CheckBackupFolderPath(pathToTest, fixedHardDrive, false);

                                    if (drvToTest != null)
                                    {
                                        UILoger.Log($"[LD_ST_CDP]  -> Found Similar S/N : {volumeSN}", LogLevelEnum.WARNING);

                                        // in case of drive letter mismatch
                                        string newDrive = pathToTest.Substring(0, 1);
                                        // Example: a stored path E:\Backup\CDP found on a drive
                                        // now lettered G: becomes G:\Backup\CDP. A path whose
                                        // second and third characters are not :\ is left
                                        // unchanged.
                                        string currentDrive = drvToTest.DriveLetter.Substring(0, 1);

                                        if (string.Compare(newDrive, currentDrive, StringComparison.OrdinalIgnoreCase) != 0)
                                        {
                                            // Retrieve Folder Name
                                            string subLetter = pathToTest.Substring(1);

                                            if (subLetter.StartsWith(@":\"))
                                            {
                                                subLetter = drvToTest.DriveLetter.Substring(0, 1) + subLetter;
                                                pathToTest = subLetter;


                                                UILoger.Log($"[LD_ST_CDP] Update Backup Archive Name Folder Old : {oldPathToTest} -> New : {subLetter}");
                                            }
                                            else
                                            {
                                                UILoger.Log($"[LD_ST_CDP]  New Backup Archive Name Folder is not compliant Path : {subLetter}", LogLevelEnum.WARNING);
                                            }
                                        }

                                        UILoger.Log("[LD_ST_CDP] Update Media Information ..", LogLevelEnum.WARNING);

                                        // Media info is rebuilt from the volume at the new path
                                        // root, so the value written back describes the volume
                                        // actually found.
                                        var vol = new VolumeDataEx();
                                        vol.Initialize(Path.GetPathRoot(pathToTest)); 

                                        mediaIDInfo = vol.VolumeID + ";" + drvToTest.GetBaseDriveInfo().VolumeLabel;

                                    }
                                    else
                                    {
                                        UILoger.Log($"[LD_ST_CDP] Fixed Hard Disk Media : find similar target not found ! S/N: ", LogLevelEnum.WARNING);
                                    }
                                }


                            }
                            catch (Exception ex)
                            {
                                UILoger.Log($"[LD_ST_CDP] Unable to retrieve drive in Fixed Hard Disk Media List {ex.Message}", LogLevelEnum.WARNING);
                            }


                            // External drives are searched only when the fixed pass found nothing.
                            // Unlike the fixed pass, a match by volume ID here is not checked
                            // against the folder.
                            if (drvToTest == null)
                            {
                                UILoger.Log("[LD_ST_CDP] Search in External Hard Disk Media List", LogLevelEnum.DEBUG);
                                try
                                {

                                    // Search on Removable Disk (USB HDD, USB DEV & SD Card)    
                                    var extHardDrv = SystemDeviceHelper.GetInstance().ExternalHardDiskMediaList.ToList();
                                    if (extHardDrv.Count == 0)
                                    {
                                        UILoger.Log("[LD_ST_CDP] External Hard Disk Media List is Empty ! ", LogLevelEnum.WARNING);
                                    }

                                    drvToTest = extHardDrv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeID == mediaID)).FirstOrDefault();


                                    if ((drvToTest == null) && (!string.IsNullOrEmpty(volumeSN)))
                                    {
                                        UILoger.Log($"[LD_ST_CDP] External Disk Media List is Empty trying to find similar target ! S/N: {volumeSN}", LogLevelEnum.WARNING);
                                        var extHardDrive = extHardDrv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == volumeSN)).FirstOrDefault();
                                        drvToTest = CheckBackupFolderPath(pathToTest, extHardDrive, false);

                                        if ( drvToTest!= null)
                                        {
                                            UILoger.Log($"[LD_ST_CDP]  -> Found Similar External Drive  S/N : {volumeSN}", LogLevelEnum.WARNING);

                                            // Same letter remapping as in the fixed-disk pass.
                                            string newDrive = pathToTest.Substring(0,1);
                                            string currentDrive = drvToTest.DriveLetter.Substring(0,1);

                                            // in case of drive letter mismatch
                                            if (string.Compare(newDrive, currentDrive, StringComparison.OrdinalIgnoreCase) != 0)
                                            {
                                                // Retrieve Folder Name
                                                string subLetter = pathToTest.Substring(1);

                                                if (subLetter.StartsWith(@":\"))
                                                {
                                                    subLetter = drvToTest.DriveLetter.Substring(0, 1) + subLetter;
                                                    pathToTest = subLetter;

                                                    string oldArchiveName = pathToTest; 

                                                    UILoger.Log($"[LD_ST_CDP] Update Backup Archive Name Folder Old : {oldArchiveName} -> New : {subLetter}");
                                                }
                                                else
                                                {
                                                    UILoger.Log($"[LD_ST_CDP]  New Backup Archive Name Folder is not compliant Path : {subLetter}", LogLevelEnum.WARNING);
                                                }
                                            }

                                            UILoger.Log("[LD_ST_CDP] Update Media Information ..", LogLevelEnum.WARNING);

                                            var vol = new VolumeDataEx();
                                            vol.Initialize(Path.GetPathRoot(pathToTest)); 

                                            mediaIDInfo = vol.VolumeID + ";" + drvToTest.GetBaseDriveInfo().VolumeLabel;

                                        }
                                        else
                                        {
                                            UILoger.Log($"[LD_ST_CDP] External Disk Media: find similar target not found ! S/N: ", LogLevelEnum.WARNING);
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    UILoger.Log($"[LD_ST_CDP] Unable to retrieve drive in External Hard Disk Media List " + ex.Message, LogLevelEnum.WARNING);
                                }
                            }


                            // Removable media are matched by drive name only, with no folder
                            // check.
                            DrvInfo removableDrv= null;

                            if (drvToTest == null)
                            {

                                UILoger.Log("[LD_ST_CDP] Search in removable Media List", LogLevelEnum.DEBUG);
                                try
                                {                                    
                                    // Search on Removable Disk (USB HDD, USB DEV & SD Card)    
                                    var removableDrvList = SystemDeviceHelper.GetInstance().RemovableMediaList.ToList();
                                    if (removableDrvList.Count == 0)
                                    {
                                        UILoger.Log("[LD_ST_CDP] removable Hard Disk Media List is Empty ! ", LogLevelEnum.WARNING);
                                    }

                                    foreach (var drv in removableDrvList)
                                    {
                                        if ((drv != null) && (drv.DriveName == driveNameToSearch))
                                        {
                                            removableDrv = drv;
                                            break;
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    UILoger.Log($"[LD_ST_CDP] Unable to retrieve drive in External Hard Disk Media List" + ex.Message, LogLevelEnum.WARNING);
                                }
                            }

                            // we have not find anything
                            if ((drvToTest==null) && (removableDrv == null) && (mediaID != "ERROR MEDIA INFO NOT FOUND"))
                            {
                                // With media info known but no drive found, the stored path is
                                // tried once more, since it may have become reachable during the
                                // wait. Otherwise the prompt names the expected drive and the loop
                                // sleeps.
                                UILoger.Log("[LD_ST_CDP] Checking Folder Backup " + pathToTest, LogLevelEnum.WARNING);


                                if ((!string.IsNullOrEmpty(pathToTest)) && (Directory.Exists(pathToTest)))
                                {                                   
                                    doIt = true;
                                }
                                else
                                {                        
                                    UILoger.Log("[LD_ST_CDP] ERROR MEDIA INFO NOT FOUND", LogLevelEnum.WARNING);
                                    // Let's try to find it and ask for plug
                                    AskForMediaMessage = string.Format(CultureInfo.CurrentUICulture, GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_009"), driveNameToSearch);
                                    Thread.Sleep(2000);
                                }
                            }
                            else
                            {
                                // Reached when a drive was found, or when mediaID still holds its
                                // sentinel text; in that second case the search ends without a
                                // located drive and the restore goes ahead.
                                doIt = true;

                                                            
                                if (drvToTest != null)
                                {
                                    UILoger.Log("[LD_ST_CDP] Current Drive Is an external or hard drive");                                    
                                }                                

                                if (removableDrv != null)
                                {
                                    UILoger.Log("[LD_ST_CDP] Current Drive Is an Removable ");
                                }
                            }
                        }

                        // We need to check that path to be well formed
                        if (string.Compare(pathToTest, oldPathToTest, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // A remapped folder path is written both to the registry and to the
                            // in-memory context, so both hold the new drive letter.
                            UILoger.Log($"[LD_ST_CDP] Archive path is different Old : {oldPathToTest} -> New : {pathToTest}", LogLevelEnum.WARNING);
                            UILoger.Log($"[LD_ST_CDP] Updating Registry CDPTargetPath ..", LogLevelEnum.WARNING);
                            RegistryHelper.WriteInRegistryDataSafe("CDPTargetPath", pathToTest);
                            UILoger.Log($"[LD_ST_CDP] Updating Context ..", LogLevelEnum.WARNING);
                            WorkContext.Instance.ContextSettings["CDPTargetPath"]= pathToTest;                            
                        }


                        // The comparison ignores case, so a value that differs only in case is not
                        // rewritten.
                        if (string.Compare(mediaIDInfo, oldMediaInfo, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            UILoger.Log($"[LD_ST_CDP] Updating Registry CDPTargetMedia .. Old : {oldMediaInfo}-> New : {mediaIDInfo}", LogLevelEnum.WARNING);
                            RegistryHelper.WriteInRegistryDataSafe("CDPTargetMedia", mediaIDInfo);
                        }

                        // The 500 ms pause comes before the cancellation check; a cancel confirmed
                        // during the search ends the whole foreach here, not just this
                        // sub-profile.
                        RestoreSpinnerVisibility = Visibility.Visible;
                        AskForMediaMessage = string.Empty;

                        Thread.Sleep(500);
                        if (restoreErrorCode == RestoreErrorCode.Cancelled)
                        {
                            break;
                        }

                        // Handlers read responseCode through their events, so it is set to
                        // Continue before the call.
                        responseCode = (byte)ResponseCode.Continue;

                        // The base advances by the previous sub-profile's count before
                        // currentRange is replaced; swapping these two lines would count the
                        // current sub-profile twice.
                        currentBaseValue = currentBaseValue + currentRange;
                        currentRange = currentFileRestorationProfile.VersionsToRestore.Count();

                        cdpRestoreHandler.RestoreFiles(currentFileRestorationProfile);
                    }
                    else if (local != null && local.Backup.ArchiveName == "ONLINE")
                    {
                        // Online archives need no media search; only a cancellation already
                        // recorded stops the loop here.
                        UILoger.Log($"Archive is ONLINE ", LogLevelEnum.DEBUG);

                        AskForMediaMessage = string.Empty;

                        if (restoreErrorCode == RestoreErrorCode.Cancelled)
                        {
                            break;
                        }

                        responseCode = (byte)ResponseCode.Continue;

                        currentBaseValue = currentBaseValue + currentRange;
                        currentRange = currentFileRestorationProfile.VersionsToRestore.Count();
                        // This overwrites rather than adds, so it holds the count of the online
                        // sub-profile being restored.
                        totalCloudRange = currentRange;

                        OnlineFileRestoreNotification = string.Empty;
                        OnlineFileRestoreProgress = 0;

                        OnlineRestoreInfoVisibility = Visibility.Visible;
                        RestoreSpinnerVisibility = Visibility.Visible;
                        
                        // The progress callback is attached only around this call, so only events
                        // raised while it runs update the online notification; the notification
                        // and panel are cleared afterwards.
                        onlineRestoreHandler.OnFileRestoreProgress += _OLRestoreHandler_OnFileRestoreProgress;
                        onlineRestoreHandler.RestoreFiles(currentFileRestorationProfile);
                        onlineRestoreHandler.OnFileRestoreProgress -= _OLRestoreHandler_OnFileRestoreProgress;

                        OnlineFileRestoreNotification = string.Empty;
                        OnlineRestoreInfoVisibility = Visibility.Collapsed;

                    }                    
                    else if ((local != null) && ( (targetVolume !=null) ))
                    {
                        // The archive file is searched for on fixed, external, removable, optical
                        // and mapped network drives, in that order. Each pass runs only when the
                        // earlier ones found nothing. The fixed, external and network passes first
                        // require both volume ID and serial to match, then the serial alone.
                        doIt = false;

                        UILoger.Log($"Archive is LOCAL BACKUP ", LogLevelEnum.DEBUG);

                        if (targetVolume != null)
                            UILoger.Log($"[LOCAL BACKUP] Search Volume ID: {targetVolume.VolumeID}" + $"S/N: {targetVolume.VolumeSN}", LogLevelEnum.DEBUG);

                        // Holds the drive that was found; it stays null when the system-volume
                        // shortcut ends the search, which skips the letter remapping below.
                        DrvInfo drvToTest = null;

                        // The loop ends on a located source, on the system-volume match or on
                        // cancellation, and sleeps two seconds after each miss.
                        while (!doIt && (restoreErrorCode != RestoreErrorCode.Cancelled))
                        {
                            DrvInfo drvLocal = null;

                            try
                            {
                                UILoger.Log("[LOCAL BACKUP] Search in Fixed Hard Disk Media List", LogLevelEnum.DEBUG);

                                // Try to search on System Fixed Hard Disk and Ext Hard Disk
                                var fixedHardDrv = SystemDeviceHelper.GetInstance().FixedHardDiskMediaList.ToList();
                                if (fixedHardDrv.Count == 0)
                                {
                                    UILoger.Log("[LOCAL BACKUP] Fixed Hard Disk Media List is Empty ! ", LogLevelEnum.WARNING);
                                }
                                else
                                {
                                    // isFile true makes CheckBackupFolderPath test the archive
                                    // file itself rather than a folder.
                                    var hardDrive = fixedHardDrv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeID == targetVolume.VolumeID)  && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == targetVolume.VolumeSN) ).FirstOrDefault();
                                    drvLocal = CheckBackupFolderPath(local.Backup.ArchiveName, hardDrive, true);

                                    if (drvLocal == null)
                                    {
                                        UILoger.Log($"[LOCAL BACKUP] Fixed Hard Disk Media List is Empty trying to find similar target ! S/N: {targetVolume.VolumeSN}", LogLevelEnum.WARNING);
                                        // Serial-only fallback for a volume whose ID no longer
                                        // matches.
                                        var hardDrive2 = fixedHardDrv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == targetVolume.VolumeSN)).FirstOrDefault();
                                        drvLocal = CheckBackupFolderPath(local.Backup.ArchiveName, hardDrive2, true);

                                        if (drvLocal == null)
                                        {                                            
                                            UILoger.Log($"[LOCAL BACKUP] Fixed Hard Disk Media: find similar target not found ! ", LogLevelEnum.WARNING);
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                UILoger.Log($"[LOCAL BACKUP] Unable to retrieve drive in Fixed Hard Disk Media List " + ex.Message, LogLevelEnum.WARNING);
                            }

                            if (drvLocal == null)
                            {
                                try
                                {
                                    UILoger.Log("[LOCAL BACKUP] Search in External Hard Disk Media List", LogLevelEnum.DEBUG);


                                    // Search on Removable Disk (USB HDD, USB DEV & SD Card)    
                                    var extHardDriv = SystemDeviceHelper.GetInstance().ExternalHardDiskMediaList.ToList();
                                    if (extHardDriv.Count == 0)
                                    {
                                        UILoger.Log("[LOCAL BACKUP] External External Disk Media List is Empty ! ", LogLevelEnum.WARNING);
                                    }
                                    else
                                    {
                                        // Same two-step match as the fixed pass, on external
                                        // disks.
                                        var localExHardDrive = extHardDriv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeID == targetVolume.VolumeID) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == targetVolume.VolumeSN)).FirstOrDefault();
                                        drvLocal = CheckBackupFolderPath(local.Backup.ArchiveName, localExHardDrive, true);

                                        if (drvLocal == null)
                                        {                                            
                                            UILoger.Log($"[LOCAL BACKUP] Fixed External Disk Media List is Empty trying to find similar target ! S/N: {targetVolume.VolumeSN}", LogLevelEnum.WARNING);
                                            var localExHardDrive2 = extHardDriv.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == targetVolume.VolumeSN)).FirstOrDefault();
                                            drvLocal = CheckBackupFolderPath(local.Backup.ArchiveName, localExHardDrive2, true);

                                            if (drvLocal == null)
                                            {
                                                UILoger.Log($"[LOCAL BACKUP] Fixed External Disk Media : find similar target not found ! ", LogLevelEnum.WARNING);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    UILoger.Log($"[LOCAL BACKUP] Unable to retrieve drive in External Hard Disk Media List " + ex.Message, LogLevelEnum.WARNING);
                                }
                            }

                            DrvInfo removableDrv = null;
                            
                            if (drvLocal==null)
                            {

                                UILoger.Log("[LOCAL BACKUP] Search in removable Media List", LogLevelEnum.DEBUG);

                                // This list is read outside the try, so an exception here ends the
                                // whole run through DoWork's catch.
                                var removableDrvList = SystemDeviceHelper.GetInstance().RemovableMediaList.ToList();
                                if (removableDrvList.Count == 0)
                                {
                                    UILoger.Log("[LOCAL BACKUP] removable Media List is Empty ! ", LogLevelEnum.WARNING);
                                }
                                else
                                {

                                    try
                                    {


                                        foreach (var drv in removableDrvList)
                                        {
                                            // Removable media are matched by the stored media
                                            // description and must then hold the archive file.
                                            if ((drv != null) && (drv.DriveName == targetVolume.Media.Description))
                                            {
                                                removableDrv = drv;
                                                break;
                                            }
                                        }

                                        removableDrv = CheckBackupFolderPath(local.Backup.ArchiveName, removableDrv, true);

                                    }
                                    catch (Exception ex)
                                    {
                                        UILoger.Log($"[LOCAL BACKUP] Unable to  removable Media List " + ex.Message, LogLevelEnum.WARNING);
                                    }
                                }
                            }                            

                            if ((drvLocal == null) && (removableDrv == null))
                            {
                                UILoger.Log("[LOCAL BACKUP] Search in optical Media List", LogLevelEnum.DEBUG);

                                try
                                {
                                    // Search on Optical Disk
                                    var opticalDrvList = SystemDeviceHelper.GetInstance().OpticalDriveList.ToList();
                                    if (opticalDrvList.Count == 0)
                                    {
                                        UILoger.Log("Optical Media List is Empty ! ", LogLevelEnum.WARNING);
                                    }

                                    foreach (var drv in opticalDrvList)
                                    {
                                        // Optical drives match when their letter equals the first
                                        // two characters of the mount point, for example D: from
                                        // D:\; the archive is not checked on them.
                                        if ((drv != null) && (drv.DriveLetter == targetVolume.MountPoint.Substring(0, 2)))
                                        {
                                            removableDrv = drv;
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                    UILoger.Log($"[LOCAL BACKUP] Unable to retrieve drive in Optical DriveList Media List " + ex.Message, LogLevelEnum.WARNING);
                                }
                            }

                            if ((drvLocal == null) && (removableDrv == null))
                            {

                                UILoger.Log("[LOCAL BACKUP] Search in map network drive Media List", LogLevelEnum.DEBUG);

                                try
                                {
                                    // Mapped network drives get the same ID-plus-serial, then
                                    // serial-only matching.
                                    var mapNetworkDriveList = SystemDeviceHelper.GetInstance().RetrieveUserNetworkMapDrive();
                                    if (mapNetworkDriveList.Count == 0)
                                    {
                                        UILoger.Log(" [LOCAL BACKUP] Map network drive  Media List is Empty ! ", LogLevelEnum.WARNING);
                                    }
                                    else
                                    {

                                        var netWork = mapNetworkDriveList.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeID == targetVolume.VolumeID) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == targetVolume.VolumeSN)).FirstOrDefault();
                                        drvLocal = CheckBackupFolderPath(local.Backup.ArchiveName, netWork, true);

                                        if (drvLocal == null)
                                        {
                                            UILoger.Log($"[LOCAL BACKUP] Map network List is Empty trying to find similar target ! S/N: {targetVolume.VolumeSN}", LogLevelEnum.WARNING);
                                            var netWork2 = mapNetworkDriveList.Where(x => (x != null) && (x.ExtendedVolumeData != null) && (x.ExtendedVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture) == targetVolume.VolumeSN)).FirstOrDefault();
                                            drvLocal = CheckBackupFolderPath(local.Backup.ArchiveName, netWork2, true);

                                            if (drvLocal == null)
                                            {
                                                UILoger.Log($"[LOCAL BACKUP] Fixed External Disk Media : find similar target not found ! ", LogLevelEnum.WARNING);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UILoger.Log($"[LOCAL BACKUP] Unable to retrieve drive in Map Network Drive Media List " + ex.Message, LogLevelEnum.WARNING);

                                }
                            }

                            if ((drvLocal == null) && (removableDrv == null))
                            {
                                // Last chance: check whether the target volume is the system volume

                                if ((targetVolume != null) && (!string.IsNullOrEmpty(targetVolume.MountPoint)) && Environment.GetFolderPath(Environment.SpecialFolder.System).StartsWith(targetVolume.MountPoint))
                                {
                                    UILoger.Log($"[LOCAL BACKUP] target volume is plugged : {targetVolume.MountPoint}", LogLevelEnum.WARNING);
                                    doIt = true;
                                }
                                else
                                {
                                    // Let's try to find it and ask for plug
                                    AskForMediaMessage = string.Format(CultureInfo.CurrentUICulture, GenericTranslateManager.GetInstance().getValueByKey("IDS_FR_009"), targetVolume.Media.Description);
                                    Thread.Sleep(2000);
                                }
                            }
                            else
                            {
                                // At most one of drvLocal and removableDrv is set here, since each
                                // later pass runs only when earlier ones found nothing.
                                doIt = true;

                                if (drvLocal != null)
                                {
                                    UILoger.Log("[LOCAL BACKUP] Current Drive Is an external or hard drive");
                                    drvToTest = drvLocal;
                                }

                                if (removableDrv != null)
                                {
                                    UILoger.Log("[LOCAL BACKUP] Current Drive Is an Removable ");
                                    drvToTest = removableDrv;
                                }  

                            }
                        }

                        AskForMediaMessage = string.Empty;

                        // Partition protection is lifted for the remapping, the existence check
                        // and extraction. It is turned back on after extraction and again in the
                        // finally.
                        RestoreHandler.ProtectAllSystemDiskPartitions(false);

                        try
                        {
                            // Rewrites the drive letter of the archive path to the located drive.
                            // This comparison is case-sensitive, so e: against E: also triggers
                            // the rewrite, which writes the located letter.
                            if (drvToTest!=null && drvToTest.DriveLetter != null)
                            {
                                // in case of drive letter mismatch
                                string newDrive = local.Backup.ArchiveName.Substring(0, 1);
                                string currentDrive = drvToTest.DriveLetter.Substring(0, 1);

                                if (string.Compare(newDrive, currentDrive) != 0)
                                {
                                    // Retrieve Folder Name
                                    string subLetter = local.Backup.ArchiveName.Substring(1);

                                    if (subLetter.StartsWith(@":\"))
                                    {
                                        subLetter = drvToTest.DriveLetter.Substring(0, 1) + subLetter;
                                        local.Backup.ArchiveName = subLetter;

                                        UILoger.Log($"[LOCAL BACKUP] Update Backup Archive Name Folder Old : {local.Backup.ArchiveName} -> New : {subLetter}");
                                    }
                                    else
                                    {
                                        UILoger.Log($"[LOCAL BACKUP] New Backup Archive Name Folder is not compliant Path : {subLetter}", LogLevelEnum.WARNING);
                                    }
                                }
                            }
                            else
                            {
                                UILoger.Log($"[LOCAL BACKUP] Skip checking compliant path  ", LogLevelEnum.WARNING);
                            }
                        }
                        catch (Exception E)
                        {
                            UILoger.Log($"[LOCAL BACKUP] New Backup Archive Name Folder is not compliant Path : {E.Message}", LogLevelEnum.WARNING);
                        }

                        // A missing archive marks every version of this sub-profile as failed
                        // through the same error handler the restore handlers use, with code 666.
                        // The handler records ArchiveNotFound only while no alternate target has
                        // been chosen, and Error otherwise. Extraction below still runs unless the
                        // run was cancelled.
                        if ((restoreErrorCode != RestoreErrorCode.Cancelled) && !File.Exists(local.Backup.ArchiveName))
                        {
                            restoreErrorCode = RestoreErrorCode.ArchiveNotFound;

                            foreach (var currentVersion in currentFileRestorationProfile.VersionsToRestore)
                            {
                                RestoreErrorEventhandler(
                                    new RestoreErrorEventArgs
                                    {
                                        ArchiveTargetFileName = local.Backup.ArchiveName,
                                        ErrorMessage = GenericTranslateManager.Instance.getValueByKey("IDS_FR_013"),
                                        ErrorCode = "666",
                                        ResponseCode = (byte)ResponseCode.Continue,
                                        RestoreTargetFileName = currentVersion.File.Name
                                    });
                            }
                        }

                        if (restoreErrorCode == RestoreErrorCode.Cancelled)
                        {
                            break;
                        }

                        RestoreSpinnerVisibility = Visibility.Visible;

                        // The creator builds the input for extraction from the sub-profile and
                        // returns a path string, which ExtractFiles consumes.
                        var extractCreator = new RestorationFileCreator();
                        folderToRestore = extractCreator.CreateFileForRestoration(currentFileRestorationProfile);

                        responseCode = (byte)ResponseCode.Continue;

                        currentBaseValue = currentBaseValue + currentRange;
                        currentRange = currentFileRestorationProfile.VersionsToRestore.Count();


                        restoreHandler.ExtractFiles(folderToRestore);

                        RestoreHandler.ProtectAllSystemDiskPartitions(true);
                    }

                }

            }
            catch (Exception ex)
            {

                // An unhandled failure anywhere in the loop reports Error, and RunWorkerCompleted
                // then shows the log view with whatever restoreErrors has collected.
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, " [Restore] An error occurred while restoring files from repo: {0}", ex.Message), LogLevelEnum.ERROR);
                restoreErrorCode = RestoreErrorCode.Error;
                responseCode = (byte)ResponseCode.Continue;
            }
            finally
            {
                RestoreHandler.ProtectAllSystemDiskPartitions(true);
            }
        }

        /// <summary>
        /// Returns drv when folderBackup, with its drive letter replaced by drv's, exists as a file
        /// (isFile) or directory, and null otherwise. Example: E:\Data\b.arc with drive G: checks
        /// G:\Data\b.arc. A null drv, a path not shaped X:\..., or any exception gives null, while
        /// an empty folderBackup returns drv unchecked. Partition protection is lifted during the
        /// check and turned back on by the finally.
        /// </summary>
        private static DrvInfo CheckBackupFolderPath(string folderBackup, DrvInfo drv, bool isFile)
        {
            try
            {

                if (drv != null)
                {
                    UILoger.Log($"Checking Backup Folder : {folderBackup} Drive Letter : {drv.DriveLetter}", LogLevelEnum.DEBUG);

                    RestoreHandler.ProtectAllSystemDiskPartitions(false);
                    if (!string.IsNullOrEmpty(folderBackup))
                    {
                        // Retrieve Folder Name
                        string subLetter = folderBackup.Substring(1);

                        // Substring(1) keeps :\ and the rest for a well-formed path, so the
                        // drive's letter can be put in front of it.
                        if (subLetter.StartsWith(@":\"))
                        {
                            subLetter = drv.DriveLetter.Substring(0, 1) + subLetter;

                            if (isFile)
                            {
                                if (!File.Exists(subLetter))
                                {
                                    UILoger.Log($"File Not Found  ! " + folderBackup, LogLevelEnum.WARNING);
                                    drv = null;
                                }
                            }
                            else
                            {
                                if (!Directory.Exists(subLetter))
                                {
                                    UILoger.Log($"Folder Not Found  ! " + folderBackup, LogLevelEnum.WARNING);
                                    drv = null;
                                }
                            }
                        }
                        else
                        {
                            UILoger.Log($" Backup archive name is not well formed  " + folderBackup, LogLevelEnum.WARNING);
                            drv = null;
                        }

                    }

                    RestoreHandler.ProtectAllSystemDiskPartitions(true);
                }
                else
                {
                    UILoger.Log("Checking Backup Folder has failed drive information not set", LogLevelEnum.WARNING);

                }
            }
            catch (Exception ex)
            {

                UILoger.Log($"Error while check backup folder path ! " + ex.Message, LogLevelEnum.ERROR);

                drv = null;

            }
            finally
            {
                
                RestoreHandler.ProtectAllSystemDiskPartitions(true);
               
            }

            return drv;
        }
        
        /// <summary>
        /// Runs after DoWork finishes. nbFile is the local file count, all versions minus online
        /// ones. Example: 10 versions, 4 of them online, gives nbFile 6 logged as a restore
        /// activity, and 4 logged as a cloud activity with the downloaded byte total.
        /// </summary>
        private void BgwCreateFfbRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ViewBase.UnLockUI();

            RestoreSpinnerVisibility = Visibility.Collapsed;
            Thread.Sleep(200);
            int nbFile = (int)totalRange - (int)totalCloudRange;

            switch (restoreErrorCode)
            {

                case RestoreErrorCode.Success:

                    // Forced to 100, since position events can stop short of it, for example when
                    // a sub-profile matched no branch.
                    Progression = 100;

                    if (nbFile > 0)
                    {
                        AddActivitylog(string.Empty, nbFile, true);
                    }
                    
                    if (totalCloudRange > 0)
                    {
                        AddCloudActivitylog(string.Empty, (int)totalCloudRange, cloudRestoreFileTotalSize, true);
                    }

                    TaskBarManagerInfoView.GetInstance().EndState(true);  //restore has been finished properly

                    
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_019"), MessageBoxButton.OK, GoToHomePage);

                    break;

                // Cancelled and archive-not-found runs log no file counts and go to the home page
                // after the message.
                case RestoreErrorCode.Cancelled:
                    TaskBarManagerInfoView.GetInstance().EndState(false); //restore process has stopped

                    NotificationManager.Instance.AddNotif(NotificationType.RestoreFail);

                    if (nbFile > 0)
                    {
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_022"), false);
                    }

                    if (totalCloudRange > 0)
                    {
                        AddCloudActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_022"), 0, 0, false);
                    }

                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_022"), MessageBoxButton.OK, GoToHomePage);

                    break;

                case RestoreErrorCode.ArchiveNotFound:
                    TaskBarManagerInfoView.GetInstance().EndState(false); //restore process has stopped

                    NotificationManager.Instance.AddNotif(NotificationType.RestoreFail);

                    if (nbFile > 0)
                    {
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_REST_022"), false);
                    }

                    if (totalCloudRange > 0)
                    {
                        AddCloudActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_REST_022"), 0, 0, false);
                    }

                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_022"), MessageBoxButton.OK, GoToHomePage);

                    break;

                // Error, and any other value, shows the log view listing the failed target names
                // instead of a message box.
                default:
                    if (nbFile > 0)
                    {
                        AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_021"), false);
                    }

                    NotificationManager.Instance.AddNotif(NotificationType.RestoreFail);

                    if (totalCloudRange > 0)
                    {
                        AddCloudActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_021"), 0, 0, false);
                    }

                    TaskBarManagerInfoView.GetInstance().EndState(false);

                    RestoreLogView restoreLogView = new RestoreLogView();
                    restoreLogView.VM = new RestoreLogViewModel(restoreErrors);
                    ViewBase.ChangeMainView(restoreLogView, true);
                    break;
            }

            // Sent after the switch for every outcome.
            PipeClient.sendMsg(ToasterMessageEnum.ClearRestoreNotifEvent.ToString()); 

        }

        /// <summary>
        /// Passes detection events straight to the device helper; this instance keeps no drive
        /// state of its own.
        /// </summary>
        private void DriveSelectionViewModelExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            SystemDeviceHelper.GetInstance().DeviceDetectionHelperDiskDriveDetectionEvent(sender, args);
        }

        /// <summary>
        /// Runs for each online progress event. The English templates are defaults, replaced by
        /// translated text when the keys exist. Example: three RESTORE_FILE events for a.txt with a
        /// 1000-byte range add 1000 to cloudRestoreFileTotalSize once, because the range is added
        /// only when the file name changes.
        /// </summary>
        private void _OLRestoreHandler_OnFileRestoreProgress(OLRestoreProgressEventArgs e)
        {
            string preparingfilesMessage = "Preparing {0} on server for download...";
            string restoringFileMessage = "Downloading {0} {1} read of {2}";
            SizeToTextConverter converter = new SizeToTextConverter();

            TranslateFrmk.GenericTranslateManager.Instance.TryGetValue("IDS_OCDP_70", ref preparingfilesMessage);
            TranslateFrmk.GenericTranslateManager.Instance.TryGetValue("IDS_OCDP_71", ref restoringFileMessage);

            switch (e.Step)
            { 

                case RestoreStep.PREPARE_FILE:
                    OnlineFileRestoreNotification = preparingfilesMessage != null ? string.Format(CultureInfo.CurrentUICulture, preparingfilesMessage, e.FileName) : e.FileName;
                    break;

                case RestoreStep.RESTORE_FILE:
                    if (currentFileName != e.FileName)
                    {
                        cloudRestoreFileTotalSize += e.ProgressRangeBytes;
                        currentFileName = e.FileName;
                    }

                    if (restoringFileMessage != null && preparingfilesMessage != null)
                        OnlineFileRestoreNotification = string.Format(CultureInfo.CurrentUICulture, restoringFileMessage, e.FileName, converter.Convert(e.ProgressBytes, preparingfilesMessage.GetType(), "bytes", null), converter.Convert(e.ProgressRangeBytes, preparingfilesMessage.GetType(), "bytes", null));

                    break;

                default:
                    OnlineFileRestoreNotification = e.FileName;
                    break;
            }

            // The percentage is passed on as given for every step.
            OnlineFileRestoreProgress = e.ProgressPct;
        }

        /// <summary>
        /// Handlers call this when they end. It upgrades only a non-failed state, so a failure
        /// recorded in any sub-profile survives later sub-profiles that end normally.
        /// </summary>
        private void RestoreEnd(RestoreEndEventArgs e)
        {                   
            if (restoreErrorCode != RestoreErrorCode.Cancelled &&
                restoreErrorCode != RestoreErrorCode.Error &&
                restoreErrorCode != RestoreErrorCode.ArchiveNotFound)
            {
                restoreErrorCode = RestoreErrorCode.Success;
            }     
        }

        /// <summary>
        /// Range changes are ignored; the ranges come from the version counts set in DoWork.
        /// </summary>
        private void ExtractionRangeChangedEventHandler(ExtractionRangeChangedEventArgs e)
        {   
        }

        /// <summary>
        /// Decides how each failed file is handled and writes the decision to e.ResponseCode. On a
        /// 206 error before any alternate target is chosen, the raising thread waits, polling every
        /// two seconds, until the user picks a folder or confirms cancel. ONLINE_206 returns
        /// without touching e.ResponseCode. Every other case, including 206 after a target was
        /// chosen, is recorded in restoreErrors with Continue.
        /// </summary>
        private void RestoreErrorEventhandler(RestoreErrorEventArgs e)
        {                    
            try
            {
                if (((e.ErrorCode.Trim() == "206") || (e.ErrorCode.Trim() == "ONLINE_206")) && (doAlternateEnd == false))
                {
                    if (e.ErrorCode.Trim() == "ONLINE_206")
                    {
                        return;
                    }
                    LongPathMgtVisibility = Visibility.Visible;

                    while ((doAlternateEnd == false) && (responseCode != (byte)ResponseCode.Abort))
                    {
                        Thread.Sleep(2000);
                    }

                    // A chosen folder that exists is set as the alternate target on both local
                    // handlers and a retry is requested; after a cancel the target is empty and
                    // the file is recorded as failed.
                    if (!string.IsNullOrEmpty(alternateRestoreTarget) && Directory.Exists(alternateRestoreTarget))
                    {
                        restoreHandler.SetAlternateTarget(alternateRestoreTarget);
                        cdpRestoreHandler.SetAlternateTarget(alternateRestoreTarget);
                        e.ResponseCode = (byte)ResponseCode.RetryWithAlternateTarget;
                    }
                    else
                    {
                        restoreErrors.Add(e.RestoreTargetFileName);
                        e.ResponseCode = (byte)ResponseCode.Continue;
                        restoreErrorCode = RestoreErrorCode.Error;
                    }
                }
                else if ((e.ErrorCode.Trim() == "666") && (doAlternateEnd == false))
                {
                    restoreErrors.Add(e.RestoreTargetFileName);
                    e.ResponseCode = (byte)ResponseCode.Continue;
                    restoreErrorCode = RestoreErrorCode.ArchiveNotFound;
                }
                else
                {
                    restoreErrors.Add(e.RestoreTargetFileName);
                    e.ResponseCode = (byte)ResponseCode.Continue;
                    restoreErrorCode = RestoreErrorCode.Error;
                }
            }  
            catch
            {
                // Any exception, for example a null ErrorCode failing Trim, falls back to
                // recording the file as failed with Continue.
                restoreErrors.Add(e.RestoreTargetFileName);
                e.ResponseCode = (byte)ResponseCode.Continue;
                restoreErrorCode = RestoreErrorCode.Error;
            }
        }

        /// <summary>
        /// Maps a handler's position in the current sub-profile to the overall percentage, treating
        /// newPosition as a percent of that sub-profile. Example: totalRange 10, base 4,
        /// currentRange 6, newPosition 50 gives (4 + 3) * 100 / 10 = 70. The totalRange check skips
        /// the division for an empty profile. Returning responseCode to the handler is how an Abort
        /// reaches it.
        /// </summary>
        private void PositionChangedEventHandler(PositionChangedEventArgs e)
        {                 
            if (totalRange > 0)
            {
                ProgressionReport((int)((currentBaseValue + currentRange * e.newPosition / 100) * 100 / totalRange));
            }     

            e.ResponseCode = responseCode;
        }

        private void CancelledEventHandler(CancelEventArgs e)
        {
            // A cancel raised by a handler is recorded like a user cancel, but responseCode is
            // left as it is.
            restoreErrorCode = RestoreErrorCode.Cancelled;
        }

        private void RestoreOverWriteFileInformationEventHandler(RestoreOverWriteFileInformationeventArgs e)
        {
            // Overwrite questions get the current responseCode, so Continue or Abort is passed
            // straight through.
            e.ResponseCode = this.responseCode;
        }

        private void ProgressionReport(int progressionValue)
        {
            // Dispatcher.Invoke is synchronous: the handler thread that raised the position event
            // waits until the UI thread has applied the value.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    Progression = progressionValue;
                }));
        }

        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            // On Yes, Abort reaches the handlers on their next position or overwrite event and
            // ends a 206 wait, while Cancelled stops the media search loops and the sub-profile
            // foreach. Any other answer changes nothing.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;

                responseCode = (byte)ResponseCode.Abort;

                restoreErrorCode = RestoreErrorCode.Cancelled;
            }

            return true;
        }

        private bool ContinueProcessNotification(MessageBoxResult messageBoxResult)
        {
            // Sets doContinue whatever the answer was.
            doContinue = true;
            return true;
        }

        private void CancelRestore(object o)
        {
            // Cancellation only takes effect in ConfirmCancellationCallback, after the user
            // answers Yes.
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YESNO, ConfirmCancellationCallback);
        }

        private void TargetSelect(object o)
        {
            // Only a confirmed dialog records the folder and sets doAlternateEnd, which ends the
            // wait in RestoreErrorEventhandler; a dismissed dialog leaves that wait running.
            using (syrevanFolderBrowserDialog dialog = new syrevanFolderBrowserDialog(Application.Current.MainWindow, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_066")))
            {
                bool? result = dialog.ShowDialog(false, false, false);

                if (result!=null && result==true)
                {
                    alternateRestoreTarget = dialog.SelectedPath;
                    LongPathMgtVisibility = Visibility.Collapsed;
                    doAlternateEnd = true;
                    IsNextAllowed = true;
                }
            }
        }

        #endregion
    }
}
