using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using STUIComponents.RecoveryMedia;
using STUIComponents.SystemRestore;
using STUICore;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;
using STUICore.RecoveryMedia;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.ViewModel;
using BkpDrvInfo = STUICore.Backup.SystemBackup.BkpDrvInfo;

namespace WeldeVia.Implementation.Restore.System
{
    /// <summary>
    /// System restore main view model
    /// </summary>
    public class SystemRestoreMainViewModel : ViewModelBase
    {
        /// <summary>
        /// The factory image info.
        /// </summary>
        private STUICore.Backup.SystemBackup.Description factoryImageInfo;

        /// <summary>
        /// The _local backup handler
        /// </summary>
        private readonly STUIComponents.SystemBackup.LocalBackupHandler localBackupHandler;

        /// <summary>
        /// The _restore handler
        /// </summary>
        private readonly RestoreHandler restoreHandler;

        /// <summary>
        /// The updated drv info.
        /// </summary>
        private RmcDrvInfo updatedDrvInfo;

        /// <summary>
        /// The recovery media handler.
        /// </summary>
        private RecoveryMediaHandler recoveryMediaHandler;

        /// <summary>
        /// Optical Drives list
        /// </summary>
        private ObservableCollection<RmcDrvInfo> oddDrivesList;

        /// <summary>
        /// The selected repo.
        /// </summary>
        private STUICore.Backup.SystemBackup.Description selectedRepo;

        /// <summary>
        /// The is restarting.
        /// </summary>
        private bool isRestarting;

        /// <summary>
        /// The is selection started.
        /// </summary>
        private bool isSelectionStarted;

        /// <summary>
        /// The is repo selected.
        /// </summary>
        private bool isRepoSelected;

        /// <summary>
        /// The is repo most recent.
        /// </summary>
        private bool isRepoMostRecent;

        /// <summary>
        /// The FSB location drive.
        /// </summary>
        private BkpDrvInfo fsbLocationDrive;

        /// <summary>
        /// The user continues.
        /// </summary>
        private bool userContinues;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemRestoreMainViewModel"/> class.
        /// </summary>
        public SystemRestoreMainViewModel()
        {
            OpenFsbListCommand = new DelegateCommand<object>(OpenFsbList, OnCanOpenFsbList);
            RestartCommand = new DelegateCommand<object>(RestartComputer, OnCanRestartComputer);
            // The getter also reports true whenever the system environment is not good, whatever
            // this field holds.
            IsSelectionStarted = true;
            IsRestarting = false;

            // SelectRecoveryPoint reports back through this callback. It sets the flags that
            // BgwSelectRepoRunWorkerCompleted reads.
            restoreHandler = new RestoreHandler { GetSelectRecoveryPoint = GetSelectRecoveryPoint };
            localBackupHandler = new STUIComponents.SystemBackup.LocalBackupHandler { GetFsbLocationDoneFunc = GetFsbLocationDone };

            RepoList = new ObservableCollection<STUICore.Backup.SystemBackup.Description>();
            recoveryMediaHandler = new RecoveryMediaHandler();
            // The device type must be set before GetOpticalDrivesList, because CheckMediaArchive
            // queries this handler.
            recoveryMediaHandler.SetDeviceType(STUIComponents.RecoveryMedia.DeviceType.Odd);
            // This fills OddDrivesList before the media event is subscribed. Until the list is
            // set, OpticalMediaDetectionEvent returns early. A media entry found here lands ahead
            // of the factory image in RepoList.
            GetOpticalDrivesList();

            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += OpticalMediaDetectionEvent;

            factoryImageInfo = restoreHandler.GetFactoryRecoveryPointInfo();
            if (factoryImageInfo != null)
            {
                // The factory entry's text is replaced by the translated description and its
                // location forced to Internal.
                factoryImageInfo.Value = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_FACTORY_IMAGE_DESCRIPTION");
                factoryImageInfo.Location = DriveTypeEnum.Internal;
                RepoList.Add(factoryImageInfo);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the system environment is not suitable
        /// </summary>
        public bool BadEnvironment
        {
            get { return !SystemEnvironment.GetInstance().GoodSystemEnvironment; }
        }

        /// <summary>
        /// Gets or sets the optical drives list.
        /// </summary>
        /// <value>The optical drives list.</value>
        public ObservableCollection<RmcDrvInfo> OddDrivesList
        {
            get
            {
                return oddDrivesList;
            }

            set
            {
                oddDrivesList = value;
                OnPropertyChanged("OddDrivesList");
            }
        }

        /// <summary>
        /// Gets the open fsb list command.
        /// </summary>
        public ICommand OpenFsbListCommand { get; private set; }

        /// <summary>
        /// Gets the restart command.
        /// </summary>
        public ICommand RestartCommand { get; private set; }

        /// <summary>
        /// Gets or sets the repo list.
        /// </summary>
        public ObservableCollection<STUICore.Backup.SystemBackup.Description> RepoList { get; set; }

        /// <summary>
        /// Gets or sets the selected repo.
        /// </summary>
        public STUICore.Backup.SystemBackup.Description SelectedRepo
        {
            get
            {
                return selectedRepo;
            }

            set
            {
                selectedRepo = value;
                OnPropertyChanged("SelectedRepo");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is restarting.
        /// </summary>
        public bool IsRestarting
        {
            get
            {
                return isRestarting;
            }

            set
            {
                if (value != isRestarting)
                {
                    isRestarting = value;
                    OnPropertyChanged("IsRestarting");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is selection started.
        /// </summary>
        public bool IsSelectionStarted
        {
            get
            {
                // The setter compares against the field, not against this getter, so a bad
                // environment keeps the getter true regardless of what is set.
                return !SystemEnvironment.GetInstance().GoodSystemEnvironment || isSelectionStarted;
            }

            set
            {
                if (value != isSelectionStarted)
                {
                    isSelectionStarted = value;
                    OnPropertyChanged("IsSelectionStarted");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user continues.
        /// </summary>
        public bool UserContinues
        {
            get
            {
                return userContinues;
            }

            set
            {
                if (value != userContinues)
                {
                    userContinues = value;
                    OnPropertyChanged("UserContinues");
                }
            }
        }

        /// <summary>
        /// The on can open fsb list.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        /// The <see cref="bool" />.
        /// </returns>
        private static bool OnCanOpenFsbList(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can restart computer.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>The <see cref="bool" />.</returns>
        private static bool OnCanRestartComputer(object o)
        {
            return true;
        }

        /// <summary>
        /// The on drive detection event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The args.</param>
        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            GetOpticalDrivesList();
        }

        /// <summary>
        /// Gets the optical drives list.
        /// </summary>
        private void GetOpticalDrivesList()
        {
            // Drives are reset and re-enumerated on the calling thread. Only the list assignment
            // and the media check run on the UI thread.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ResetAllDrives();
            SystemEnvironment.GetInstance().SystemDeviceHelper.RetrieveOpticalDrives();
            Application.Current.Dispatcher.Invoke(
             DispatcherPriority.Normal,
             new Action(
              delegate
              {
                  OddDrivesList = SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveList;
                  CheckMediaArchive();
              }));
        }

        /// <summary>
        /// Check if a repository is available
        /// </summary>
        private void CheckMediaArchive()
        {
            ObservableCollection<RmcDrvInfo> odd = OddDrivesList;
            // odd is a local copy of the reference. If GetMediasInformation assigns a new
            // collection, only odd refers to it and OddDrivesList is left unchanged.
            recoveryMediaHandler.GetMediasInformation(ref odd);
            foreach (RmcDrvInfo drvInfo in odd)
            {
                // A drive counts as recovery media only when it has a PRELOAD folder and an
                // Images.lst file at its root.
                string repositoryPath = Path.Combine(drvInfo.DriveLetter, "PRELOAD");
                if (Directory.Exists(repositoryPath) && File.Exists(Path.Combine(drvInfo.DriveLetter, "Images.lst")))
                {
                    if (RepoList == null)
                    {
                        RepoList = new ObservableCollection<STUICore.Backup.SystemBackup.Description>();
                    }

                    // FileInfo does not throw for a missing MASTER.log. CreationTime then returns
                    // a fixed placeholder time instead of a real date.
                    FileInfo fileInfo = new FileInfo(Path.Combine(drvInfo.DriveLetter, "MASTER.log"));
                    DateTime date = fileInfo.CreationTime;
                    Application.Current.Dispatcher.Invoke(
                     DispatcherPriority.Normal,
                     new Action(
                      delegate
                      {
                          // Id -1 marks the media entry, and RestartComputer passes it on to
                          // SelectRecoveryPoint. Every call adds a new entry; only RepoList.Clear
                          // in GetFsbLocationDone removes earlier ones.
                          RepoList.Add(new STUICore.Backup.SystemBackup.Description
                          {
                              Id = -1,
                              Value = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_RMC_134"),
                              Location = DriveTypeEnum.Media,
                              CreationDate = date
                          });
                      }));
                    // Only the first qualifying drive yields an entry.
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the creation date.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        /// The <see cref="DateTime" />.
        /// </returns>
        private DateTime GetCreationDate(string filePath)
        {
            using (File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                // Create the FileInfo object of this file.
                FileInfo fileInfo = new FileInfo(filePath);

                // Creation time.
                return fileInfo.CreationTime;
            }
        }

        /// <summary>
        /// Event fired when a media is inserted or removed from a drive
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The parameters of the event</param>
        private void OpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs args)
        {
            UILoger.Log(string.Format("Media event on drive: {0}", args.DrvInfo.DriveLetter));
            // Media events that arrive before the drive list is set are ignored.
            if (OddDrivesList == null)
            {
                UILoger.Log("Odd Drives List not set yet", LogLevelEnum.Warning);
                return;
            }

            // Runs CheckMediaArchive on the UI thread. Its own nested Invoke from that thread then
            // runs inline.
            Application.Current.Dispatcher.Invoke(
             DispatcherPriority.Normal,
             new Action(CheckMediaArchive));
        }

        /// <summary>
        /// Retrieve the drive according to the Id
        /// </summary>
        /// <param name="drivesList">The list of drive</param>
        /// <param name="drvInfo">The Drive info</param>
        /// <returns>The drive</returns>
        private RmcDrvInfo RetrieveDrive(IList<RmcDrvInfo> drivesList, DrvInfo drvInfo)
        {
            if (drivesList == null)
            {
                return null;
            }

            bool cont = true;
            int index = 0;
            while (cont && index < drivesList.Count)
            {
                if (drivesList[index].CompareDriveLetter(drvInfo))
                {
                    cont = false;
                }
                else
                {
                    index++;
                }
            }

            if (!cont)
            {
                return OddDrivesList[index];
            }

            return null;
        }

        /// <summary>
        /// The on drive detection event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The args.</param>
        private void SystemDeviceHelperExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // Events without drive info are ignored.
            if (args.DrvInfo == null) return;
            switch (args.DeviceEventType)
            {
                case DeviceEventType.Added:
                    if (args.DrvInfo.CompareDriveLetter(fsbLocationDrive))
                    {
                        // Passing true skips loading the image chain, and passing null clears
                        // fsbLocationDrive.
                        GetFsbLocationDone(true, null);
                    }

                    break;
                case DeviceEventType.Removed:
                    if (fsbLocationDrive == null)
                    {
                        // A new location lookup starts only while no FSB drive is remembered.
                        localBackupHandler.GetFsbLocation();
                    }

                    break;
            }
        }

        /// <summary>
        /// The open fsb list.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenFsbList(object o)
        {
            // A bad environment stops here, before any state change or subscription.
            if (BadEnvironment)
            {
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_REST_049"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
                return;
            }

            UserContinues = true;
            IsSelectionStarted = false;
            localBackupHandler.GetFsbLocation();

            // The handler is attached again on every call, so after n calls each external drive
            // event is handled n times.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += SystemDeviceHelperExternalDriveDetectionEvent;
        }

        /// <summary>
        /// The restart computer.
        /// </summary>
        /// <param name="o">The o.</param>
        private void RestartComputer(object o)
        {
            if (SelectedRepo == null)
            {
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_024"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
                return;
            }

            // Set before the worker starts. It goes back to false when selection fails or the user
            // answers No.
            IsSelectionStarted = true;

            var bgwSelectRepo = new BackgroundWorker();
            bgwSelectRepo.DoWork += BgwSelectRepoDoWork;
            bgwSelectRepo.RunWorkerCompleted += BgwSelectRepoRunWorkerCompleted;
            // The Id is passed as the worker argument. DoWork ignores any argument that is not an
            // int.
            bgwSelectRepo.RunWorkerAsync(SelectedRepo.Id);
        }

        /// <summary>
        /// The BGW select repo do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void BgwSelectRepoDoWork(object sender, DoWorkEventArgs e)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Enter BgwSelectRepoDoWork with parameter: {0}", e.Argument), LogLevelEnum.Debug);
            if (e.Argument == null || !(e.Argument is int)) return;
            var repoId = (int)e.Argument;
            // Reset first, so if SelectRecoveryPoint never invokes the callback, the completed
            // handler shows the error.
            isRepoSelected = false;
            restoreHandler.SelectRecoveryPoint(repoId);
        }

        /// <summary>
        /// The BGW select repo run worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void BgwSelectRepoRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both flags are set by GetSelectRecoveryPoint during SelectRecoveryPoint on the
            // worker thread. They are read here only after DoWork has finished.
            if (isRepoSelected)
            {
                ViewModelFactory.ShowMessageBox(
                                   isRepoMostRecent ?
                                   TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_FR_126") :
                                   TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_FR_022"),
                                   STUIMvvmCommon.Service.MessageBoxButton.YesNo, ConfirmRestartCallback);
            }
            else
            {
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_025"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
                IsSelectionStarted = false;
            }
        }

        /// <summary>
        /// When the selected file is a FSB repository, this method is called in the case the repository location is outside the FSB repository drive
        /// or is nota standard USB key
        /// </summary>
        /// <param name="isRepoLocationMissing">Indicates once set that the repository has been found</param>
        /// <param name="drvInfo">Drvinfo of the repository</param>
        private void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo drvInfo)
        {
            // Stored even when null. The Added branch of the external drive handler compares
            // against this value.
            fsbLocationDrive = drvInfo;
            Application.Current.Dispatcher.Invoke(
             DispatcherPriority.Normal,
             new Action(
              delegate
              {
                  // The list is rebuilt in a fixed order: clear, the media entry from
                  // GetOpticalDrivesList, the factory image, then the chain inserted at the front.
                  // For a chain A, B, C the result is C, B, A, media, factory.
                  RepoList.Clear();
              }));

            GetOpticalDrivesList();
            SelectedRepo = null;
            if (factoryImageInfo != null)
            {
                Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        RepoList.Add(factoryImageInfo);
                    }));
            }

            if (!isRepoLocationMissing)
            {
                // Only the chain of the first loaded image is used.
                List<STImage> refList = STImageManagement.LoadImageList();
                if (refList != null && refList.Count > 0)
                {
                    foreach (var value in refList[0].Chain)
                    {
                        // Loaded Ids are shifted up by one in place (0 becomes 1), and
                        // RestartComputer passes the shifted Id to SelectRecoveryPoint.
                        value.Id = value.Id + 1;
                        // drvInfo must be non-null here. With a non-empty chain and a null
                        // drvInfo, this line throws NullReferenceException.
                        value.Location = drvInfo.Type;
                        Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Normal,
                        new Action(
                          delegate
                          {
                              RepoList.Insert(0, value);
                          }));
                    }
                }
            }

            // Selects the front entry: the last chain element if a chain was loaded, otherwise the
            // media or factory entry.
            if (RepoList.Count > 0)
            {
                SelectedRepo = RepoList[0];
            }

            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Number of repo to display: {0}", RepoList.Count));
        }

        /// <summary>
        /// Called when the user has confirmed a restore point
        /// </summary>
        /// <param name="isSelected">Has the user confirmed a restore point</param>
        /// <param name="isMostRecent">Is the selected restore point the most recent one</param>
        private void GetSelectRecoveryPoint(bool isSelected, bool isMostRecent)
        {
            // Called from inside SelectRecoveryPoint on the worker thread.
            isRepoSelected = isSelected;
            isRepoMostRecent = isMostRecent;
        }

        /// <summary>
        /// The confirm restart callback.
        /// </summary>
        /// <param name="messageBoxResult">The message box result.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool ConfirmRestartCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == STUIMvvmCommon.Service.MessageBoxResult.Yes)
            {
                // Blocks the calling thread, polling every 500 ms, until the MUI language change
                // has finished.
                while (MuiManagement.IsSetMuiLanguageRunning())
                {
                    Thread.Sleep(500);
                }

                IsRestarting = true;
                // The restart runs on a thread-pool thread so the caller is not blocked.
                // RunRestartComputer catches everything, because an unhandled exception on a pool
                // thread ends the process.
                ThreadPool.QueueUserWorkItem(RunRestartComputer);
            }
            else
            {
                // Answering No makes selection available again.
                IsSelectionStarted = false;
            }

            return true;
        }

        private void RunRestartComputer(object state)
        {
            try
            {
                UILoger.Log("Run Restart Computer");
                restoreHandler.RestartComputer();
            }
            catch (Exception e)
            {
                UILoger.Log("An error occured during restart Computer " + e.Message + "stack" + e.StackTrace, LogLevelEnum.Error);
            }
        }
    }
}
