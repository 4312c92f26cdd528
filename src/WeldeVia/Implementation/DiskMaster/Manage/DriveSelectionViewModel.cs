/*
 * Shows the existing master disks so the user can pick one to manage. Construction starts a load:
 * an AbortableBackgroundWorker waits one second, then asks StMasterDiskHelper for the master disk
 * drives. The helper reports its result through GetAvailableDrivesListDone, which fills the list
 * and selects the first drive. An external drive arrival starts the load again on the UI thread.
 * Cleanup, reached from ClearEvent or CancelAction, sets a cancellation flag under a lock, tells
 * the helper to stop, aborts a busy worker and disposes it. The worker and helper callbacks check
 * that flag before they touch the view.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using System.ComponentModel;
using STUIViews;
using STUIViews.DiskMaster;
using STUIViews.DiskMaster.Manage;
using STUIComponents.RescueDisk;
using WeldeVia.Helper;
using TranslateFrmk;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;

#endregion

namespace WeldeVia.Implementation.DiskMaster.Manage
{
    public class DriveSelectionViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor. Its completion event delivers each drive list to
        /// UpdateMasterDiskDrives.
        /// </summary>
        private readonly StMasterDiskHelper masterDiskHelper;
        /// <summary>
        /// View title
        /// </summary>
        private string title;
        /// <summary>
        /// View description
        /// </summary>
        private string description;
        private bool isCancelVisible;
        private bool isLoadingDrives;

        private bool isDriveAvailable;
        private BkpDrvInfo selectedDrive;
        private int selectedIndex;
        private ObservableCollection<BkpDrvInfo> availableDrivesList;
        /// <summary>
        /// A new worker is created for each load, and only the latest one is held, so Cleanup can
        /// abort and dispose only that one.
        /// </summary>
        private BackgroundWorker bgwRetrieveSelectedDrive;
        /// <summary>
        /// Set to true by Cleanup and never cleared, so this instance ignores all later results.
        /// </summary>
        private bool operationCancelled;
        /// <summary>
        /// Static, so every instance of this view model locks the same object, while the flag it
        /// guards belongs to each instance.
        /// </summary>
        private static readonly object SyncLock = new object();

        #endregion

        #region Constructors

        public DriveSelectionViewModel()
        {
            // This view has only a validate command. IsCancelVisible is set false below.
            ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
            IsDriveAvailable = true;
            Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_004");
            Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_027");
            IsCancelVisible = false;

            // Starts with an empty collection so the binding is not null before the helper
            // reports.
            AvailableDrivesList = new ObservableCollection<BkpDrvInfo>();
            masterDiskHelper = new StMasterDiskHelper();
            // Subscribed before the load starts, so the helper's result cannot be raised before a
            // handler exists.
            masterDiskHelper.GetAvailableDrivesListDone += UpdateMasterDiskDrives;
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent +=
                SystemDeviceHelperExternalDriveDetectionEvent;

            GetAvailableDrivesList();
        }

        #endregion

        #region Properties

        #region Title

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        #endregion

        #region Description

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        #endregion

        #region IsCancelVisible

        public bool IsCancelVisible
        {
            get
            {
                return isCancelVisible;
            }
            set
            {
                if (isCancelVisible != value)
                {
                    isCancelVisible = value;
                    OnPropertyChanged("IsCancelVisible");
                }
            }
        }

        #endregion

        #region IsLoadingDrives

        public bool IsLoadingDrives
        {
            get { return isLoadingDrives; }
            set
            {
                if (isLoadingDrives != value)
                {
                    isLoadingDrives = value;
                    OnPropertyChanged("IsLoadingDrives");
                }
            }
        }

        #endregion

        public bool IsDriveAvailable
        {
            get
            {
                return isDriveAvailable;
            }
            set
            {
                if (isDriveAvailable != value)
                {
                    isDriveAvailable = value;
                    OnPropertyChanged("IsDriveAvailable");
                }
            }
        }

        public BkpDrvInfo SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                if (selectedDrive != value)
                {
                    selectedDrive = value;
                    OnPropertyChanged("SelectedDrive");
                }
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
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");
                }
            }
        }

        public ObservableCollection<BkpDrvInfo> AvailableDrivesList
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

        public ICommand ValidateDriveCommand { get; private set; }

        #region IDisposable Members

        public override void ClearEvent()
        {
            Cleanup();
        }

        #endregion

        /// <summary>
        /// Cancelling and leaving the view both stop any load in progress through Cleanup.
        /// </summary>
        public override void CancelAction()
        {
            Cleanup();
        }

        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Invoke marshals synchronously to the UI thread. IsDriveAvailable is reset to true so the
        /// "no drive" state is hidden while the new load runs.
        /// </summary>
        private void SystemDeviceHelperExternalDriveDetectionEvent(object sender,
            DeviceDetectionEventArgs args)
        {
            UILoger.Log("SystemDeviceHelperExternalDriveDetectionEvent : New Disk detected");
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                IsDriveAvailable = true;
                IsCancelVisible = false;
                GetAvailableDrivesList();
            }));
        }

        /// <summary>
        /// Called from the constructor and from the dispatcher, so IsLoadingDrives is set on the UI
        /// thread. Each call wires a fresh worker's handlers and starts it.
        /// </summary>
        private void GetAvailableDrivesList()
        {
            IsLoadingDrives = true;
            bgwRetrieveSelectedDrive = new AbortableBackgroundWorker();
            bgwRetrieveSelectedDrive.DoWork += BgwRetrieveSelectedDriveDoWork;
            bgwRetrieveSelectedDrive.RunWorkerCompleted += BgwRetrieveSelectedDriveRunWorkerCompleted;
            bgwRetrieveSelectedDrive.RunWorkerAsync();
        }

        private void BgwRetrieveSelectedDriveDoWork(object sender, DoWorkEventArgs e)
        {
            // The query waits one second, then checks for cancellation, so a Cleanup that happens
            // during the wait skips the helper call.
            Thread.Sleep(1000);

            if (IsCancel())
            {
                return;
            }

            masterDiskHelper.GetMasterDiskDrivesList();
        }

        /// <summary>
        /// Only clears the loading flag. The drive list and the selection come from the helper's
        /// event, not from the worker's result.
        /// </summary>
        private void BgwRetrieveSelectedDriveRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || IsCancel())
            {
                return;
            }

            IsLoadingDrives = false;
        }

        /// <summary>
        /// Assigns the helper's collection as it is. An empty or null result clears the selection
        /// and sets IsDriveAvailable to false. A non-empty result selects the first drive and
        /// leaves IsDriveAvailable as it was.
        /// </summary>
        private void UpdateMasterDiskDrives(ObservableCollection<BkpDrvInfo> driveList)
        {
            if (IsCancel())
            {
                return;
            }

            AvailableDrivesList = driveList;
            
            if (driveList == null || driveList.Count == 0)
            {
                SelectedDrive = null;
                IsDriveAvailable = false;
                SelectedIndex = -1;
                return;
            }

            SelectedDrive = driveList[0];
            SelectedIndex = 0;
        }

        /// <summary>
        /// The command is always enabled, so a null selection is ignored here. Otherwise the drive
        /// is stored for ManageViewModel before the manage view opens.
        /// </summary>
        private void ValidateDriveSelection(object o)
        {
            if (SelectedDrive == null)
            {
                return;
            }
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive = SelectedDrive;            
            var view = new ManageView { VM = new ManageViewModel() };
            ViewBase.ChangeSubView(view, true);
        }

        private bool IsCancel()
        {
            lock (SyncLock)
            {
                return operationCancelled;
            }
        }

        /// <summary>
        /// The flag and the helper notification are set under the lock, so IsCancel returns true
        /// from then on. The worker is aborted only while busy, but it is disposed either way.
        /// </summary>
        private void Cleanup()
        {
            lock (SyncLock)
            {
                operationCancelled = true;
                if (masterDiskHelper != null)
                {
                    masterDiskHelper.OperationCancelled();
                }
            }

            if (bgwRetrieveSelectedDrive != null)
            {
                if (bgwRetrieveSelectedDrive.IsBusy)
                {
                    UILoger.Log("Worker Aborting .. ", LogLevelEnum.Fatal);
                    ((AbortableBackgroundWorker)bgwRetrieveSelectedDrive).Abort();
                }
                bgwRetrieveSelectedDrive.Dispose();
            }
        }
    }
}
