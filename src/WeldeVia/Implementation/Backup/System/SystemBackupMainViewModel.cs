/*
 * Backs the system backup main screen. It shows the last and next backup times, the schedule, the
 * exclusion list and the backup drive, and offers commands that switch to other views. The
 * constructor fills the profile and exclusions right away, subscribes to external drive events,
 * then starts a worker that asks StMasterDiskHandler for a drive path. That path's callback starts
 * a second worker through LocalBackupHandler. Its result is kept in private fields and pushed to
 * the bound properties on MainDispatcher when the worker completes. Drive add or remove events
 * either re-run that lookup or mark the location missing, and each navigation except upgrade
 * unsubscribes first through ClearEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DbrResources;
using DbrResources.Converters;
using STUIComponents.RescueDisk;
using STUIComponents.SystemBackup;
using STUIComponents.Upgrade;
using STUICore.Backup.Common;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.Pulse;
using STUIMvvmCommon.ViewModel;
using STUIMvvmCommon.View;
using WeldeVia.Implementation.Common.Backup;
using WeldeVia.Implementation.Upgrade;
using STUIViews;
using STUIViews.Backup.SystemBackup;
using STUIViews.Upgrade;
using TranslateFrmk;

namespace WeldeVia.Implementation.Backup.System
{
    public class SystemBackupMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by GetDriveFullPathDone before the location lookup starts. GetFsbLocationDone
        /// compares the found drive's letter against it when the system environment is not good.
        /// </summary>
        private string computerRescueDiskFullPath;
        /// <summary>
        /// Assigned in the constructor before GetAvailableDrivesList runs, because the worker's
        /// DoWork reads it.
        /// </summary>
        private readonly StMasterDiskHandler stMasterDiskHandler;

        public SystemBackupMainViewModel()
        {
            // Every can-execute delegate below returns true, so these commands are never disabled.
            // OpenUpgradeCommand gets no can-execute delegate at all.
            OpenEditExclusionCommand = new DelegateCommand<object>(OpenEditExclusion, OnCanOpenEditExclusion);
            OpenEditFrequencyCommand = new DelegateCommand<object>(OpenEditFrequency, OnCanOpenEditFrequency);
            OpenEditLocationCommand = new DelegateCommand<object>(OpenEditLocation, OnCanOpenEditLocation);
            OpenUpgradeCommand = new DelegateCommand<object>(OpenUpgrade);
            OpenCreateCommand = new DelegateCommand<object>(OpenCreate, OnCanCreate);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);

            IsUpgraded = UpgradeHandler.IsSystemUpgraded();
            Exclusions = new ObservableCollection<StringWrapper>();
            // Both flags start true, so the view shows a loading, missing-location state until the
            // first lookup's results are queued to the dispatcher.
            IsLocationMissing = true;
            IsLoadingDrive = true;

            RenderProfile();
            RenderExclusions(ExclusionManagement.LoadExclusionInfo());

            // Subscribed before the asynchronous lookup starts. ClearEvent and the finalizer
            // remove this handler.
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent +=
                SystemDeviceHelperExternalDriveDetectionEvent;

            stMasterDiskHandler = new StMasterDiskHandler();
            GetAvailableDrivesList();
        }

        /// <summary>
        /// Unhooks only the worker currently held in bgwGetFsbLocation, which is the last one
        /// GetFsbLocation created, and then removes the drive event handler.
        /// </summary>
        ~SystemBackupMainViewModel()
        {
            if (bgwGetFsbLocation != null)
            {
                bgwGetFsbLocation.DoWork -= BgwGetFsbLocationDoWork;
                bgwGetFsbLocation.RunWorkerCompleted -= BgwGetFsbLocationRunWorkerCompleted;
                bgwGetFsbLocation.Dispose();
                bgwGetFsbLocation = null;
            }

            if (SystemEnvironment.GetInstance().SystemDeviceHelper != null)
            {
                SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -=
                    SystemDeviceHelperExternalDriveDetectionEvent;
            }
        }

        #region public member

        private bool isUpgraded;

        public bool IsUpgraded
        {
            get { return isUpgraded; }
            set
            {
                isUpgraded = value;
                OnPropertyChanged("IsUpgraded");
            }
        }

        /// <summary>
        /// Reads and writes the shared SystemBackupUserSelection, so other views see the same
        /// selected drive. Unlike the guarded setters below, it raises a change even when the value
        /// is the same.
        /// </summary>
        public BkpDrvInfo FsbDrive
        {
            get { return ApplicationEnvironment.GetInstance().SystemBackupUserSelection.SelectedDrive; }
            set
            {
                ApplicationEnvironment.GetInstance().SystemBackupUserSelection.SelectedDrive = value;
                OnPropertyChanged("FsbDrive");
            }
        }


        private bool isLoadingDrive;

        public bool IsLoadingDrive
        {
            get { return isLoadingDrive; }
            set
            {
                // IsLoadingDrive, IsLocationMissing and LastBackup raise a change only on a real
                // change. NextBackup, CurrentSchedule and Exclusions raise one on every set.
                if (value != isLoadingDrive)
                {
                    isLoadingDrive = value;
                    OnPropertyChanged("IsLoadingDrive");
                }
            }
        }


        private bool isLocationMissing;

        public bool IsLocationMissing
        {
            get { return isLocationMissing; }
            set
            {
                if (value != isLocationMissing)
                {
                    isLocationMissing = value;
                    OnPropertyChanged("IsLocationMissing");
                }
            }
        }

        private string lastbackup;

        public string LastBackup
        {
            get { return lastbackup; }
            set
            {
                if (value != lastbackup)
                {
                    lastbackup = value;
                    OnPropertyChanged("LastBackup");
                }
            }
        }


        private string nextbackup;

        public string NextBackup
        {
            get { return nextbackup; }
            set
            {
                nextbackup = value;
                OnPropertyChanged("NextBackup");
            }
        }

        private string currentSchedule;

        public string CurrentSchedule
        {
            get { return currentSchedule; }
            set
            {
                currentSchedule = value;
                OnPropertyChanged("CurrentSchedule");
            }
        }


        /// <summary>
        /// Replaced as a whole by RenderExclusions rather than edited in place, so the view rebinds
        /// through the property change.
        /// </summary>
        private ObservableCollection<StringWrapper> exclusions;

        public ObservableCollection<StringWrapper> Exclusions
        {
            get { return exclusions; }
            set
            {
                exclusions = value;
                OnPropertyChanged("Exclusions");
            }
        }


        public ICommand OpenEditExclusionCommand { get; private set; }

        public ICommand OpenEditFrequencyCommand { get; private set; }

        public ICommand OpenEditLocationCommand { get; private set; }

        public ICommand OpenBackCommand { get; private set; }

        public ICommand OpenUpgradeCommand { get; set; }

        public ICommand OpenCreateCommand { get; private set; }

        #endregion

        /// <summary>
        /// Stops the drive event from reaching this instance. The edit, create and back commands
        /// call it before switching views.
        /// </summary>
        public override void ClearEvent()
        {
            SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -=
                SystemDeviceHelperExternalDriveDetectionEvent;
        }

        #region private method

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanCreate(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditLocation(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditFrequency(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditExclusion(object o)
        {
            return true;
        }

        /// <summary>
        /// The completion handler is empty, so the work chain goes on only through the DriveInfo
        /// callback set in DoWork.
        /// </summary>
        private void GetAvailableDrivesList()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += BgwRetrieveDriveFullPathDoWork;
            worker.RunWorkerCompleted += BgwRetrieveDriveFullPathRunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        private void BgwRetrieveDriveFullPathRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void BgwRetrieveDriveFullPathDoWork(object sender, DoWorkEventArgs e)
        {
            if (stMasterDiskHandler != null)
            {
                // The callback is attached before the call, so the path that GetDriveFullPath
                // reports reaches GetDriveFullPathDone.
                stMasterDiskHandler.DriveInfo = GetDriveFullPathDone;
                stMasterDiskHandler.GetDriveFullPath();
            }
        }

        /// <summary>
        /// Stores the path before starting the location lookup, so GetFsbLocationDone has it to
        /// compare against.
        /// </summary>
        private void GetDriveFullPathDone(string fullPath)
        {
            UILoger.Log(string.Format(CultureInfo.InvariantCulture, "FullPath: {0}", fullPath), LogLevelEnum.Debug);
            computerRescueDiskFullPath = fullPath;
            GetFsbLocation();
        }

        /// <summary>
        /// On Added, the lookup re-runs only while the location is missing. On Removed, the
        /// location is marked missing only when it is currently known and the removed drive's
        /// letter matches FsbDrive. Any other event type is only logged.
        /// </summary>
        private void SystemDeviceHelperExternalDriveDetectionEvent(object sender,
            DeviceDetectionEventArgs deviceDetectionEventArgs)
        {
            UILoger.LogStringFormatted(LogLevelEnum.Debug, "External Hard Drive Detected: {0}",
                deviceDetectionEventArgs.DeviceEventType);

            if (deviceDetectionEventArgs.DeviceEventType == DeviceEventType.Added)
            {
                if (IsLocationMissing)
                {
                    // Bound properties are changed through MainDispatcher at DataBind priority, as
                    // everywhere else in this class. The lookup itself starts immediately.
                    MainDispatcher.BeginInvoke(new Action(() => { IsLoadingDrive = true; }),
                        DispatcherPriority.DataBind);
                    GetFsbLocation();
                }
            }
            else
            {
                if (deviceDetectionEventArgs.DeviceEventType == DeviceEventType.Removed && !IsLocationMissing)
                {
                    if (deviceDetectionEventArgs.DrvInfo.CompareDriveLetter(FsbDrive))
                    {
                        UILoger.Log("FSB Chain Missing, displaying missing FSB control", LogLevelEnum.Warning);
                        MainDispatcher.BeginInvoke(new Action(() => { IsLocationMissing = true; }),
                            DispatcherPriority.DataBind);
                        // Clears the shared location directly. Only the bound flag goes through
                        // the dispatcher.
                        ApplicationEnvironment.GetInstance().FsbLocation = null;
                    }
                }
            }
        }

        #region Get FSB Location Async

        /// <summary>
        /// The handler is created once with its callback and then reused. Each call creates a new
        /// worker and overwrites bgwGetFsbLocation, so earlier workers are no longer referenced
        /// here.
        /// </summary>
        private void GetFsbLocation()
        {
            if (localBackupHandler == null)
            {
                localBackupHandler = new LocalBackupHandler
                {
                    GetFsbLocationDoneFunc = GetFsbLocationDone
                };
            }

            bgwGetFsbLocation = new BackgroundWorker();
            bgwGetFsbLocation.DoWork += BgwGetFsbLocationDoWork;
            bgwGetFsbLocation.RunWorkerCompleted += BgwGetFsbLocationRunWorkerCompleted;
            bgwGetFsbLocation.RunWorkerAsync();
        }

        private LocalBackupHandler localBackupHandler;
        private BackgroundWorker bgwGetFsbLocation;

        /// <summary>
        /// LocalBackupHandler reports through GetFsbLocationDoneFunc, which fills
        /// isRepoLocationMissing and fsbLocation for the completion handler to read.
        /// </summary>
        private void BgwGetFsbLocationDoWork(object sender, DoWorkEventArgs e)
        {
            localBackupHandler.GetFsbLocation();
        }

        private void BgwGetFsbLocationRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Before updating Fsb location display");
            // Three separate dispatcher calls at the same priority run in order: drive first, then
            // the missing flag, then loading off.
            MainDispatcher.BeginInvoke(new Action(() => { FsbDrive = fsbLocation; }), DispatcherPriority.DataBind);
            MainDispatcher.BeginInvoke(new Action(() => { IsLocationMissing = isRepoLocationMissing; }),
                DispatcherPriority.DataBind);
            MainDispatcher.BeginInvoke(new Action(() => { IsLoadingDrive = false; }),
                DispatcherPriority.DataBind);

            UILoger.LogStringFormatted(LogLevelEnum.Debug, "_isRepoLocationMissing: {0}, IsLoadingDrive: {1}",
                isRepoLocationMissing, false);
            // Reads the properties right away, so it can log values from before the queued
            // dispatcher updates have run.
            UILoger.LogStringFormatted(LogLevelEnum.Debug, "IsLocationMissing: {0}, IsLoadingDrive: {1}",
                IsLocationMissing, IsLoadingDrive);
        }

        private bool isRepoLocationMissing;
        private BkpDrvInfo fsbLocation;

        /// <summary>
        /// Takes one of three cases. In a good system environment, the result is accepted as is.
        /// Otherwise it is accepted only when the drive letter matches computerRescueDiskFullPath;
        /// if not, the location is forced missing and null. The free space is stored in every case.
        /// </summary>
        private void GetFsbLocationDone(bool newValueIsRepoLocationMissing, BkpDrvInfo drvInfo)
        {
            UILoger.Log("Get FSB LOCATION DONE");

            if (!SystemEnvironment.GetInstance().GoodSystemEnvironment &&
                drvInfo.CompareDriveLetter(computerRescueDiskFullPath))
            {
                isRepoLocationMissing = newValueIsRepoLocationMissing;
                fsbLocation = drvInfo;
            }

            else
                if (SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                isRepoLocationMissing = newValueIsRepoLocationMissing;
                fsbLocation = drvInfo;
            }

            else
            {
                isRepoLocationMissing = true;
                fsbLocation = null;
            }

            UILoger.Log("Free Space : " + drvInfo.FreeSpace.ToString(CultureInfo.InvariantCulture));
            // Scales FreeSpace by 1024 twice before storing it; for example, 500 becomes
            // 524,288,000.
            PulseXmlManager.GetInstance().PulseInfo.SpaceRemaining = drvInfo.FreeSpace*1024*1024;
            UILoger.Log("Store Free Space : " +
                        PulseXmlManager.GetInstance().PulseInfo.SpaceRemaining.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        /// <summary>
        /// Builds LastBackup, NextBackup and CurrentSchedule from the scheduler settings and the
        /// dashboard info.
        /// </summary>
        private void RenderProfile()
        {
            var schedulerInfo = SchedulerManagement.LoadSchedulerInfo();
            var dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();

            // A null dashboard Fsb leaves MinValue here, which selects the no-backup text below.
            var lastBackupTime = DateTime.MinValue;
            if (dashBoardInfo.Fsb != null)
            {
                lastBackupTime = dashBoardInfo.Fsb.Value;
            }


            if (lastBackupTime == DateTime.MinValue)
            {
                LastBackup = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_044");
            }
            else
            {
                // Both last and next use the IDS_BACK_047 pattern with a short date and a rendered
                // hour. The hour for the last backup comes from the scheduler's Last value when
                // scheduler info exists, and otherwise from the dashboard's Fsb time.
                if (dashBoardInfo.Fsb != null)
                    LastBackup =
                        String.Format(CultureInfo.CurrentCulture,
                            GenericTranslateManager.Instance.getValueByKey("IDS_BACK_047"),
                            lastBackupTime.ToShortDateString(),
                            schedulerInfo != null
                                ? SchedulePresenter.RenderHour(schedulerInfo.Last.Hour, schedulerInfo.Last.Minute)
                                : SchedulePresenter.RenderHour(dashBoardInfo.Fsb.Value.Hour,
                                    dashBoardInfo.Fsb.Value.Minute));
            }

            // A null scheduler, type NONE, or a Next value of MinValue all give the no-next-backup
            // text. In those cases the pulse info is left unchanged.
            if (schedulerInfo == null || schedulerInfo.Type == SchedulingType.NONE
                || schedulerInfo.Next == DateTime.MinValue)
            {
                NextBackup = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_045");
            }
            else
            {
                // Only when a next backup is scheduled are its type and time written to the pulse
                // info and saved.
                PulseXmlManager.GetInstance().PulseInfo.NextFsbType = (long) schedulerInfo.Type;
                PulseXmlManager.GetInstance().PulseInfo.NextFsb = schedulerInfo.Next;
                PulseXmlManager.GetInstance().SavePulseInfo();
                NextBackup =
                    String.Format(CultureInfo.CurrentCulture, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_047"),
                        schedulerInfo.Next.ToShortDateString(),
                        SchedulePresenter.RenderHour(schedulerInfo.Next.Hour, schedulerInfo.Next.Minute));
            }

            // Receives schedulerInfo even when it is null.
            CurrentSchedule = SchedulePresenter.RenderSchedule(schedulerInfo);
        }

        /// <summary>
        /// Adds entries in a fixed order: pictures, audio, video, then the size limit. A null
        /// exclusionInfo, or one with no flags set, yields a single placeholder entry.
        /// </summary>
        private void RenderExclusions(ExclusionInfo exclusionInfo)
        {
            // Empties the current collection before the new one replaces it, so views still
            // holding the old instance see it empty.
            Exclusions.Clear();

            var stringWrappers = new ObservableCollection<StringWrapper>();
            if (exclusionInfo != null)
            {
                if (exclusionInfo.IsPictures)
                {
                    stringWrappers.Add(
                        new StringWrapper {Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_010")});
                }
                if (exclusionInfo.IsAudios)
                {
                    stringWrappers.Add(new StringWrapper
                    {
                        Value =
                            GenericTranslateManager.Instance.getValueByKey("IDS_BACK_011")
                    });
                }

                if (exclusionInfo.IsVideos)
                {
                    stringWrappers.Add(
                        new StringWrapper
                        {
                            Value =
                                GenericTranslateManager.Instance.getValueByKey("IDS_BACK_012")
                        });
                }

                if (exclusionInfo.IsSize)
                {
                    // The size goes through the same converter the views use, with no target type,
                    // parameter or culture, and its result is turned to text.
                    var sizeStr = new SizeToTextConverter().Convert(exclusionInfo.Size, null, null, null).ToString();
                    stringWrappers.Add(new StringWrapper
                    {
                        Value =
                            string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_BKP_257"), sizeStr)
                    });
                }
            }

            // The placeholder keeps the list from ever being empty.
            if (stringWrappers.Count == 0)
                stringWrappers.Add(
                    new StringWrapper
                    {Value = GenericTranslateManager.Instance.getValueByKey("IDS_BKP_319")});

            Exclusions = stringWrappers;
        }

        /// <summary>
        /// The new view becomes the main view before its view model is assigned. IsFromUpgradeTile
        /// is false because this path starts from the backup screen, not the upgrade tile.
        /// </summary>
        private void OpenUpgrade(object obj)
        {
            var upgradeMainView = new UpgradeMainView();
            ViewBase.ChangeMainView(upgradeMainView);

            var vm = new UpgradeMainViewModel()
            {
                IsFromUpgradeTile = false
            };

            upgradeMainView.VM = vm;
        }

        private void OpenEditExclusion(object o)
        {
            ClearEvent();
            var exclusion = new ExclusionsView();
            exclusion.VM = new ExclusionsViewModel();
            ViewBase.ChangeSubView(exclusion);
        }

        private void OpenEditFrequency(object o)
        {
            ClearEvent();
            var frequencyView = new FrequencyView();
            frequencyView.VM = new FrequencyViewModel();
            ViewBase.ChangeSubView(frequencyView);
        }

        private void OpenEditLocation(object o)
        {
            ClearEvent();
            // Copies the selected drive into the shared FsbLocation before LocationViewModel is
            // created.
            ApplicationEnvironment.GetInstance().FsbLocation = FsbDrive;
            var location = new LocationView();
            location.VM = new LocationViewModel();
            ViewBase.ChangeSubView(location);
        }

        private void OpenCreate(object o)
        {
            ClearEvent();
            // Same hand-off as for the location editor, done before CreateProcessViewModel is
            // constructed.
            ApplicationEnvironment.GetInstance().FsbLocation = FsbDrive;
            var backupProcessView = new BackupProcessView();
            backupProcessView.VM = new CreateProcessViewModel();
            ViewBase.ChangeSubView(backupProcessView);
        }

        private void OpenBack(object o)
        {
            ClearEvent();
            // Goes back by animating the main window placeholder to a new Home view with a left
            // transition, rather than through ChangeSubView.
            var mainView = MainWindow.GetInstance().Placeholder;
            var homeView = new Home();
            homeView.VM = new HomeViewModel();
            AnimationHelper.ChangeView(mainView, homeView, true, AnimationHelper.TransitionChoose.Left);
        }

        #endregion
    }
}
