/*
 * Locates the backup repository for the first merge screen and, once enough full system backup
 * (FSB) images are found, lets the user move on to the merge itself. The constructor subscribes to
 * the singleton device helper's insertion events and starts an STA thread that asks a
 * LocalBackupHandler to locate the repository. Each insertion event starts another such thread.
 * The handler reports back through GetFsbLocationDone, which clears IsDetecting. If a location was
 * found and at least three FSB images exist, it stores that location in the shared
 * ApplicationEnvironment and sets IsDeletionAllowed; otherwise it shows a message. CancelAction
 * and OpenProcessPage both call ClearEvent, so later insertions no longer start searches from this
 * instance.
 */
namespace WeldeVia.Implementation.Manage.Merge
{
    using System.Threading;
    using System.Windows.Input;
    using STUIComponents.SystemBackup;
    using STUICore.Backup.SystemBackup;
    using STUICore.Core;
    using STUIMvvmCommon.ViewModel;
    using STUIViews.Manage.Merge;

    public class MergeMainViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Created once in the constructor and shared by every detection thread; its completion
        /// callback is GetFsbLocationDone.
        /// </summary>
        private readonly LocalBackupHandler localBackupHandler;
        /// <summary>
        /// Becomes true only after a search that found the repository and at least three FSB
        /// images; nothing here sets it back to false.
        /// </summary>
        private bool isDeletionAllowed;
        /// <summary>
        /// True while a search is running; ThreadStart sets it and GetFsbLocationDone clears it.
        /// </summary>
        private bool isDetecting;
        #endregion
        #region Threads
        /// <summary>
        /// Holds only the most recently started detection thread, because each insertion event
        /// overwrites it, so CancelAction can interrupt only that one.
        /// </summary>
        private Thread thLaunchProcess;
        #endregion

        #region Constructor

        public MergeMainViewModel()
        {
            // OnCanOpenProcessPage always returns true, so the command is never disabled.
            OpenProcessPageCommand = new DelegateCommand<object>(OpenProcessPage, OnCanOpenProcessPage);
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += SystemDeviceHelperOpticalMediaDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
            // External drive insertions share the optical drive handler, because both events carry
            // DeviceDetectionEventArgs, so either kind of drive restarts the search.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;

            localBackupHandler = new LocalBackupHandler();
            // The callback is wired before the first thread starts, so the first search's result
            // reaches GetFsbLocationDone.
            localBackupHandler.GetFsbLocationDoneFunc = GetFsbLocationDone;

            // The search runs on its own STA thread, so the constructor returns without waiting
            // for the repository lookup.
            thLaunchProcess = new Thread(ThreadStart) { ApartmentState = ApartmentState.STA };
            thLaunchProcess.Start();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Open Process Page Command 
        /// </summary>
        public ICommand OpenProcessPageCommand { get; private set; }

        /// <summary>
        ///  Deletion allowed Property. 
        /// </summary>
        public bool IsDeletionAllowed
        {
            get
            {
                return isDeletionAllowed;
            }

            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (value != isDeletionAllowed)
                {
                    isDeletionAllowed = value;
                    OnPropertyChanged("IsDeletionAllowed");
                }
            }
        }

        /// <summary>
        /// Detecting  Property. 
        /// </summary>
        public bool IsDetecting
        {
            get
            {
                return isDetecting;
            }

            set
            {
                // PropertyChanged is raised only on a real change; ThreadStart sets this from the
                // worker thread, so the notification comes from that thread.
                if (value != isDetecting)
                {
                    isDetecting = value;
                    OnPropertyChanged("IsDetecting");
                }
            }
        }

        #endregion

        #region Methods

        public override void ClearEvent()
        {
            // Removes exactly the three subscriptions made in the constructor; the external drive
            // event is removed with the same optical drive handler it was added with.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= SystemDeviceHelperOpticalMediaDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
        }

        public override void CancelAction()
        {
            STUICore.Logging.UILoger.Log("Action Canceled");
            base.CancelAction();
            ClearEvent();
            if (thLaunchProcess != null)
            {
                // Thread.Interrupt throws ThreadInterruptedException in the worker only when it
                // is, or next becomes, blocked in a wait, sleep or join; a running search is not
                // stopped otherwise.
                thLaunchProcess.Interrupt();
                // Clearing the field makes a repeated CancelAction skip the interrupt.
                thLaunchProcess = null;
            }
        }

        #endregion

        #region Threads

        private void ThreadStart()
        {
            IsDetecting = true;
            if (localBackupHandler != null)
            {
                // The result is not returned here; it comes back through GetFsbLocationDone, which
                // was assigned in the constructor.
                localBackupHandler.GetFsbLocation();
            }
        }
        #endregion

        #region OnCanExecute methods

        /// <summary>
        /// Can OpenProcessPage
        /// </summary>
        /// <param name="o">Unused</param>
        /// <returns>Always</returns>
        private static bool OnCanOpenProcessPage(object o)
        {
            return true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// OpenProcessPage Command
        /// </summary>
        /// <param name="o">Unused</param>
        private void OpenProcessPage(object o)
        {
            // Detaches the device handlers first, so this screen stops starting searches once it
            // is replaced.
            ClearEvent();
            // The new MergeProcessViewModel starts its own repository search and merge from its
            // constructor.
            MergeProcessView view = new MergeProcessView { VM = new MergeProcessViewModel() };
            STUIMvvmCommon.View.ViewBase.ChangeSubView(view, true);
        }

        #endregion

        #region Events

        /// <summary>
        /// System Device Helper Optical Media Detection Event
        /// </summary>
        /// <param name="sender">optical media detection event</param>
        /// <param name="args">optical media detection event args</param>
        private void SystemDeviceHelperOpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs args)
        {
            STUICore.Logging.UILoger.Log("Media Detected");
            // Only an insertion starts a new search thread; a removal is only logged.
            if (args.DeviceEventType == DeviceEventType.Insert)
            {
                STUICore.Logging.UILoger.Log("Media insert");
                thLaunchProcess = new Thread(ThreadStart) { ApartmentState = ApartmentState.STA };
                thLaunchProcess.Start();
            }
        }

        /// <summary>
        /// System Device Helper Optical Drive Detection Event
        /// </summary>
        /// <param name="sender">Optical drive detection event</param>
        /// <param name="args">Optical drive detection event args</param>
        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            STUICore.Logging.UILoger.Log("Media Detected");
            // IsCancelAction comes from the base class; once it is set, insertions are logged but
            // start no search.
            if (!IsCancelAction && args.DeviceEventType == DeviceEventType.Insert)
            {
                STUICore.Logging.UILoger.Log("Media insert");
                thLaunchProcess = new Thread(ThreadStart) { ApartmentState = ApartmentState.STA };
                thLaunchProcess.Start();
            }
        }

        /// <summary>
        ///  Get Fsb Location Done
        /// </summary>
        /// <param name="isRepoLocationMissing">Repo location Missing</param>
        /// <param name="repoLocationInfo">Repo location Info</param>
        private void GetFsbLocationDone(bool isRepoLocationMissing, DrvInfo repoLocationInfo)
        {
            // A result that arrives after a cancel is ignored entirely, and IsDetecting is left as
            // it is.
            if (!IsCancelAction)
            {
                IsDetecting = false;
                // When the repository is missing, no message is shown and IsDeletionAllowed keeps
                // its value.
                if (!isRepoLocationMissing)
                {
                    // With two images the code logs a warning and shows a message, and deletion
                    // stays disallowed; with three or more, the location is stored and deletion is
                    // allowed.
                    if (STImageManagement.GetFsbCount() < 3)
                    {
                        STUICore.Logging.UILoger.Log("No FSB to perform archiving", STUICore.Logging.LogLevelEnum.Warning);
                        // This callback runs on the detection thread, so the message box is
                        // marshalled to the UI dispatcher; the null callback means closing it
                        // triggers nothing.
                        System.Windows.Application.Current.Dispatcher.Invoke((System.Action)(() => ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_013"), STUIMvvmCommon.Service.MessageBoxButton.OK, null)), new object[0]);
                    }
                    else
                    {
                        // The as cast yields null when repoLocationInfo is not a BkpDrvInfo, and
                        // FsbLocation is then set to null.
                        ApplicationEnvironment.GetInstance().FsbLocation = repoLocationInfo as BkpDrvInfo;
                        IsDeletionAllowed = true;
                    }
                }
            }
        }
        #endregion
    }
}
