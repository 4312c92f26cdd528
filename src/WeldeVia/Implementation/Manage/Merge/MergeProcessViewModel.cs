/*
 * Runs the merge-then-index sequence that the view shows as two ProcessInfo steps. The constructor
 * locks the UI, marks step one in progress and asks a LocalBackupHandler for the repository.
 * GetFsbLocationDone then either reports a missing repository or fewer than three FSB images and
 * returns to the merge main view, or starts the merge on a BackgroundWorker. MergeSystemBackup
 * reports progress through MergeUpdatePosition and its result through MergeFinish, which stores it
 * in mergeErrorCode for the completion handler. On success the merge date is recorded and indexing
 * runs on a second BackgroundWorker whose result is passed the same way through
 * indexationErrorCode. Each outcome handled here ends with a message box whose callback navigates
 * to the merge main view or the home view.
 */
namespace WeldeVia.Implementation.Manage.Merge
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Input;
    using STUIComponents.Indexer;
    using STUIComponents.SystemBackup;
    using STUICore.Backup.SystemBackup;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.TaskBar;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Manage.Merge;
    using RegistryHelper = STUICore.Core.RegistryHelper;

    public class MergeProcessViewModel : ViewModelBase
    {
        #region Fields
        private LocalBackupHandler localBackupHandler;
        private MergeSystemBackup mergeSystemBackup;
        /// <summary>
        /// Mirrored into the taskbar ProgressValue by the MergeProgression setter; it serves both
        /// the merge phase and the indexing phase.
        /// </summary>
        private int mergeProgression;
        private ObservableCollection<ProcessInfo> processInfos;
        /// <summary>
        /// Repository drive given by the search result; LaunchMerge passes it to the merge worker.
        /// </summary>
        private BkpDrvInfo fsbLocationDrive;
        /// <summary>
        /// Written by MergeFinish and read by BgwMergeRunWorkerCompleted; if MergeFinish is never
        /// called, it keeps its enum default.
        /// </summary>
        private STUIComponents.SystemBackup.ErrorCode mergeErrorCode;
        /// <summary>
        /// Reset to Error at the start of each indexing run; only an IndexationDone call with
        /// another code turns it into success.
        /// </summary>
        private STUIComponents.Indexer.ErrorCode indexationErrorCode;
        #endregion

        #region Constructor
        public MergeProcessViewModel()
        {
            CancelMergeCommand = new DelegateCommand<object>(CancelMerge, OnCanCancelMerge);
            MergeProgression = 0;
            // Position 0 is the merge step and position 1 the indexing step; the other methods
            // address them by these indexes.
            ProcessInfos = new ObservableCollection<ProcessInfo>
            {
                 new ProcessInfo
                    {
                        Description = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_014"),
                        State = ProcessControlState.NotLaunched
                    },
                   new ProcessInfo
                    {
                        Description = TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_BACK_070"),
                        State = ProcessControlState.NotLaunched
                    }
                 };
            // Step one shows as in progress while the repository is still being located, before
            // any merging starts.
            ProcessInfos[0].State = ProcessControlState.InProgress;
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            // The UI stays locked through the whole process; it is released by UnLockUI in
            // GoToMergeHomePage, in the merge failure branch, or in the indexing completion
            // handler.
            ViewBase.LockUI(false);
            // Creating this view model is enough to start the whole process; there is no separate
            // start command.
            GetFsbLocation();
        }
        #endregion
        #region Properties

        public ICommand CancelMergeCommand { get; private set; }

        public int MergeProgression
        {
            get
            {
                return this.mergeProgression;
            }

            set
            {
                // PropertyChanged is raised and the taskbar updated only on a real change; the
                // value is the raw position reported by the merge or the indexer.
                if (value != this.mergeProgression)
                {
                    this.mergeProgression = value;
                    TaskBarManagerInfoView.GetInstance().ProgressValue = this.mergeProgression;
                    this.OnPropertyChanged("MergeProgression");
                }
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
                // Unlike MergeProgression, this setter raises PropertyChanged on every assignment.
                this.processInfos = value;
                this.OnPropertyChanged("ProcessInfos");
            }
        }

        #endregion

        #region OnCanExecute methods

        /// <summary>
        /// Can Cancel Merge?
        /// </summary>
        /// <param name="o">Unused</param>
        /// <returns>Always</returns>
        private static bool OnCanCancelMerge(object o)
        {
            // Always true, so the cancel button is never disabled.
            return true;
        }
        #endregion

        #region CallBackMethods

        /// <summary>
        /// Closing the message box unlocks the UI, resets the taskbar and shows a fresh
        /// MergeMainViewModel, which immediately starts a new repository search; the box result is
        /// ignored.
        /// </summary>
        private static bool GoToMergeHomePage(MessageBoxResult messageBoxResult)
        {
            ViewBase.UnLockUI();
            TaskBarManagerInfoView.GetInstance().ResetState();
            MergeMainView view = new MergeMainView { VM = new MergeMainViewModel() };
            ViewBase.ChangeSubView(view, true);
            return true;
        }
        /// <summary>
        /// Does not unlock the UI; it is only reached from the indexing completion handler, which
        /// has already called UnLockUI.
        /// </summary>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            Home home = new Home { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(home, true);
            return true;
        }
        #endregion
        #region Commands
        /// <summary>
        /// Cancel Merge Command
        /// </summary>
        private static void CancelMerge(object o)
        {
            // The taskbar shows a paused state while the confirmation box is open.
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Paused;
            ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YesNo, ConfirmCancelation);
        }
        private static bool ConfirmCancelation(MessageBoxResult messageBoxResult)
        {
            // Returns true only for Yes; it changes no state and leaves the merge workers running.
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region Events
        private void GetFsbLocation()
        {
            // The merge object and its callbacks are set up before the search, so they are ready
            // when LaunchMerge runs from the completion callback.
            mergeSystemBackup = new MergeSystemBackup();
            mergeSystemBackup.MergeUpdatePosition = MergeUpdatePosition;
            mergeSystemBackup.MergeFinish = MergeFinish;

            localBackupHandler = new LocalBackupHandler();
            localBackupHandler.GetFsbLocationDoneFunc = GetFsbLocationDone;
            localBackupHandler.GetFsbLocation();
        }

        /// <summary>
        /// On both failure paths step one goes back to NotLaunched and the message callback returns
        /// to the merge main view.
        /// </summary>
        private void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo repoLocationInfo)
        {
            if (!isRepoLocationMissing)
            {
                fsbLocationDrive = repoLocationInfo;
                // With two images the taskbar shows an error, a warning is logged and the method
                // returns without merging; with three or more the taskbar goes to Normal and the
                // merge starts.
                if (STUICore.Backup.SystemBackup.STImageManagement.GetFsbCount() < 3)
                {
                    ProcessInfos[0].State = ProcessControlState.NotLaunched;
                    TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
                    STUICore.Logging.UILoger.Log("Not enough FSB to perform merge", STUICore.Logging.LogLevelEnum.Warning);
                    ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_013"), MessageBoxButton.OK, GoToMergeHomePage);
                    return;
                }
                TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                LaunchMerge();
            }
            else
            {
                ProcessInfos[0].State = ProcessControlState.NotLaunched;
                STUICore.Logging.UILoger.Log("Repo location is missing", STUICore.Logging.LogLevelEnum.Warning);
                // A missing repository ends the taskbar in a failed state through EndState(false),
                // while the too-few-images case sets the Error progress state directly.
                TaskBarManagerInfoView.GetInstance().EndState(false);
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_MER_017"), MessageBoxButton.OK, GoToMergeHomePage);
            }
        }
        private void LaunchMerge()
        {
            STUICore.Logging.UILoger.Log("Starting Merge process");
            BackgroundWorker bgwMerge = new BackgroundWorker();
            bgwMerge.DoWork += BgwMergeDoWork;
            bgwMerge.RunWorkerCompleted += BgwMergeRunWorkerCompleted;
            // The drive is passed as the worker argument; if it is null, the type check in
            // BgwMergeDoWork fails and no merge is run.
            bgwMerge.RunWorkerAsync(fsbLocationDrive);
        }

        private void BgwMergeDoWork(object sender, DoWorkEventArgs e)
        {
            if (e.Argument is BkpDrvInfo)
            {
                // Progress and the final code come back through MergeUpdatePosition and
                // MergeFinish, which were wired in GetFsbLocation.
                mergeSystemBackup.MergeAllRecoveryPoint(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_MER_013"), e.Argument as BkpDrvInfo);
            }
        }

        private void BgwMergeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The outcome is taken only from mergeErrorCode; the Error and Result of the
            // completion arguments are not read.
            if (mergeErrorCode == STUIComponents.SystemBackup.ErrorCode.Success)
            {
                ProcessInfos[0].State = ProcessControlState.Completed;
                // Records the current local time as the last merge date, only after a successful
                // merge.
                STUICore.Backup.SystemBackup.UserCfgTool.UpdateLastMergeDate(DateTime.Now);
                TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                // Indexing starts only when the merge succeeded.
                StartIndexing();
            }
            else
            {
                ViewBase.UnLockUI();
                TaskBarManagerInfoView.GetInstance().EndState(false);
                ProcessInfos[0].State = ProcessControlState.NotLaunched;
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_MER_009"), MessageBoxButton.OK, GoToMergeHomePage);
            }
        }
        #endregion

        #region MergeEvents
        private void MergeUpdatePosition(int position)
        {
            // The merger and the indexer call this from worker threads, so the property update is
            // marshalled synchronously onto the UI dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate
            {
                MergeProgression = position;
            }
                                                        );
        }

        private void MergeFinish(STUIComponents.SystemBackup.ErrorCode errorCode)
        {
            STUICore.Logging.UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Merge ended: {0}", errorCode));
            // The result is only stored here; BgwMergeRunWorkerCompleted acts on it after the
            // worker ends.
            mergeErrorCode = errorCode;
        }

        #endregion

        #region Indexation
        private void StartIndexing()
        {
            TaskBarManagerInfoView.GetInstance().ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            STUICore.Logging.UILoger.Log("Enter StartIndexing");
            // Progress restarts at zero because the indexer reports through the same
            // MergeUpdatePosition and MergeProgression as the merge did.
            MergeProgression = 0;
            ProcessInfos[1].State = ProcessControlState.InProgress;

            BackgroundWorker bgwIndexer = new BackgroundWorker();
            bgwIndexer.DoWork += BgwIndexerDoWork;
            bgwIndexer.RunWorkerCompleted += BgwIndexerRunWorkerCompleted;
            bgwIndexer.RunWorkerAsync();
        }

        private void BgwIndexerDoWork(object sender, DoWorkEventArgs e)
        {
            // Preset to Error, so a thrown exception or a run that never calls IndexationDone is
            // reported as a failure.
            indexationErrorCode = STUIComponents.Indexer.ErrorCode.Error;
            try
            {
                IndexerHandler indexerHandler = new IndexerHandler();
                indexerHandler.IndexingProgressHandler = MergeUpdatePosition;
                indexerHandler.IndexingDoneHandler = IndexationDone;

                STUICore.Logging.UILoger.Log("Start IndexFullSystemBackup");
                indexerHandler.MergeFullSystemBackup();
            }
            catch (Exception exception)
            {
                STUICore.Logging.UILoger.Log(
                    string.Format(CultureInfo.InvariantCulture, "Error while  launching IndexFullSystemBackup: {0} Stack {1}",
                        exception.Message, exception.StackTrace), STUICore.Logging.LogLevelEnum.Error);
                STUICore.Logging.UILoger.Log(exception.StackTrace);
            }
        }

        private void BgwIndexerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            STUICore.Logging.UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Indexation Done: {0}", indexationErrorCode));
            ViewBase.UnLockUI();
            // Step two shows as Completed in both branches; failure shows only through the taskbar
            // EndState(false) and the error message.
            ProcessInfos[1].State = ProcessControlState.Completed;
            if (indexationErrorCode.Equals(STUIComponents.Indexer.ErrorCode.Error))
            {
                TaskBarManagerInfoView.GetInstance().EndState(false);
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_ERR_003"), MessageBoxButton.OK, GoToHomePage);
            }
            else
            {
                TaskBarManagerInfoView.GetInstance().EndState(true);
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_MER_008"), MessageBoxButton.OK, GoToHomePage);
            }
        }

        private void IndexationDone(STUIComponents.Indexer.ErrorCode errorCode)
        {
            STUICore.Logging.UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Indexation Done: {0}", errorCode));
            // Overwrites the preset Error code that BgwIndexerRunWorkerCompleted reads.
            indexationErrorCode = errorCode;
        }
        #endregion
    }
}
