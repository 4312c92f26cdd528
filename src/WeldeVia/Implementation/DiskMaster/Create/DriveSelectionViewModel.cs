/*
 * Lists the drives that can receive the rescue-disk content, lets the user pick one and moves on
 * to the next screen. The constructor subscribes to external and removable drive detection events
 * and queues a thread-pool refresh. Each refresh rebuilds the device helper's drive info, fills
 * AvailableDrivesList with external hard disks, appends removable drives that are not already
 * listed, and then selects the first entry on the UI dispatcher. Validating either stores the
 * chosen drive in the rescue-disk selection and opens the create main view, or, if the drive is
 * also a removable media entry, offers to switch to recovery media creation. Both commands call
 * ClearEvent first, so device events no longer reach this instance once it has been left.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DbrResources.Converters;
using STUICore;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;
using STUICore.RecoveryMedia;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Helper;
using WeldeVia.Implementation.RecoveryMedia.RMC;
using STUIViews;
using STUIViews.Common.Burning;
using STUIViews.DiskMaster;
using STUIViews.DiskMaster.Create;
using TranslateFrmk;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

#endregion

namespace WeldeVia.Implementation.DiskMaster.Create
{
    /// <summary>
    /// IsBurningAllowed is derived from SelectedDrive, so the SelectedDrive setter raises change
    /// notifications for both properties.
    /// </summary>
    public class DriveSelectionViewModel : ViewModelBase
    {
        #region Constructors

        public DriveSelectionViewModel()
        {
            // The backing field is set directly, without a notification, so the view starts in the
            // loading state. IsDriveAvailable starts true so the "no drive" state does not flash
            // before the first refresh ends.
            isLoadingDrives = true;
            IsDriveAvailable = true;               
            // Both can-execute predicates return true, so these commands are always enabled,
            // whatever SelectedDrive holds.
            ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection,
                OnCanValidateDriveSelection);
            CancelDriveCommand = new DelegateCommand<object>(CancelDriveSelection,
                OnCanCancelDriveSelection);

            // Sets title and description
            Title =
                GenericTranslateManager.Instance.
                    getValueByKey("IDS_RDIS_014");
            // The user's content size is turned into display text by SizeToTextConverter, with
            // null target type, parameter and culture. That text fills placeholder {0} of the
            // IDS_RDIS_076 format string.
            var converter = new SizeToTextConverter();
            var result =
                converter.Convert(
                    ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null,
                    null, null);
            Description = string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_076"), result);
            
            // Cancel button should be visible
            IsCancelVisible = true;
            // Both handlers run a full refresh on whichever thread raises the event. The
            // subscriptions are removed in ClearEvent.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent +=
                        DriveSelectionViewModelExternalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableDriveDetectionEvent +=
                SystemDeviceHelperRemovableDriveDetectionEvent;

            // The first refresh runs on a pool thread because it queries every drive. Property
            // changes that the view binds to are sent through the dispatcher.
            ThreadPool.QueueUserWorkItem(UpdateAllAvailableDrivesList);
        }


        #endregion

        #region Properties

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

        /// <summary>
        /// The setter logs the new drive's total space next to the content size before it notifies.
        /// </summary>
        public BkpDrvInfo SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                if (selectedDrive != value)
                {
                    selectedDrive = value;
                    if (selectedDrive != null)
                        UILoger.Log(string.Format("drive test: {0}-{1}", selectedDrive.TotalSpace, ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize));
                    OnPropertyChanged("SelectedDrive");
                    OnPropertyChanged("IsBurningAllowed");
                }
            }
        }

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

        /// <summary>
        /// The setter always raises a notification and replaces the whole collection.
        /// GetAvailableDrivesList assigns it before GetUsbDrivesList reads it, so it is not null by
        /// then.
        /// </summary>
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

        public ICommand ValidateDriveCommand { get; set; }
        public ICommand CancelDriveCommand { get; set; }

        #endregion

        /// <summary>
        /// False when nothing is selected. Otherwise the drive's MediaAllowed flag decides. That
        /// flag is computed in GetUsbDrivesList or in the no-limit branch of
        /// GetAvailableDrivesList. In the capacity-limit branch it keeps whatever value the device
        /// helper gave it.
        /// </summary>
        public bool IsBurningAllowed
        {
            get { return SelectedDrive != null && SelectedDrive.MediaAllowed; }
        }

        #region IDisposable Members

        /// <summary>
        /// Both commands call this before navigating. Without it, a later device arrival would
        /// rerun the refresh for a view that is no longer shown.
        /// </summary>
        public override void ClearEvent()
        {
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -=
                        DriveSelectionViewModelExternalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableDriveDetectionEvent -=
                SystemDeviceHelperRemovableDriveDetectionEvent;
        }

        #endregion

        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelDriveSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Any external drive change triggers a full synchronous rebuild of the list on the raising
        /// thread.
        /// </summary>
        private void DriveSelectionViewModelExternalDriveDetectionEvent(object sender,
            DeviceDetectionEventArgs args)
        {
            UpdateAllAvailableDrivesList(null);
        }

        /// <summary>
        /// Removable drives are handled the same way as external ones: a full rebuild.
        /// </summary>
        private void SystemDeviceHelperRemovableDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            UpdateAllAvailableDrivesList(null);
        }
        /// <summary>
        /// The order matters. Drive info is reset and reloaded first. Then GetAvailableDrivesList
        /// replaces the list, and GetUsbDrivesList appends to it while skipping letters already
        /// present. The last BeginInvoke is queued after the one that adds the USB drives, at the
        /// same priority, so the dispatcher adds them before UpdateDriveSelection picks index 0.
        /// </summary>
        private void UpdateAllAvailableDrivesList(object state)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                       {
                           IsLoadingDrives = true;
                       }));

            SystemEnvironment.GetInstance().SystemDeviceHelper.ResetAllDrives();
            SystemEnvironment.GetInstance().SystemDeviceHelper.RetrieveAllDrivesInfo();

            GetAvailableDrivesList(null);
            GetUsbDrivesList(null);

            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {

                IsLoadingDrives = false;
                UpdateDriveSelection();
            }));
        }
        /// <summary>
        /// A removable entry is skipped if its drive letter already matches a listed drive or if
        /// the device helper reports it as an SD card. Matching entries are collected in a local
        /// list and added to the bound collection in a single dispatcher call.
        /// </summary>
        public void GetUsbDrivesList(object state)
        {
            var lstDrives = new List<BkpDrvInfo>();
            ObservableCollection<RmcDrvInfo> rrr = SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList;
            foreach (RmcDrvInfo disk in rrr)
            {
                if (!AvailableDrivesList.Any(disk.CompareDriveLetter) && !SystemEnvironment.GetInstance().SystemDeviceHelper.IsDriveSdCard(disk.DriveLetter))
                {
                    int free = 0;
                    // Requires a positive content size and a capacity strictly larger than it. For
                    // example, content 700 and capacity 700 gives false, while capacity 701 gives
                    // true. A null ContentSize makes the lifted comparison false, so the drive is
                    // not allowed.
                    bool allowed = ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize > 0 &&
                                            disk.Capacity >
                                            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize;

                    var allDrives = DriveInfo.GetDrives();
                    foreach (var d in allDrives)
                    {
                        // DriveInfo.Name looks like "E:\", so only its first two characters are
                        // compared with DriveLetter. Free space is converted from bytes to MiB:
                        // 5,368,709,120 / 1024 / 1024 = 5120. A drive that is not ready leaves
                        // free at 0.
                        if (d.IsReady && d.Name.Substring(0, 2) == disk.DriveLetter)
                        {
                            free = (int)(d.TotalFreeSpace / 1024 / 1024);
                        }
                    }
                    lstDrives.Add(new BkpDrvInfo()
                    {
                        DriveLetter = disk.DriveLetter,
                        DriveName = disk.DriveName,
                        Type = DriveTypeEnum.USBKey,
                        TotalSpace = (int)disk.Capacity,
                        FreeSpace = free,
                        MediaAllowed = allowed
                    });
                }

            }
            Application.Current.Dispatcher.BeginInvoke((Action) (() =>
                                                                     {
                                                                         foreach (var driveInfo in lstDrives)
                                                                         {
                                                                             AvailableDrivesList.Add(driveInfo);
                                                                         }
                                                                     }));
        }
        private void GetAvailableDrivesList(object state)
        {
            // A missing content size counts as 0, so any drive with positive free space passes the
            // free-space test.
            long userSelection = ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize ?? 0;
            // The limit is off when the RescueDiskCapacityLimit setting is missing or equals "-1".
            // Otherwise long.Parse throws if the value is not numeric. The limit is multiplied by
            // 1024 before it is compared with TotalSpace, so a limit of 8 needs TotalSpace above
            // 8192. This branch drops drives named DBR_ROOT (any case) and drives without enough
            // free space, and it assigns the list from the calling thread.
            if (ConfigurationManager.AppSettings["RescueDiskCapacityLimit"] != null &&
                ConfigurationManager.AppSettings["RescueDiskCapacityLimit"] != "-1")
            {
                long limit = long.Parse(ConfigurationManager.AppSettings["RescueDiskCapacityLimit"]);
                AvailableDrivesList =
                    new ObservableCollection<BkpDrvInfo>(
                        (from p in SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalHardDiskMediaList.ToList()
                         where p.DriveName.Equals("DBR_ROOT",StringComparison.OrdinalIgnoreCase)==false && p.FreeSpace>userSelection && p.TotalSpace > limit * 1024
                               && !SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList.Any(r => r.DriveLetter == p.DriveLetter)
                         select p));
            }
            else
            {
                // Invoke is synchronous, so the list is empty before any drive is added.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() =>
                                   {
                                       AvailableDrivesList = new ObservableCollection<BkpDrvInfo>();
                                   }));

                foreach (var hdd in SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalHardDiskMediaList.ToList())
                {
                    // An external disk that also appears as removable media is left for
                    // GetUsbDrivesList, which lists it as a USB key.
                    bool bFoundDriveLetter = false;
                    foreach (RmcDrvInfo removableDrive in SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList)
                    {
                        if (removableDrive.DriveLetter == hdd.DriveLetter)
                        {
                            bFoundDriveLetter = true;
                        }
                    }

                    if (!bFoundDriveLetter)
                    {                        
                        // Unlike the limit branch, this branch keeps too-small drives in the list
                        // and only marks them as not allowed, which is what IsBurningAllowed
                        // reads.
                        hdd.MediaAllowed = hdd.FreeSpace > userSelection;
                        UILoger.Log(string.Format("USB HDD Drive {2}: {0} > {1}", hdd.FreeSpace,
                            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize,
                            hdd.DriveLetter));

                        {
                            // The Invoke call blocks until the add has run, so each drive is
                            // appended in the order of ExternalHardDiskMediaList.
                            var hdd1 = hdd;
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                  new Action(() =>
                                                                                 {
                                                                                     AvailableDrivesList.Add(hdd1);
                                                                                 }));

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters the given list by TotalSpace &gt; limit, with the limit compared unscaled. When
        /// no limit is set, the current list is kept. The selection is refreshed in either case.
        /// </summary>
        private void UpdateAvailableDrives(ObservableCollection<BkpDrvInfo> driveList)
        {

            if (ConfigurationManager.AppSettings["RescueDiskCapacityLimit"] != null &&
                ConfigurationManager.AppSettings["RescueDiskCapacityLimit"] != "-1")
            {
                long limit = long.Parse(ConfigurationManager.AppSettings["RescueDiskCapacityLimit"]);
                AvailableDrivesList =
                    new ObservableCollection<BkpDrvInfo>(
                        (from p in driveList where p.TotalSpace > limit select p).ToList());
            }

            UpdateDriveSelection();
        }

        /// <summary>
        /// Selects first available drive, and sets IsDriveAvailable properly
        /// </summary>
        private void UpdateDriveSelection()
        {
            // Logs whether the list is null and how many entries it has, with 0 for a null list.
            UILoger.Log(string.Format("Enter UpdateDriveSelection: {0}-{1}", AvailableDrivesList == null, AvailableDrivesList== null?0:AvailableDrivesList.Count));
            // An index of -1 leaves the bound selector with no item selected.
            if (AvailableDrivesList == null || AvailableDrivesList.Count == 0)
            {
                SelectedDrive = null;
                IsDriveAvailable = false;
                SelectedIndex = -1;
                return;
            }

            SelectedDrive = AvailableDrivesList[0];
            SelectedIndex = 0;
            IsDriveAvailable = true;
        }

        /// <summary>
        /// Events are removed before the check, so the list stops refreshing even if the user later
        /// answers No. The loop handles only the first removable entry whose letter matches, then
        /// returns and leaves the choice to the callback.
        /// </summary>
        private void ValidateDriveSelection(object o)
        {
            ClearEvent();
            
            ObservableCollection<RmcDrvInfo> rrr = SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList;
            foreach (RmcDrvInfo inst in rrr.Where(rmcDrvInfo => SelectedDrive.DriveLetter == rmcDrvInfo.DriveLetter))
            {
                regularUsbDrive = inst;
                ViewModelFactory.ShowMessageBox(
                    string.Format("{0}\r\n{1}",
                        (GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_085")),
                        (GenericTranslateManager.Instance.getValueByKey("IDS_RMC_003"))),
                    MessageBoxButton.YesNo,
                    ConfirmReinstallDiskCreationCallback);
                return;
            }

            // The selected drive is stored where the next create view model can read it, before
            // that view is built.
            ApplicationEnvironment.GetInstance().RescueDiskUserSelection.SelectedDrive = SelectedDrive;        
            var view = new MainView { VM = new CreateMainViewModel() };
            ViewBase.ChangeSubView(view, true);            
        }

        /// <summary>
        /// On Yes, the main view is replaced by DiskMaster in Rmc mode. The saved removable drive
        /// is then recorded as the recovery media selection, flagged as USB, and the media creation
        /// sub view is opened. On No, nothing changes. The method returns true for either answer.
        /// </summary>
        private bool ConfirmReinstallDiskCreationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                UILoger.Log(string.Format("Regular usb key selected, redirecting to Reinstall Disk creation (index: {0})", regularUsbDrive.DeviceIndex));
                var view = new RescueMediaMain {VM = new DiskMasterMainViewModel(DiskMasterMainViewModel.Features.Rmc)};
                ViewBase.ChangeMainView(view, true);
                ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = regularUsbDrive;
                ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb = true;                
                var viewCreation = new MediaCreationView {VM = new MediaCreationViewModel()};
                ViewBase.ChangeSubView(viewCreation, true);
            }
            return true;
        }

        /// <summary>
        /// Leaves RescueDiskUserSelection.SelectedDrive as it was and returns to the create main
        /// view.
        /// </summary>
        private void CancelDriveSelection(object o)
        {
            ClearEvent();
            var view = new MainView { VM = new CreateMainViewModel() };
            ViewBase.ChangeSubView(view, true);
        }

        #region Fields

        private string title;
        private string description;
        private bool isCancelVisible;
        private bool isLoadingDrives;
        private BkpDrvInfo selectedDrive;
        private bool isDriveAvailable;
        private int selectedIndex;
        /// <summary>
        /// Null until the first refresh assigns it, which is why UpdateDriveSelection checks it for
        /// null.
        /// </summary>
        private ObservableCollection<BkpDrvInfo> availableDrivesList;

        /// <summary>
        /// Contains detected regular usb drive, if any
        /// </summary>
        private RmcDrvInfo regularUsbDrive;
        #endregion
    }
}
