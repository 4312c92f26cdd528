/*
 * Base for view-models that let the user pick a USB or external drive as a burning target.
 * GetUsbDrivesList refreshes system drives. On the UI dispatcher it builds UsbDrivesList from
 * removable media and external hard disks, skipping SD cards and repeated letters, and selects the
 * first entry through UpdateDriveSelection and CheckUsbInformation. Assigning SelectedDrive marks
 * it MediaAllowed when its capacity covers ContentSize, which feeds IsBurningAllowed. IsCancel and
 * Cleanup share a cancellation flag guarded by a lock.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIComponents;
using STUIComponents.RecoveryMedia;
using STUIComponents.SystemBackup;
using STUICore.Core;
using STUICore.RecoveryMedia;
using STUICore.Logging;
using STUIViews.Common.Burning;
using System.Threading;
using STUICore.Backup.SystemBackup;

namespace WeldeVia.Implementation.Common.Burning
{
    public abstract class UsbDriveSelectionBase : ViewModelBase
    {
        /// <summary>
        /// Static, so one lock object is shared by every instance of every derived class, while
        /// operationCancelled belongs to each instance.
        /// </summary>
        private static readonly object SyncLock = new object();
        private string title;
        private string description;
        private bool isCancelVisible;
        private bool isLoadingDrives;
        private RmcDrvInfo selectedDrive;
        private int selectedIndex;
        private long contentSize;
        private bool isDriveAvailable;
        private ObservableCollection<RmcDrvInfo> usbDrivesList;
        /// <summary>
        /// Set by Cleanup and read by IsCancel; nothing here resets it, so an instance stays
        /// cancelled once marked.
        /// </summary>
        private bool operationCancelled;

        protected RecoveryMediaHandler RecoveryMediaHdler { get; set; }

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

        public bool IsDriveAvailable
        {
            get { return isDriveAvailable; }
            set
            {
                if (isDriveAvailable != value)
                {
                    isDriveAvailable = value;
                    OnPropertyChanged("IsDriveAvailable");
                }
            }
        }

        public string Description
        {
            get { return description; }
            set { if (description != value) { description = value; OnPropertyChanged("Description"); } }
        }

        public bool IsCancelVisible
        {
            get { return isCancelVisible; }
            set { if (isCancelVisible != value) { isCancelVisible = value; OnPropertyChanged("IsCancelVisible"); } }
        }

        public bool IsBurningAllowed
        {
            get { return (SelectedDrive != null && SelectedDrive.MediaAllowed); }
        }

        public bool IsLoadingDrives
        {
            get { return isLoadingDrives; }
            set { if (isLoadingDrives != value) { isLoadingDrives = value; OnPropertyChanged("IsLoadingDrives"); } }
        }

        public RmcDrvInfo SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                // There is no equality check, so every assignment re-runs the capacity test and
                // raises both notifications. The test only ever sets MediaAllowed to true and is
                // skipped while ContentSize is 0. Example: with ContentSize 4,000,000,000 and
                // Capacity 8,000,000,000, MediaAllowed is set and IsBurningAllowed becomes true.
                // ContentSize has to be set before the drive is assigned, because a later
                // ContentSize change does not re-test.
                selectedDrive = value;
                if (ContentSize > 0 && selectedDrive != null && selectedDrive.Capacity >= ContentSize)
                {
                    selectedDrive.MediaAllowed = true;
                }

                OnPropertyChanged("SelectedDrive");
                OnPropertyChanged("IsBurningAllowed");
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");
                    OnPropertyChanged("IsBurningAllowed");
                }
            }
        }

        public long ContentSize
        {
            get { return contentSize; }
            set { if (contentSize != value) { contentSize = value; OnPropertyChanged("ContentSize"); } }
        }

        public ObservableCollection<RmcDrvInfo> UsbDrivesList
        {
            get { return usbDrivesList; }
            set
            {
                usbDrivesList = value;
                OnPropertyChanged("UsbDrivesList");
            }
        }

        public void NotifyIsBurningAllowed()
        {
            OnPropertyChanged("IsBurningAllowed");
        }

        public void GetUsbDrivesList(object state)
        {
            // Device queries run on the calling thread; Dispatcher.Invoke blocks until the list
            // rebuild and selection finish on the UI thread.
            IsLoadingDrives = true;

            SystemEnvironment.GetInstance().SystemDeviceHelper.ResetAllDrives();
            SystemEnvironment.GetInstance().SystemDeviceHelper.RetrieveAllDrivesInfo();

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ObservableCollection<RmcDrvInfo> usbDrivesList = SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableMediaList;

                UsbDrivesList = new ObservableCollection<RmcDrvInfo>();
                //copy references into the members list
                foreach (RmcDrvInfo rdrvInfo in usbDrivesList)
                {
                    // CompareDriveLetter serves as the Any predicate, so a drive whose letter is
                    // already listed is skipped; SD cards are excluded by drive letter.
                    if (!UsbDrivesList.Any(rdrvInfo.CompareDriveLetter) 
                        && !SystemEnvironment.GetInstance().SystemDeviceHelper.IsDriveSdCard(rdrvInfo.DriveLetter))
                    {
                        UsbDrivesList.Add(rdrvInfo);
                    }

                }

                ObservableCollectionEx<BkpDrvInfo> exHardDiskList = SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalHardDiskMediaList;

                //copy references into the members list
                foreach (BkpDrvInfo bDrvInfo in exHardDiskList)
                {
                    // Hard disks are checked against everything added so far, so a letter already
                    // present from removable media keeps that entry.
                    if (!UsbDrivesList.Any((bDrvInfo.CompareDriveLetter)) 
                        && !SystemEnvironment.GetInstance().SystemDeviceHelper.IsDriveSdCard(bDrvInfo.DriveLetter))
                    {

                        // Each hard disk becomes a new RmcDrvInfo with only its letter, name and
                        // capacity set, with TotalSpace cast to long. MediaAllowed is decided
                        // later by the SelectedDrive setter.
                        UsbDrivesList.Add(new RmcDrvInfo { DriveLetter = bDrvInfo.DriveLetter, DriveName =  bDrvInfo.DriveName, Capacity = (long)bDrvInfo.TotalSpace });
                    }
                }

                IsLoadingDrives = false;

                UILoger.LogStringFormatted(LogLevelEnum.Info, "GetUsbDrivesList:UsbDrivesList {0}", new object[] { UsbDrivesList.Count });
                UpdateDriveSelection();
            }));
        }


        protected bool IsCancel()
        {
            // Reads the flag under SyncLock. Because Monitor.Enter records lockWasTaken, finally
            // releases the lock only if it was acquired.
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(SyncLock, ref lockWasTaken);
                return operationCancelled;
            }
            finally
            {
                if (lockWasTaken) Monitor.Exit(SyncLock);
            }
        }

        /// <summary>
        /// Marks the operation as cancelled when the VM is dismissed.
        /// </summary>
        protected virtual void Cleanup()
        {
            // Derived classes that override this must call the base, or IsCancel never sees the
            // cancellation.
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(SyncLock, ref lockWasTaken);
                operationCancelled = true;
            }
            finally
            {
                if (lockWasTaken) Monitor.Exit(SyncLock);
            }
        }



        /// <summary>
        /// Select the first USB drive 
        /// and update information 
        /// </summary>
        private void UpdateDriveSelection()
        {
            UILoger.Log("UpdateDriveSelection", LogLevelEnum.Info);

            // When called from GetUsbDrivesList this is already on the UI thread, and
            // Dispatcher.Invoke from the dispatcher's own thread runs the action directly.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        CheckUsbInformation(0);
                    }));
        }



        /// <summary>
        /// Called when change Usb drive selection
        /// Update all information about media
        /// </summary>
        /// <param name="newIndex">new index to monitor in the accessible drive list</param>
        private void CheckUsbInformation(int newIndex)
        {

            // A null or empty list clears the selection. Otherwise newIndex must be a valid
            // position, since the indexer throws when it is out of range; only 0 is passed here.
            if (UsbDrivesList == null || UsbDrivesList.Count == 0)
            {
                SelectedDrive = null;
                SelectedIndex = -1;
                IsDriveAvailable = false;
            }
            else
            {
                IsDriveAvailable = true;
                SelectedDrive = UsbDrivesList[newIndex];
                SelectedIndex = newIndex;
            }
            // Raised again so bindings see the final state even when SelectedIndex did not change.
            NotifyIsBurningAllowed();

        }
    }
}
