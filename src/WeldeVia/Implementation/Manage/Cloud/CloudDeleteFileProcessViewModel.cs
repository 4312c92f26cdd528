using STCommonData.BackupManagement;
using STOLIndexManagement;
using STUICore.Backup.Cloud;
using STUICore.Logging;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Backup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using TranslateFrmk;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.TaskBar;
using WeldeVia.Implementation.Manage;
using System.Threading;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace WeldeVia.Implementation.Manage.Cloud
{
    /// <summary>
    /// CloudDeleteFileProcessViewModel class
    /// </summary>
    public class CloudDeleteFileProcessViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Contains the progression in percent of the file recovery
        /// </summary>
        private int progression;

        /// <summary>
        /// Visibility of the Spinner control
        /// </summary>
        private Visibility deleteSpinnerVisibility = Visibility.Collapsed;

        /// <summary>
        /// Progress of the cloud file recovery
        /// </summary>
        private float onlineFileRestoreProgress;

        /// <summary>
        /// Notification of the cloud file recovery
        /// </summary>
        private string onlineFileRestoreNotification = string.Empty;

        /// <summary>
        /// Cloud restore Cancellation indicator
        /// </summary>
        private bool isCancelationAllowed;

        /// <summary>
        /// List of file to be deleted from the cloud 
        /// </summary>
        private readonly List<object> targetDeleteFileList;

        /// <summary>
        /// List of file and folder that have rasie an erro while deleting
        /// </summary>
        private List<object> resultErrorDeleteFileList;

        /// <summary>
        /// Flag to turn the source file choice
        /// </summary>
        private bool doKeepFileQuestion;

        /// <summary>
        /// Tag code to indicate the final state of the deleting process
        /// </summary>
        private DeleteReasonCodeError resultErrorCode;

        #endregion

        #region Contructors and destructors

        /// <summary>
        /// delete contructor 
        /// </summary>
        /// <param name="deleteFileList">list of file and folder to delete from the cloud</param>
        public CloudDeleteFileProcessViewModel(List<object> deleteFileList)
        {
            // Lock user interface
            ViewBase.LockUI(false);

            // Init Memeber
            this.targetDeleteFileList = deleteFileList;
            // The setter also pushes the value to the taskbar progress, so starting at zero clears
            // whatever value the taskbar singleton was still showing.
            this.Progression = 0;
            this.IsCancelationAllowed = false;
           
            // Init Command
            CancelCreationCommand = new DelegateCommand<object>(this.CancelRestore);
            // OpenBack is static and keeps no reference to this view model; it builds a new home
            // view and view model on every call.
            OpenBackCommand = new DelegateCommand<object>(OpenBack);

            // Init process information
            this.ProcessInfos = new List<ProcessInfo>
            {
                new ProcessInfo
                {
                    // Both texts are looked up once here. ProcessInfos holds exactly one entry,
                    // and every later access uses index 0.
                    Description = GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_042"),
                    DescriptionEx = GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_044"),
                    State = ProcessControlState.Waiting
                }
            };

            // Create Background Worker
            BackgroundWorker createEncryptedFSWorker = new BackgroundWorker();
            // Both handlers are attached before RunWorkerAsync, so the completion handler, which
            // unlocks the UI locked above, cannot be missed.
            createEncryptedFSWorker.DoWork += this.BgDeleteFileListDoWork;
            createEncryptedFSWorker.RunWorkerCompleted += this.BgDeleteFileListRunWorkerCompleted;
            createEncryptedFSWorker.WorkerSupportsCancellation = true;
            // The delete starts as soon as the view model is created. The UI stays locked until
            // BgDeleteFileListRunWorkerCompleted calls UnLockUI.
            createEncryptedFSWorker.RunWorkerAsync();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the progression of the recovery process
        /// </summary>
        public int Progression
        {
            get
            {
                return this.progression;
            }

            set
            {
                this.progression = value;
                // Every change is mirrored to the taskbar singleton as well as raised for the
                // bound property.
                TaskBarManagerInfoView.GetInstance().ProgressValue = this.progression;
                this.OnPropertyChanged("Progression");
            }
        }

        /// <summary>
        /// Gets or sets the Visibility of the Spinner control
        /// </summary>
        public Visibility DeleteSpinnerVisibility
        {
            get
            {
                return this.deleteSpinnerVisibility;
            }

            set
            {
                this.deleteSpinnerVisibility = value;
                this.OnPropertyChanged("DeleteSpinnerVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the value of recover cloud progression
        /// </summary>
        public float OnlineFileRestoreProgress
        {
            get
            {
                return this.onlineFileRestoreProgress;
            }

            set
            {
                this.onlineFileRestoreProgress = value;
                this.OnPropertyChanged("OnlineFileRestoreProgress");
            }
        }

        /// <summary>
        /// Gets or sets the value of restore cloud progression sub notification
        /// </summary>
        public string OnlineFileRestoreNotification
        {
            get
            {
                return this.onlineFileRestoreNotification;
            }

            set
            {
                this.onlineFileRestoreNotification = value;
                this.OnPropertyChanged("OnlineFileRestoreNotification");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cancelation is allowed
        /// </summary>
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

        #endregion 

        #region Commands

        /// <summary>
        /// Gets or sets the value of the Cancel Creation Command
        /// </summary>
        public System.Windows.Input.ICommand CancelCreationCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Open Back command.
        /// </summary>
        /// <value>The Open Back command.</value>
        public System.Windows.Input.ICommand OpenBackCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ProcessInfos property.
        /// </summary>
        /// <value>The Process Infos.</value>
        public List<ProcessInfo> ProcessInfos
        {
            get;
            private set;
        }

        #endregion

        #region Commands implementation

        /// <summary>
        /// Go to HomeView in using Command Open Back
        /// </summary>
        /// <param name="o"></param>
        private static void OpenBack(object o)
        {
            Home homeView = new Home();
            HomeViewModel viewModel = new HomeViewModel();
            homeView.VM = viewModel;
            ViewBase.ChangeMainView(homeView, true);
        }

        #endregion

        #region BackGround worker

        /// <summary>
        /// Execute in a Background the Deleting of the target list on cloud storage
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void BgDeleteFileListDoWork(object sender, DoWorkEventArgs e)
        {
            // init UI
            base.MainDispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued to the UI dispatcher because ProcessInfos is bound to the view. The
                    // worker does not wait for this update to run.
                    this.ProcessInfos[0].State = ProcessControlState.Progression;
                    this.ProcessInfos[0].CurrentFile = string.Empty;
                }));

            // Fixed one-second pause before the delete begins, so every run takes at least this
            // long.
            Thread.Sleep(1000);

            // Start Delete
            UILoger.Log("Start Deleting files ", LogLevelEnum.Info);
            if (this.targetDeleteFileList != null && this.targetDeleteFileList.Count > 0)
            {
                OLAccountManager onlineAccountManager = new OLAccountManager();
                // Both handlers are attached before the start call, so a progress or end
                // notification raised during StartDeleteFileAndFolderCollection still reaches this
                // view model. The completion handler reads resultErrorCode and
                // resultErrorDeleteFileList, and OnDeleteEnd is the only place that sets them.
                onlineAccountManager.OnNotifyDeleteFileProgressInfo += this.OnlineAccountManagerOnNotifyDeleteFileProgressInfo;
                onlineAccountManager.OnDeleteEnd += this.OnlineAccountManagerOnDeleteEnd;
                onlineAccountManager.StartDeleteFileAndFolderCollection(this.targetDeleteFileList);
            }
            else
            {
                // A null or empty list never reaches the account manager. Setting e.Cancel makes
                // RunWorkerCompleted see Cancelled = true, and ErrorInList there keeps the generic
                // error text instead of the user-cancel text.
                e.Cancel = true;
                this.resultErrorCode = DeleteReasonCodeError.ErrorInList;
            }
        }

        /// <summary>
        /// Execute at the end of BgDeleteFileListDoWork
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void BgDeleteFileListRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // init UI
            this.ProcessInfos[0].State = ProcessControlState.Completed;
            this.ProcessInfos[0].CurrentFile = string.Empty;
            // Pairs with LockUI in the constructor. Every outcome passes through here, so the UI
            // is unlocked whatever the result.
            ViewBase.UnLockUI();
            this.Progression = 100;
            
            // Default text for any outcome not matched below, including a cancel caused by an
            // invalid list.
            string tmptext = "IDS_ERR_003";
            if (e.Cancelled)
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);

                // Cancelled with any code other than ErrorInList is reported as a user cancel.
                if (this.resultErrorCode != DeleteReasonCodeError.ErrorInList)
                {
                    //"The user canceled the delete operation"
                    tmptext = "IDS_DSFS_OPERATION_CANCELLED";
                }
            }
            else
            {
                // Codes not tested below keep the default text and leave the taskbar end state
                // unset.
                if (this.resultErrorCode == DeleteReasonCodeError.NoError)
                {
                    //Delete succefully completed
                    TaskBarManagerInfoView.GetInstance().EndState(true);
                    tmptext = "IDS_MNGE_046";
                    // The keep-files question is asked after the box closes only when at least one
                    // item was removed from the cloud.
                    this.doKeepFileQuestion = true;
                }
                else if (this.resultErrorCode == DeleteReasonCodeError.ErrorInList)
                {
                    //"One or more critical error, impossible to start delete process
                    tmptext = "IDS_MNGE_047";
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                }
                else if (this.resultErrorCode == DeleteReasonCodeError.ErrorProcess)
                {
                    //"One or more error while proceding delete of some files
                    tmptext = "IDS_MNGE_045";
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    // True when at least one item was deleted. With 5 targets and 2 failures this
                    // is true; with 3 targets and 3 failures it is false.
                    this.doKeepFileQuestion = this.targetDeleteFileList.Count != this.resultErrorDeleteFileList.Count;
                }
                else if (this.resultErrorCode == DeleteReasonCodeError.ErrorNotFound)
                {
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    tmptext = "IDS_ERR_003";
                }
            }

            //Show Delete Ended Box
            ViewModelFactory.ShowMessageBox(
                GenericTranslateManager.Instance.getValueByKey(tmptext),
                MessageBoxButton.Ok, 
                this.GoToHomePage);
        }

        /// <summary>
        /// Done after the delete completion to record the items that failed
        /// </summary>
        /// <param name="errorDeleteList">List of file and folder that might have failed during deletion process</param>
        /// <param name="errorCode">Final state of the deleting process</param>
        private void OnlineAccountManagerOnDeleteEnd(List<object> errorDeleteList, DeleteReasonCodeError errorCode)
        {
            // Stored for BgDeleteFileListRunWorkerCompleted, which picks the final message from
            // it.
            this.resultErrorCode = errorCode;
            this.ProcessInfos[0].CurrentFile = string.Empty;
            // errorDeleteList must not be null. An empty list leaves resultErrorDeleteFileList
            // null, and ConfirmKeepFilesCallback treats that as nothing having failed.
            if (errorDeleteList.Count > 0)
            {
                UILoger.Log("Deleting files and folder error", LogLevelEnum.Error);
                this.resultErrorDeleteFileList = errorDeleteList;
                // Only IFile and IFolder items are logged. Any other item stays in the stored list
                // but is not written to the log.
                foreach (var itemError in errorDeleteList)
                {
                    IFile targetFile;
                    IFolder targetFolder;

                    if (itemError is IFile)
                    {
                        targetFile = itemError as IFile;
                        UILoger.Log("file  : " + targetFile.Name, LogLevelEnum.Error);
                    }
                    else if (itemError is IFolder)
                    {
                        targetFolder = itemError as IFolder;
                        UILoger.Log("folder : " + targetFolder.Name, LogLevelEnum.Error);

                    }
                }
            }
        }

        /// <summary>
        /// Called during a delete process handler that report state of the current delete task
        /// </summary>
        /// <param name="newProgression">New to be set State of the delete</param>
        /// <param name="lastStatusFile">Lasted updated File</param>
        private void OnlineAccountManagerOnNotifyDeleteFileProgressInfo(int newProgression, string lastStatusFile)
        {
            // The setter also updates the taskbar. Values are passed through unchanged, with no
            // clamping to 0..100.
            this.Progression = newProgression;
            this.ProcessInfos[0].CurrentFile = lastStatusFile;
        }

        /// <summary>
        /// Go to Home view after the Message Box has been closed
        /// </summary>
        /// <param name="messageBoxResult">keeping file or not after delete has been completed</param>
        /// <returns>true</returns>
        private bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            // When the second box is shown, this returns false and leaves navigation to
            // ConfirmKeepFilesCallback. Otherwise the taskbar is reset and the home view is shown
            // here.
            if(this.doKeepFileQuestion)
            {
                ViewModelFactory.ShowMessageBox(
                                    GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_138"),
                                    MessageBoxButton.YesNo,
                                    this.ConfirmKeepFilesCallback);
                return false;
            }

            TaskBarManagerInfoView.GetInstance().ResetState();
            Home homeView = new Home();
            HomeViewModel viewModel = new HomeViewModel();
            homeView.VM = viewModel;
            ViewBase.ChangeMainView(homeView, true);
            return true;
        }

        /// <summary>
        /// Method calle dwhen user ask to cancel restore process
        /// </summary>
        /// <param name="o">paramter not used</param>
        private void CancelRestore(object o)
        {
            ViewModelFactory.ShowMessageBox(
                                GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"),
                                MessageBoxButton.YesNo,
                                this.ConfirmCancellationCallback);
        }

        /// <summary>
        /// Function callbacked after the confirm cancellation MessageBox has been closed
        /// </summary>
        /// <param name="messageBoxResult">User's choice : Yes or No</param>
        /// <returns>true</returns>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            // Only Yes changes state; either answer returns true.
            if(messageBoxResult == MessageBoxResult.Yes)
            {
                this.IsCancelationAllowed = false;
            }
            return true;
        }

        /// <summary>
        /// Function callbacked after the confirm Keeping File MessageBox after delete
        /// </summary>
        /// <param name="messageBoxResult">User's choice : Yes or No</param>
        /// <returns>true</returns>
        private bool ConfirmKeepFilesCallback(MessageBoxResult messageBoxResult)
        {
            if(messageBoxResult == MessageBoxResult.Yes)
            {
                // Yes opens the cloud backup view, and the local attribute update below is skipped
                // on that path.
                BackupMainView viewB = new BackupMainView();
                ViewBase.ChangeMainView(viewB, false);
                Implementation.Backup.BackupMainViewModel viewModelB = new Implementation.Backup.BackupMainViewModel(Implementation.Backup.Features.Cloud);
                viewB.VM = viewModelB;
            }
            else
            {
                // Collects the local files and folders matching cloud items that were deleted
                // without error, so their attributes are updated in a single call.
                List<FileSystemInfo> deletedFileAndFolderToSignatureProfileUpdate = new List<FileSystemInfo>();

                // Files in the target list are IFileVersion items, but failures come back as
                // IFile. The filter below therefore compares each version's File against the
                // failed files.
                IEnumerable<IFileVersion> targetFile = this.targetDeleteFileList.OfType<IFileVersion>().Select(o => (IFileVersion)o);
                if (this.resultErrorDeleteFileList != null && this.resultErrorDeleteFileList.Count > 0)
                {
                    IEnumerable<IFile> tmpErrorFileQuery = (this.resultErrorDeleteFileList.OfType<IFile>().Select(o => (IFile)o));
                    // Deferred query: the filter is evaluated when the foreach below enumerates
                    // it, inside the try.
                    targetFile = targetFile.Where(x => !tmpErrorFileQuery.Contains(x.File));
                }
                
                // An exception ends the file loop early but keeps what was already collected.
                // Folders are still processed afterwards.
                try
                {
                    foreach (var newDeleteFile in targetFile)
                    {
                        // The local path is the parent folder's path plus the file name. For
                        // example, "C:\Docs" and "a.txt" give "C:\Docs\a.txt".
                        var targetFileFullPath = Path.Combine(
                           newDeleteFile.File.ParentFolder.FullPath,
                           newDeleteFile.File.Name);

                        // Items no longer on disk are logged and skipped, not passed on.
                        if (File.Exists(targetFileFullPath))
                        {
                            deletedFileAndFolderToSignatureProfileUpdate.Add(new FileInfo(targetFileFullPath));
                        }
                        else
                        {
                            UILoger.Log("File not found : " + newDeleteFile.File.Name, LogLevelEnum.Warn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoger.Log("Unable to update list " + ex.Message, LogLevelEnum.Warn);
                }

                IEnumerable<IFolder> targetFolder = this.targetDeleteFileList.OfType<IFolder>().Select(o => (IFolder)o);
                if (this.resultErrorDeleteFileList != null && this.resultErrorDeleteFileList.Count > 0)
                {
                    IEnumerable<IFolder> tmpErrorFileQuery = (this.resultErrorDeleteFileList.OfType<IFolder>().Select(o => (IFolder)o));
                    // Folders carry no version wrapper, so failed folders are compared as IFolder
                    // values directly.
                    targetFolder = targetFolder.Where(x => !tmpErrorFileQuery.Contains(x));
                }
                
                try
                {
                    foreach (var item in targetFolder)
                    {
                        if (Directory.Exists(item.FullPath))
                        {
                            deletedFileAndFolderToSignatureProfileUpdate.Add(new DirectoryInfo(item.FullPath));
                        }
                        else
                        {
                            UILoger.Log("File not found : " + item.Name, LogLevelEnum.Warn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoger.Log("Unable to update list " + ex.Message, LogLevelEnum.Warn);
                }

                // The attribute update is launched only when at least one local item was found.
                if (deletedFileAndFolderToSignatureProfileUpdate.Count > 0)
                {
                    CloudProfileManagement.LaunchUpdateFileAttribute(deletedFileAndFolderToSignatureProfileUpdate);
                }

                TaskBarManagerInfoView.GetInstance().ResetState();
                Home homeView = new Home();
                HomeViewModel viewModel = new HomeViewModel();
                homeView.VM = viewModel;
                ViewBase.ChangeMainView(homeView, true);
                return true; 
            }
            return true;
        }
        
        #endregion
    }
}
