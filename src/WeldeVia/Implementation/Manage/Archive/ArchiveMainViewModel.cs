/*
 * Drives the archive page. On construction it starts a background STA thread that asks a
 * LocalBackupHandler for the backup repository location. GetFsbLocationDone, which is given to the
 * handler as its GetFsbLocationDoneFunc, stores that location and then either allows image
 * deletion or shows an error message. Connected optical-media, optical-drive and external-drive
 * events start a fresh lookup thread unless the action was cancelled. The subscriptions are on the
 * object returned by SystemEnvironment.GetInstance(), so ClearEvent is what detaches these
 * handlers; OpenProcessPage, CancelAction and the finalizer call it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;
using STUIComponents.SystemBackup;
using STUIMvvmCommon.ViewModel;
using STUIViews.Common.Burning;
using System.Threading;
using STUIViews;
using STUICore.Migration;
using STUIMvvmCommon.View;
using WeldeVia.Implementation.Migration;
using WeldeVia;
using STUIMvvmCommon.Service;
using TranslateFrmk;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace WeldeVia.Implementation.Manage.Archive
{
    public class ArchiveMainViewModel : ViewModelBase
    {
        #region Properties For Commands

        public ICommand OpenProcessPageCommand { get; private set; }

        #endregion

        #region Variables
        /// <summary>
        /// Becomes true only when a repository location is found and at least one image is counted;
        /// after the constructor, nothing in this class sets it back to false.
        /// </summary>
        private bool isDeletionAllowed;
        /// <summary>
        /// True while a lookup is in progress: DoWorkProcess sets it, and GetFsbLocationDone clears
        /// it only when the action has not been cancelled.
        /// </summary>
        private bool isDetecting;

        /// <summary>
        /// Holds the most recent lookup thread; each device-connected event replaces it with a new
        /// one, so CancelAction and the finalizer interrupt only the latest.
        /// </summary>
        private Thread thLaunchProcess;

        private LocalBackupHandler localBackupHandler;

        #endregion

        #region Constructor
        /// <summary>
        /// Repeats the teardown of CancelAction without calling base.CancelAction: unsubscribe,
        /// interrupt the lookup thread and drop the handler.
        /// </summary>
        ~ArchiveMainViewModel()
        {
            ClearEvent();
            if (thLaunchProcess != null)
            {
                // Interrupt does not stop a running thread outright; it raises
                // ThreadInterruptedException in that thread only when it blocks in a wait, sleep
                // or join, or at once if it is already blocked.
                thLaunchProcess.Interrupt();
                thLaunchProcess = null;
            }
            localBackupHandler = null;
        }

        public ArchiveMainViewModel()
        {
            // The can-execute callback always returns true, so this command is never disabled.
            OpenProcessPageCommand = new DelegateCommand<object>(OpenProcessPage, OnCanOpenProcessPage);
            IsDeletionAllowed = false;

            // The optical-drive and external-drive events share one handler because both carry
            // DeviceDetectionEventArgs; a connect on any of the three events restarts detection.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += SystemDeviceHelperOpticalMediaDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;

            // GetFsbLocationDone is the callback given to the handler, and it is how the lookup
            // result reaches this view model.
            localBackupHandler = new LocalBackupHandler
                                                     {
                                                         GetFsbLocationDoneFunc = GetFsbLocationDone
                                                     };

            thLaunchProcess = new Thread(DoWorkProcess);
            // Apartment state can only be set before Start; TrySetApartmentState returns false
            // instead of throwing when it cannot be applied.
            thLaunchProcess.TrySetApartmentState(ApartmentState.STA);
            thLaunchProcess.Start();
        }

        #endregion

        #region View Model Set
        /// <summary>
        /// Permits to remove Image in the mediaA
        /// </summary>
        public bool IsDeletionAllowed
        {
            get
            {
                return isDeletionAllowed;
            }
            set
            {
                if (value != isDeletionAllowed)
                {
                    isDeletionAllowed = value;
                    OnPropertyChanged("IsDeletionAllowed");
                }
            }
        }

        public bool IsDetecting
        {
            get
            {
                return isDetecting;
            }
            set
            {
                if (value != isDetecting)
                {
                    isDetecting = value;
                    OnPropertyChanged("IsDetecting");
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Removes exactly the three handlers added in the constructor; for ordinary C# events,
        /// removing a handler that is not attached does nothing, so repeated calls are harmless.
        /// </summary>
        public override void ClearEvent()
        {
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= SystemDeviceHelperOpticalMediaDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
        }

        /// <summary>
        /// Unsubscribes before interrupting, so a device connect during teardown cannot start
        /// another lookup through these handlers.
        /// </summary>
        public override void CancelAction()
        {
            base.CancelAction();
            ClearEvent();

            if (thLaunchProcess != null)
            {
                thLaunchProcess.Interrupt();
                thLaunchProcess = null;
            }
        }

        private static bool OnCanOpenProcessPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Runs on the lookup thread; once the finalizer has released the handler, it only sets
        /// IsDetecting.
        /// </summary>
        private void DoWorkProcess()
        {
            IsDetecting = true;

            if (localBackupHandler != null)
            {
                localBackupHandler.GetFsbLocation();
            }
        }

        /// <summary>
        /// Only Connected events count; a removal changes neither IsDetecting nor
        /// IsDeletionAllowed.
        /// </summary>
        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (IsCancelAction == false && args.DeviceEventType == DeviceEventType.Connected)
            {
                thLaunchProcess = new Thread(DoWorkProcess);
                thLaunchProcess.TrySetApartmentState(ApartmentState.STA);
                thLaunchProcess.Start();
            }
        }

        private void SystemDeviceHelperOpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs mediaDetectionEventArgs)
        {
            if (IsCancelAction == false && mediaDetectionEventArgs.DeviceEventType == DeviceEventType.Connected)
            {
                thLaunchProcess = new Thread(DoWorkProcess);
                thLaunchProcess.TrySetApartmentState(ApartmentState.STA);
                thLaunchProcess.Start();
            }
        }

        /// <summary>
        /// Unsubscribes first, so that after the move to drive selection, connected devices no
        /// longer start lookups from this page.
        /// </summary>
        private void OpenProcessPage(object o)
        {
            ClearEvent();
            var v = new DriveSelectionView { VM = new DriveSelectionViewModel() };
            ViewBase.ChangeSubView(v, true);
        }

        /// <summary>
        /// Example: the handler reports a location and GetFsbCount returns 3, so the location is
        /// stored and deletion is allowed. With 0, the IDS_ERR_010 message is shown and its OK
        /// leads to GoBackHome. When the location is missing, only IsDetecting is cleared.
        /// </summary>
        private void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo repoLocationInfo)
        {
            if (!IsCancelAction)
            {
                IsDetecting = false;
                if (isRepoLocationMissing != true)
                {
                    ApplicationEnvironment.GetInstance().FsbLocation = repoLocationInfo;

                    if (STImageManagement.GetFsbCount() != 0)
                    {
                        IsDeletionAllowed = true;
                    }
                    else
                    {
                        UILoger.Log(" No fsb cound detected !", LogLevelEnum.I);
                        // Invoke runs the delegate on the UI thread and blocks the calling thread
                        // until it returns, since the lookup was started on a worker thread.
                        Application.Current.Dispatcher.Invoke(new Action(delegate {
                                          ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_010"),
                                                                                                  MessageBoxButton.OK,
                                                                                                  GoBackHome);
                            }));
                        
                    }
                }
            }
        }

        /// <summary>
        /// Always returns true. It cancels the page, and only in migration mode does it replace the
        /// main view with the migration notification page; otherwise navigation is left as it is.
        /// </summary>
        private bool GoBackHome(MessageBoxResult messageboxresult)
        {   
            // Cancel current action
            CancelAction();
            if (MigrationSingleton.Instance.IsMigrationMode)
            {
                // Migration mode : Display unavailable page
                UILoger.Log("Migration Mode detected !", LogLevelEnum.I);
                var migrationView = new STUIViews.Migration.MigrationNotificationView();
                var vmmigrationView = new MigrationNotificationViewModel();
                migrationView.VM = vmmigrationView;
                ViewBase.ChangeMainView(migrationView, true);
            }
            return true;
        }

        #endregion
    }
}
