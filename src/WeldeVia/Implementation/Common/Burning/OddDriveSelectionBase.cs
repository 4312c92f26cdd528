/*
 * Base for view-models that let the user pick an optical drive for burning. GetOpticalDrivesList
 * refreshes the system's optical drives. On the UI dispatcher it then copies them into
 * OddDrivesList without repeated drive letters and calls UpdateDriveSelection, which queries media
 * for all drives and evaluates the first one. UpdateOpticalMediaInformation handles a media event
 * on one drive: it finds the matching entry, re-queries its media, and hands the result to
 * ChangeDriveInfo through the updatedDrvInfo and updatedDrvInfoIdx fields. CheckMediaInformation
 * decides whether the chosen drive stays selected, which drives IsBurningAllowed and the
 * not-supported message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIComponents;
using STUIComponents.RecoveryMedia;
using STUICore.Core;
using STUICore.RecoveryMedia;
using STUICore.Logging;
using STUIViews.Common.Burning;

namespace WeldeVia.Implementation.Common.Burning
{
    public abstract class OddDriveSelectionBase : ViewModelBase
    {


        private string title;

        public string Title
        {
            get { return title; }
            set { if (value != title) { title = value; OnPropertyChanged("Title"); } }
        }


        private bool _displayNotSupportedMediaMsg;

        /// <summary>
        /// Unlike most properties here, this setter raises its notification on every assignment,
        /// even when the value is unchanged; DisplayRWMsg does the same.
        /// </summary>
        public bool DisplayNotSupportedMediaMsg
        {
            get { return _displayNotSupportedMediaMsg; }
            set
            {
                _displayNotSupportedMediaMsg = value;
                OnPropertyChanged("DisplayNotSupportedMediaMsg");
            }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { if (value != description) { description = value; OnPropertyChanged("Description"); } }
        }

        private bool isCancelVisible;

        public bool IsCancelVisible
        {
            get { return isCancelVisible; }
            set { if (value != isCancelVisible) { isCancelVisible = value; OnPropertyChanged("IsCancelVisible"); } }
        }

        private bool isDriveAvailable;

        public bool IsDriveAvailable
        {
            get { return isDriveAvailable; }
            set
            {
                if (value != isDriveAvailable)
                {
                    isDriveAvailable = value;
                    OnPropertyChanged("IsDriveAvailable");
                }
            }
        }

        /// <summary>
        /// Derived from SelectedDrive.MediaAllowed, so a change to MediaAllowed on the drive object
        /// raises nothing here; NotifyIsBurningAllowed exists to re-raise it.
        /// </summary>
        public bool IsBurningAllowed
        {
            get { return (SelectedDrive != null && SelectedDrive.MediaAllowed); }
        }


        private bool isLoadingDrives;

        public bool IsLoadingDrives
        {
            get { return isLoadingDrives; }
            set { if (value != isLoadingDrives) { isLoadingDrives = value; OnPropertyChanged("IsLoadingDrives"); } }
        }

        private RmcDrvInfo selectedDrive;

        public RmcDrvInfo SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                if (value != selectedDrive)
                {
                    selectedDrive = value;
                    OnPropertyChanged("SelectedDrive");
                    OnPropertyChanged("IsBurningAllowed");
                }

            }
        }

        private int selectedIndex;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { if (value != selectedIndex) { selectedIndex = value; OnPropertyChanged("SelectedIndex"); } }
        }

        private bool _displayRWMsg;

        public bool DisplayRWMsg
        {
            get { return _displayRWMsg; }
            set
            {
                _displayRWMsg = value;
                OnPropertyChanged("DisplayRWMsg");
            }
        }

        private long contentSize;

        public long ContentSize
        {
            get { return contentSize; }
            set { if (value != contentSize) { contentSize = value; OnPropertyChanged("ContentSize"); } }
        }

        private ObservableCollection<RmcDrvInfo> oddDrivesList;
        /// <summary>
        /// These two fields carry the drive being refreshed from UpdateOpticalMediaInformation into
        /// ChangeDriveInfo, which runs as a parameterless dispatcher action; an index of -1 means
        /// no matching entry was found.
        /// </summary>
        private int updatedDrvInfoIdx;
        private RmcDrvInfo updatedDrvInfo;

        public ObservableCollection<RmcDrvInfo> OddDrivesList
        {
            get { return oddDrivesList; }
            set
            {
                oddDrivesList = value;
                OnPropertyChanged("OddDrivesList");
            }
        }

        protected RecoveryMediaHandler RecoveryMediaHdler { get; set; }



        public void NotifyIsBurningAllowed()
        {
            OnPropertyChanged("IsBurningAllowed");
        }

        protected void GetOpticalDrivesList(object state)
        {
            // The device queries run on the calling thread; only the list rebuild and the
            // selection update go to the UI dispatcher, and Dispatcher.Invoke waits for them to
            // finish.
            IsLoadingDrives = true;
            SystemEnvironment.GetInstance().SystemDeviceHelper.ResetAllDrives();
            SystemEnvironment.GetInstance().SystemDeviceHelper.RetrieveOpticalDrives();
        
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ObservableCollection<RmcDrvInfo> oddDrivesList = SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveList;
                OddDrivesList = new ObservableCollection<RmcDrvInfo>();
                //copy references into the members list
                foreach (RmcDrvInfo rdrvInfo in oddDrivesList)
                {
                    // CompareDriveLetter is the Any predicate, so a drive is skipped when one with
                    // the same letter is already in the new list; the first occurrence wins.
                    if (!OddDrivesList.Any(rdrvInfo.CompareDriveLetter))
                    {
                        OddDrivesList.Add(rdrvInfo);
                    }

                }
                IsLoadingDrives = false;
                UpdateDriveSelection();
            }));
        }

        protected void UpdateOpticalMediaInformation(RmcDrvInfo newDriveInfo)
        {
            if (newDriveInfo == null)
            {
                UILoger.Log("No Drive Information !", LogLevelEnum.Error, 4);
                return;
            }

            UILoger.LogStringFormatted(LogLevelEnum.Info, 4, "Media event on drive: {0}", newDriveInfo.DriveLetter);
            if (OddDrivesList == null)
            {
                UILoger.Log("Odd Drives List not set yet", LogLevelEnum.Error, 4);
                return;
            }

            // The list entry with the event drive's letter is what gets refreshed; the event
            // object itself is not stored.
            updatedDrvInfo = RetrieveDrive(OddDrivesList, newDriveInfo);
            updatedDrvInfoIdx = -1;

            if (updatedDrvInfo == null)
            {
                UILoger.Log("retreive odd Drive information failed !", LogLevelEnum.Error, 4);
                return;
            }

            // Every entry is scanned, so if letters repeat, the index of the last match is kept.
            foreach (var driIter in OddDrivesList)
            {
                if (driIter.DriveLetter.Equals(updatedDrvInfo.DriveLetter))
                    updatedDrvInfoIdx = OddDrivesList.IndexOf(driIter);
            }

            // The type is reset before the query so the entry does not keep a stale media type if
            // the query sets none.
            updatedDrvInfo.MediaType = MediaType.NoMedia;

            // The entry is passed by ref and can be replaced, which is why ChangeDriveInfo puts
            // the object back at updatedDrvInfoIdx.
            if (RecoveryMediaHdler.GetMediaInformation(ref updatedDrvInfo))
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // The refreshed entry must be in the list before CheckMediaInformation
                        // reads OddDrivesList at that index. UpdateDriveSelection then re-queries
                        // every drive and evaluates index 0, so the final selection is the one
                        // index 0 produces.
                        ChangeDriveInfo();
                        CheckMediaInformation(updatedDrvInfoIdx);
                        UpdateDriveSelection();
                        return;
                    }
                ));
            }
            else
            {
                // On failure the entry is still written back, but the selection is not
                // re-evaluated.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ChangeDriveInfo));
                UILoger.Log("Drive Info Not Updated", LogLevelEnum.Error, 4);
            }

            // Runs only after the dispatcher action has completed, because Dispatcher.Invoke is
            // synchronous.
            if (updatedDrvInfo != null)
            {
                UILoger.LogStringFormatted(LogLevelEnum.Info, 4, "Media: {0}, Total: {1}", updatedDrvInfo.MediaType, updatedDrvInfo.TotalMedia);
                updatedDrvInfo.NotifyProperties();
            }

        }

        /// <summary>
        /// Swaps the entry at updatedDrvInfoIdx for updatedDrvInfo with RemoveAt then Insert, so
        /// the collection raises remove and add notifications. If the entry has the selected
        /// drive's letter, SelectedDrive is repointed to the new object.
        /// </summary>
        private void ChangeDriveInfo()
        {
            if (updatedDrvInfoIdx >= 0)
            {
                if (oddDrivesList.Count > 0)
                    OddDrivesList.RemoveAt(updatedDrvInfoIdx);

                if (updatedDrvInfo != null)
                {
                    OddDrivesList.Insert(updatedDrvInfoIdx, updatedDrvInfo);

                    if (updatedDrvInfo.CompareDriveLetter(SelectedDrive))
                        SelectedDrive = updatedDrvInfo;
                }
            }
            else
            {
                UILoger.Log("Index must be not negative !", LogLevelEnum.Error, 4);
            }
        }

        /// <summary>
        /// A linear search returns the first entry whose drive letter matches drvInfo, or null when
        /// either argument is null or nothing matches. The only caller passes OddDrivesList, and
        /// the found position is read back from that list.
        /// </summary>
        private RmcDrvInfo RetrieveDrive(IList<RmcDrvInfo> drivesList, DrvInfo drvInfo)
        {
            if (drivesList == null || drvInfo == null)
            {
                return null;
            }
            bool notFound = true;
            int index = 0;
            while (notFound && index < drivesList.Count)
            {

                if (drivesList[index].CompareDriveLetter(drvInfo))
                {
                    notFound = false;
                }
                else
                {
                    //we dont found this drive, iterate
                    index += 1;
                }
            }
            if (!notFound)
            {
                return OddDrivesList[index];
            }

            return null;
        }

        /// <summary>
        /// Detect all optical drives 
        /// and select first one 
        /// and update information 
        /// </summary>
        private void UpdateDriveSelection()
        {
            // With no drives, CheckMediaInformation is skipped, so the selection and flags are
            // cleared here and IsBurningAllowed is re-raised.
            if (OddDrivesList == null || OddDrivesList.Count == 0)
            {
                SelectedDrive = null;
                SelectedIndex = -1;
                IsDriveAvailable = false;
                DisplayNotSupportedMediaMsg = false;
                NotifyIsBurningAllowed();
                UILoger.Log("No Drive Detected", LogLevelEnum.Error, 4);
            }
            else
            {
                DisplayNotSupportedMediaMsg = false;
                var driveList = OddDrivesList;

                // Media information for every drive is refreshed before index 0 is evaluated; the
                // list is known to be non-empty here, so index 0 exists.
                RecoveryMediaHdler.GetMediasInformation(ref driveList);

                CheckMediaInformation(0);
            }
        }

        /// <summary>
        /// Called when change optical drive selection
        /// Update all information about media
        /// </summary>
        /// <param name="newIndex">new index to monitor in the accessible drive list</param>
        private void CheckMediaInformation(int newIndex)
        {
            // newIndex must be a valid position in OddDrivesList, or the indexer throws. A drive
            // is deselected and DisplayNotSupportedMediaMsg is set when its MediaStatus is None,
            // when the handler rejects its media type, or when the type is accepted but the status
            // is not Blank. Only an accepted type with Blank status stays selected. Example:
            // accepted type plus Blank gives bAllowed false, the drive remains, and
            // IsBurningAllowed then follows its MediaAllowed.
            bool bAllowed;

            SelectedDrive = OddDrivesList[newIndex];
            SelectedIndex = newIndex;

            DisplayRWMsg = false;
            if (selectedDrive != null)
            {
                // The mask test holds only when both the DvdPlusRw and the DvdRw flags are set,
                // not either one alone.
                if ((SelectedDrive.MediaType & (MediaType.DvdPlusRw | MediaType.DvdRw)) == (MediaType.DvdPlusRw | MediaType.DvdRw))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        DisplayRWMsg = true;
                    }));
                }

                if (selectedDrive.MediaStatus != MediaStatus.None)
                {
                    if (!RecoveryMediaHdler.IsAllowedMedia(selectedDrive.MediaType))
                        bAllowed = true;
                    else
                        bAllowed = (selectedDrive.MediaStatus != MediaStatus.Blank);

                    DisplayNotSupportedMediaMsg = false;
                    if (bAllowed)
                    {
                        SelectedDrive = null;
                        SelectedIndex = -1;
                        DisplayNotSupportedMediaMsg = true;
                    }
                }
                else
                {
                    DisplayNotSupportedMediaMsg = true;
                    SelectedDrive = null;
                    SelectedIndex = -1;
                }
                // This only reflects that the list entry existed, so it is true even when the
                // drive was just deselected.
                IsDriveAvailable = true;
            }
            else
                IsDriveAvailable = false;

            // Raised at the end so bindings see the final state even if SelectedDrive ended up
            // unchanged.
            NotifyIsBurningAllowed();

        }
    }
}
