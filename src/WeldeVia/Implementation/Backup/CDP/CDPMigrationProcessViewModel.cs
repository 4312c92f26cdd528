namespace WeldeVia.Implementation.Backup.CDP
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Threading;
    using global::System.Collections.ObjectModel;
    using global::System.Windows.Input;
    using global::System.Windows.Shell;

    using TranslateFrmk;

    using STUIComponents.CopyFile;

    using STUICore.Backup.Cdp;
    using STUICore.Core;
    using STUICore.Logging;
    using STUICore.Power;

    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.TaskBar;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;


    /// <summary>
    /// This class represent a Cdp Migration Back Process VM
    /// </summary>
    public class CDPMigrationProcessViewModel : ViewModelBase
    {
        /// <summary>
        /// The d back to view.
        /// </summary>
        private readonly Type typeBackToView;

        /// <summary>
        /// The current profile.
        /// </summary>
        private readonly CDPProfileInfo currentProfile;

        /// <summary>
        /// The progression.
        /// </summary>
        private int progression;

        /// <summary>
        /// The file progression.
        /// </summary>
        private int fileProgression;

        /// <summary>
        /// The is cancelation allowed.
        /// </summary>
        private bool isCancelationAllowed;

        /// <summary>
        /// The process infos.
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;

        /// <summary>
        /// The oldTargetDir
        /// </summary>
        private readonly string oldTargetDir = string.Empty;

        /// <summary>
        /// The bgw create backup.
        /// </summary>
        private BackgroundWorker bgwCreateMigration;

        /// <summary>
        /// The copy file handler.
        /// </summary>
        private CopyFileHandler copyFileHandler;

        /// <summary>
        /// The list of all file to copy
        /// </summary>
        private List<string> listFileToCopy;

        /// <summary>
        /// The list of all file to cleanup
        /// </summary>
        private List<string> listFileToCleanup;

        /// <summary>
        /// The previous progression value.
        /// </summary>
        private int previousProgressionValue;

        /// <summary>
        /// The previous current file.
        /// </summary>
        private string previousCurrentFile = string.Empty;

        /// <summary>
        /// The previous file progression value.
        /// </summary>
        private int previousFileProgressionValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="CDPMigrationProcessViewModel"/> class.
        /// </summary>
        /// <param name="profile">
        /// The profile.</param>
        /// <param name="oldPath">
        /// The old path
        /// </param>
        /// <param name="typeOfCaller">
        /// The type of caller.
        /// </param>
        public CDPMigrationProcessViewModel(CDPProfileInfo profile, string oldPath, Type typeOfCaller) : this(profile, oldPath)
        {
            UILoger.Log("CDPMigrationProcessViewModel 1 par", LogLevelEnum.FATAL);
            this.typeBackToView = typeOfCaller;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CDPMigrationProcessViewModel"/> class.
        /// </summary>
        /// <param name="profile">
        /// The profile.
        /// </param>  
        /// <param name="oldPath">
        /// The old path
        /// </param>
        public CDPMigrationProcessViewModel(CDPProfileInfo profile, string oldPath)
        {
            UILoger.Log("CDPMigrationProcessViewModel", LogLevelEnum.FATAL);
            this.typeBackToView = null;
            this.currentProfile = profile;
            this.oldTargetDir = oldPath;
            this.InitComponent();
        }

        #region Public Properties

        /// <summary>
        /// Gets Cancel Creation Command.
        /// </summary>
        public ICommand CancelCreationCommand { get; private set; }

        /// <summary>
        /// Gets or sets Progression.
        /// </summary>
        public int Progression
        {
            get
            {
                return progression;
            }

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

        /// <summary>
        /// Gets or sets FileProgression. The fileprogression property is useless we keep the Progression to be sure nothing is broken
        /// </summary>
        public int FileProgression
        {
            get
            {
                return fileProgression;
            }

            set
            {
                if (fileProgression != value)
                {
                    fileProgression = value;

                    OnPropertyChanged("FileProgression");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Is Cancelation Allowed.
        /// </summary>
        public bool IsCancelationAllowed
        {
            get
            {
                return isCancelationAllowed;
            }

            set
            {
                if (isCancelationAllowed != value)
                {
                    isCancelationAllowed = value;
                    OnPropertyChanged("IsCancelationAllowed");
                }
            }
        }

        /// <summary>
        /// Gets or sets Process Infos.
        /// </summary>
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

        #endregion

        #region Commands

        /// <summary>
        /// The on can cancel backup creation.
        /// </summary>
        /// <param name="o">
        /// The o
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanCancelBackupCreation(object o)
        {
            return true;
        }

        /// <summary>
        /// The open back.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OpenBack(MessageBoxResult result)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            var cdpMainView = new STUIViews.Backup.CDP.CDPMainView();
            cdpMainView.VM = new CDPMainViewModel();
            ViewBase.ChangeSubView(cdpMainView);

            return true;
        }

        #endregion

        /// <summary>
        /// Init Components.
        /// </summary>
        private void InitComponent()
        {
            this.Progression = 0;
            this.IsCancelationAllowed = false;

            this.CancelCreationCommand = new DelegateCommand<object>(
                o => this.CancelBackupCreation(o), OnCanCancelBackupCreation);

            this.listFileToCopy = new List<string>()
            {
                "localDB.db",
                "localDB.db-shm",
                "localDB.db-wal",
                "dataDB.db",
                "dataDB.db-shm",
                "dataDB.db-wal"
            };

            this.listFileToCleanup = new List<string>()
            {
                "localDB.db",
                "localDB.db-shm",
                "localDB.db-wal",
                "dataDB.db",
                "dataDB.db-shm",
                "dataDB.db-wal"
            };

            this.ProcessInfos = new ObservableCollection<ProcessInfo>()
                             {
                                 new ProcessInfo() { Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_042"), State = ProcessControlState.NotStarted },
                                 new ProcessInfo() { DescriptionEx = GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"), Description = GenericTranslateManager.Instance.getValueByKey("IDS_CDP_014"), State = ProcessControlState.NotStarted }
                             };
            this.ProcessInfos[0].State = ProcessControlState.Running;

            TaskBarManagerInfoView.GetInstance().Description = this.ProcessInfos[0].Description;
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

            this.copyFileHandler = new CopyFileHandler();
            this.copyFileHandler.NotifyOverallProgress = this.OverallProgressionReport;
            this.copyFileHandler.NotifyFileProgress = this.ProgressionReport;
            this.copyFileHandler.NotifyCopyEnd = this.CopyEndReport;

            // lock ui substitution
            ViewBase.LockUI(acceptTabNavigation: false);

            // set continuous power
            PowerNativeMethods.SetContinuousPower();
            UILoger.Log("After lock ui and set continious power", LogLevelEnum.DEBUG);

            this.bgwCreateMigration = new BackgroundWorker();
            this.bgwCreateMigration.DoWork += this.BgwCreateMigrationDoWork;
            this.bgwCreateMigration.RunWorkerCompleted += (s, args) =>
            {
                if (args.Error != null)
                {
                    UILoger.Log("Migration CDP failed: " + args.Error.Message, LogLevelEnum.ERROR);
                    this.CopyEndReport(CopyErrorCode.CopyCancelled);
                }
            };
            this.bgwCreateMigration.WorkerSupportsCancellation = true;
            this.bgwCreateMigration.RunWorkerAsync();
        }

        /// <summary>
        /// The bgw create backup do work.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwCreateMigrationDoWork(object sender, DoWorkEventArgs e)
        {
            if (this.currentProfile != null && !string.IsNullOrEmpty(this.oldTargetDir))
            {
                string newRootPath = Path.GetPathRoot(currentProfile.DestinationFolder);
                string oldRootPath = Path.GetPathRoot(oldTargetDir);

                if (!string.IsNullOrEmpty(newRootPath) && !string.IsNullOrEmpty(oldRootPath))
                {
                    DriveInfo newTargetInfo = new DriveInfo(newRootPath);
                    DriveInfo oldTargetInfo = new DriveInfo(oldRootPath);

                    if (newTargetInfo.IsReady && oldTargetInfo.IsReady)
                    {
                        // Compute Totalsize required
                        var totalSize = this.copyFileHandler.GetTotalSize(listFileToCopy, oldTargetDir);

                        // check pre requisite as source target exist and provide enough space to copy data
                        if (newTargetInfo.IsReady)
                        {
                            long TwoPercentFreeSpace = newTargetInfo.TotalFreeSpace * 5 / 100;

                            if (totalSize + TwoPercentFreeSpace < newTargetInfo.TotalFreeSpace)
                            {

                                // Stop CDP service to relaunch Migration
                                if (UpdateService(false))
                                {
                                    // Set status of process to avoid LockUi in progress
                                    this.ProcessInfos[0].State = ProcessControlState.Completed;

                                    TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;

                                    this.ProcessInfos[1].State = ProcessControlState.Running;

                                    // Cleanup all file to Copy
                                    this.copyFileHandler.Cleanup(this.listFileToCleanup, currentProfile.DestinationFolder);

                                    // Launch migration
                                    UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "Launch Migration  Source: '{0}' Target: '{1}'", this.oldTargetDir, this.currentProfile.DestinationFolder);

                                    this.copyFileHandler.StartCopy(listFileToCopy, this.currentProfile.DestinationFolder, this.oldTargetDir);
                                }
                                else
                                {
                                    CopyEndReport(CopyErrorCode.CopyCancelled);
                                }
                            }
                            else
                            {
                                CopyEndReport(CopyErrorCode.TargetOutOfSpace);
                            }
                        }
                        else
                        {
                            CopyEndReport(CopyErrorCode.SourceNotExist);
                        }
                    }
                    else
                    {
                        CopyEndReport(CopyErrorCode.SourceNotExist);
                    }
                }
                else
                {
                    CopyEndReport(CopyErrorCode.CopyCancelled);
                }
            }
        }

        /// <summary>
        /// The copy end report.
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        private void CopyEndReport(CopyErrorCode errorCode)
        {

            this.Progression = 99;
            this.FileProgression = 99;

            var errMsg = "IDS_CDP_012";
            VolumeDataEx targetVolumeData;

            switch (errorCode)
            {
                case CopyErrorCode.CopyCompleted:
                    this.copyFileHandler.Cleanup(this.listFileToCleanup, this.oldTargetDir);
                    this.ProcessInfos[0].State = ProcessControlState.Completed;
                    this.ProcessInfos[1].State = ProcessControlState.Completed;

                    CDPProfileManagement.SaveProfileInfo(this.currentProfile);

                    try
                    {
                        if (Directory.Exists(currentProfile.DestinationFolder))
                        {
                            targetVolumeData = new VolumeDataEx();
                            targetVolumeData.Initialize(Path.GetPathRoot(currentProfile.DestinationFolder));

                            RegistryHelper.WriteInRegistryDataSafe("CDPTargetMediaEx", targetVolumeData.VolumeSN.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            UILoger.Log("Unable to get Volume Information ! target is not available : " + this.currentProfile.DestinationFolder, LogLevelEnum.WARN);
                        }
                    }
                    catch (Exception exc)
                    {
                        UILoger.Log("Unable to get Volume Information ! " + exc.Message, LogLevelEnum.ERROR);
                    }

                    errMsg = "IDS_CDP_013";
                    TaskBarManagerInfoView.GetInstance().EndState(true);
                    break;
                case CopyErrorCode.SourceNotExist:
                    errMsg = "IDS_CDP_016";

                    this.ProcessInfos[0].State = ProcessControlState.NotStarted;
                    this.ProcessInfos[1].State = ProcessControlState.NotStarted;
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    break;
                case CopyErrorCode.TargetOutOfSpace:
                    errMsg = "IDS_CDP_015";
                    this.ProcessInfos[0].State = ProcessControlState.NotStarted;
                    this.ProcessInfos[1].State = ProcessControlState.NotStarted;
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    break;
                default:
                    this.ProcessInfos[0].State = ProcessControlState.NotStarted;
                    this.ProcessInfos[1].State = ProcessControlState.NotStarted;
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    break;
            }

            // Restart CDP service
            UpdateService(true);

            this.Progression = 100;
            this.FileProgression = 100;

            this.MainDispatcher.Invoke((Action)(() =>
            {
                // unLockUi
                ViewBase.UnLockUI();


                // restore power settings
                PowerNativeMethods.RestorePowerState();

                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey(errMsg), MessageBoxButton.OK, OpenBack);
            }));
        }

        /// <summary>
        /// The overall progression report.
        /// </summary>
        /// <param name="progressionValue">
        /// The progression value.
        /// </param>
        private void OverallProgressionReport(int progressionValue)
        {
            if (this.previousProgressionValue != progressionValue)
            {
                this.previousProgressionValue = progressionValue;
                UILoger.Log("Migration CDP overall " + progressionValue.ToString(CultureInfo.InvariantCulture), LogLevelEnum.DEBUG);
            }

            this.Progression = progressionValue;
        }

        /// <summary>
        /// The progression report.
        /// </summary>
        /// <param name="progressionValue">
        /// The progression value.
        /// </param>
        /// <param name="currentFile">
        /// The current file.
        /// </param>
        private void ProgressionReport(int progressionValue, string currentFile)
        {
            if (this.previousFileProgressionValue != progressionValue || string.Compare(currentFile, this.previousCurrentFile, StringComparison.OrdinalIgnoreCase) != 0)
            {
                this.previousFileProgressionValue = progressionValue;
                this.previousCurrentFile = currentFile;
                UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "Migration CDP File {0} {1}%", currentFile, progressionValue);
            }

            this.FileProgression = progressionValue;
            processInfos[1].CurrentFile = currentFile;
        }

        /// <summary>
        /// The cancel backup creation.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void CancelBackupCreation(object o)
        {
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YesNo, this.ConfirmCancellationCallback);
        }

        /// <summary>
        /// The confirm cancellation callback.
        /// </summary>
        /// <param name="messageBoxResult">
        /// The message box result.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes && this.copyFileHandler != null)
            {
                this.copyFileHandler.CancelCopy();
            }

            return false;
        }


        /// <summary>
        /// The update service.
        /// </summary>
        /// <param name="startService">
        /// The start service.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool UpdateService(bool startService)
        {
            var retVal = true;
            var attempts = 0;

            var cdpInstallPath = RegistryHelper.ReadInRegistryDataSafe("LocalCDPAppPath");

            // Create CDPBbackup Manager to stop starts CDPBAckupServices
            STCDPIndexManagement.CDPBackupServiceManager cdpSrvManager = new STCDPIndexManagement.CDPBackupServiceManager();
            STCommonData.Context.WorkContext.Instance.ContextSettings["CDPBackupServiceExePath"] = Path.Combine(cdpInstallPath, "CDPControler.exe");
            // stop || start the service
            if (!startService)
            {
                STUICore.Logging.UILoger.Log("Stop service", LogLevelEnum.DEBUG);
                // Stop it, trying for 30 seconds at most
                while (cdpSrvManager.ServiceState == STCDPIndexManagement.enumCDPBackupServiceState.ServiceRunning && attempts++ < 30)
                {
                    cdpSrvManager.StopService();
                    global::System.Threading.Thread.Sleep(1000);
                }

                retVal = cdpSrvManager.ServiceState == STCDPIndexManagement.enumCDPBackupServiceState.ServiceStopped;
            }
            else
            {
                STUICore.Logging.UILoger.Log("Start service", LogLevelEnum.DEBUG);
                // start it, trying for 30 seconds at most
                while (cdpSrvManager.ServiceState != STCDPIndexManagement.enumCDPBackupServiceState.ServiceRunning && attempts++ < 30)
                {
                    cdpSrvManager.StartService();
                    global::System.Threading.Thread.Sleep(1000);
                }

                retVal = cdpSrvManager.ServiceState == STCDPIndexManagement.enumCDPBackupServiceState.ServiceRunning;
            }

            return retVal;
        }
    }
}
