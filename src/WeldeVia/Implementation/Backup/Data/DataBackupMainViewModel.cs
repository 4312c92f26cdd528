/*
 * Drives the data backup home screen: it shows the last and next backup times, the current
 * schedule, the destination folder and the selected content, and tracks whether the destination
 * drive is ready. The constructor builds the commands and loads the profile through RenderProfile,
 * which then calls RenderContent. It then runs CheckDestinationFolder, which compares the stored
 * volume ID with the drive currently mounted at the folder's root. Drive-detection events and
 * mount-point updates from the SystemDeviceHelper singleton re-run that check, and ClearEvent
 * detaches them. The commands switch the visible sub-view or open a folder picker that changes the
 * saved destination.
 */
namespace WeldeVia.Implementation.Backup.Data
{
    #region Using Directives

    using global::System;
    using global::System.Collections.ObjectModel;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Input;
    using DbrResources;
    using STUIComponents.Upgrade;
    using STUICore.Backup.Common;
    using STUICore.Backup.DataBackup;
    using STUICore.Core;
    using STUICore.DashBoard;
    using STUICore.Logging;
    using STUICore.Pulse;
    using STUIMvvmCommon.View;
    using ViewBase = STUIMvvmCommon.View.ViewBase;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Backup.DataBackup;
    using STUIViews.Backup.LocalDataBackup;
    using TranslateFrmk;

    using Common = WeldeVia.Implementation.Common;

    #endregion

    /// <summary>
    /// The backup home view model
    /// </summary>
    public class DataBackupMainViewModel : ViewModelBase
    {
        #region Fields

        private bool isLocationMissing;

        /// <summary>
        /// Set in the constructor from UpgradeHandler.IsSystemUpgraded(); ShowUpgrade holds its
        /// inverse.
        /// </summary>
        private bool isSchedulingAllowed;

        private string lastbackup;

        private string nextbackup;

        private string currentSchedule;

        private string destinationFolder;

        /// <summary>
        /// Translated labels for the selected content categories; RenderContent rebuilds this list
        /// as a whole new collection.
        /// </summary>
        private ObservableCollection<StringWrapper> backupContent;

        /// <summary>
        /// CheckDestinationFolder fills this with the IDS_ERR_043 text whenever the destination
        /// drive is not ready.
        /// </summary>
        private string toolTipErrMessage;

        /// <summary>
        /// Loaded by RenderProfile from ProfileManagement; it is null when no profile exists, and
        /// most readers test for null before using it.
        /// </summary>
        private ProfileInfo profileInfo;

        // Dependency Properties
        private static readonly DependencyProperty ShowUpgradeProperty =
            DependencyProperty.Register(
                "ShowUpgrade",
                typeof(bool),
                typeof(DataBackupMainViewModel),
                new FrameworkPropertyMetadata(false));

        //Every thing is ok for launching Backup process
        private bool dataBackupDriveIsReady;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DataBackupMainViewModel()
        {
            UILoger.Log("DataBackupMainViewModel : Ctor enter");
            // The same handler is attached to three drive events, so any drive change runs
            // CheckDestinationFolder again. These subscriptions on a singleton keep this instance
            // reachable until ClearEvent removes them.
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent += this.DataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent += this.DataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent += this.DataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().LocalBackupVolumeMountPointUpdated += this.DataBackupMainViewModelLocalBackupVolumeMountPointUpdated;
            // Every CanExecute predicate below returns true, so these commands are always enabled.
            this.OpenEditContentCommand = new DelegateCommand<object>(this.OpenEditExclusion, OnCanOpenEditExclusion);
            this.OpenEditFrequencyCommand = new DelegateCommand<object>(this.OpenEditFrequency, OnCanOpenEditFrequency);
            this.OpenEditLocationCommand = new DelegateCommand<object>(this.OpenEditLocation, OnCanOpenEditLocation);
            this.OpenCreateCommand = new DelegateCommand<object>(this.OpenCreate, OnCanCreate);
            this.OpenBackCommand = new DelegateCommand<object>(this.OpenBack, OnCanOpenBack);
            this.GoBackCommand = new DelegateCommand<object>(this.GoBack, OnCanGoBack);

            // This must be created before RenderProfile, because RenderContent calls Clear on it
            // and would throw on a null collection.
            this.BackupContent = new ObservableCollection<StringWrapper>();

            this.IsLocationMissing = true;
            this.IsSchedulingAllowed = UpgradeHandler.IsSystemUpgraded();
            // Upgrade and scheduling are mutually exclusive: a system that is not upgraded shows
            // the upgrade prompt instead of scheduling.
            this.ShowUpgrade = !this.IsSchedulingAllowed;

            // Order matters here: RenderProfile loads ProfileInfo, and CheckDestinationFolder
            // reads it. Running the check first would see null and report the drive as not ready.
            this.RenderProfile();
            this.CheckDestinationFolder();
            UILoger.Log("DataBackupMainViewModel : Ctor leave");
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Used to access the command to OpenEditContentCommand
        /// </summary>
        public ICommand OpenEditContentCommand { get; private set; }

        /// <summary>
        ///     Used to access the command to OpenEditFrequencyCommand
        /// </summary>
        public ICommand OpenEditFrequencyCommand { get; private set; }

        /// <summary>
        ///     Used to access the command to OpenEditLocationCommand
        /// </summary>
        public ICommand OpenEditLocationCommand { get; private set; }

        /// <summary>
        ///     Used to access the command to OpenBackCommand
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }

        /// <summary>
        ///     Used to access the command to OpenCreateCommand
        /// </summary>
        public ICommand OpenCreateCommand { get; private set; }

        /// <summary>
        ///     Used to access the command to GoBackCommand
        /// </summary>
        public ICommand GoBackCommand { get; private set; }

        /// <summary>
        ///     Gets or sets when licence has expired.
        /// </summary>
        public bool ShowUpgrade
        {
            get
            {
                // The value comes from the registered ShowUpgradeProperty, whose metadata default
                // is false.
                return (bool)this.GetValue(ShowUpgradeProperty);
            }

            set
            {
                // Goes through the dependency property system, which notifies bindings itself, so
                // no OnPropertyChanged call is made here.
                this.SetValue(ShowUpgradeProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the IsLocationMissing
        /// </summary>
        public bool IsLocationMissing
        {
            get
            {
                return this.isLocationMissing;
            }

            set
            {
                // Notifies only on a real change. The string properties below raise
                // PropertyChanged on every assignment, even when the value is the same.
                if (this.isLocationMissing != value)
                {
                    this.isLocationMissing = value;
                    this.OnPropertyChanged("IsLocationMissing");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the IsSchedulingAllowed
        /// </summary>
        public bool IsSchedulingAllowed
        {
            get
            {
                return this.isSchedulingAllowed;
            }

            set
            {
                if (this.isSchedulingAllowed != value)
                {
                    this.isSchedulingAllowed = value;
                    this.OnPropertyChanged("IsSchedulingAllowed");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the LastBackup
        /// </summary>
        public string LastBackup
        {
            get
            {
                return this.lastbackup;
            }

            set
            {
                this.lastbackup = value;
                this.OnPropertyChanged("LastBackup");
            }
        }

        /// <summary>
        ///     Gets or sets the NextBackup
        /// </summary>
        public string NextBackup
        {
            get
            {
                return this.nextbackup;
            }

            set
            {
                this.nextbackup = value;
                this.OnPropertyChanged("NextBackup");
            }
        }

        /// <summary>
        ///     Gets or sets the CurrentSchedule
        /// </summary>
        public string CurrentSchedule
        {
            get
            {
                return this.currentSchedule;
            }

            set
            {
                this.currentSchedule = value;
                this.OnPropertyChanged("CurrentSchedule");
            }
        }

        /// <summary>
        ///     Gets or sets the DestinationFolder
        /// </summary>
        public string DestinationFolder
        {
            get
            {
                return this.destinationFolder;
            }

            set
            {
                this.destinationFolder = value;
                this.OnPropertyChanged("DestinationFolder");
            }
        }

        /// <summary>
        /// Gets or sets the BackupContent
        /// </summary>
        public ObservableCollection<StringWrapper> BackupContent
        {
            get
            {
                return this.backupContent;
            }

            set
            {
                // Replacing the collection, rather than editing it, is what RenderContent relies
                // on; bindings pick up the new instance through this notification.
                this.backupContent = value;
                this.OnPropertyChanged("BackupContent");
            }
        }

        /// <summary>
        /// Gets or sets the profile information.
        /// </summary>
        /// <value>
        /// The profile information.
        /// </value>
        public ProfileInfo ProfileInfo
        {
            get
            {
                return this.profileInfo;
            }

            set
            {
                // Raises PropertyChanged even for the same reference. OpenEditLocation assigns
                // ProfileInfo to itself to refresh bindings on its members.
                this.profileInfo = value;
                this.OnPropertyChanged("ProfileInfo");
            }
        }

        /// <summary>
        /// Gets or sets whether the data backup drive is ready.
        /// </summary>
        /// <value>
        /// True when the drive of the backup destination is ready.
        /// </value>
        public bool DataBackupDriveIsReady
        {
            get
            {
                return this.dataBackupDriveIsReady;
            }

            set
            {
                // The else branches in CheckDestinationFolder write the field directly, so those
                // false values raise no notification.
                if (value != this.dataBackupDriveIsReady)
                {
                    this.dataBackupDriveIsReady = value;
                    this.OnPropertyChanged("DataBackupDriveIsReady");
                }
            }
        }

        /// <summary>
        /// Get or set error message for tool tip
        /// </summary>
        public string ToolTipErrMessage
        {
            get
            {
                return this.toolTipErrMessage;
            }

            set
            {
                if (this.toolTipErrMessage != value)
                {
                    this.toolTipErrMessage = value;
                    this.OnPropertyChanged("ToolTipErrMessage");
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Removes exactly the four handlers added in the constructor; without this call, the
        /// singleton's events keep calling into this view model after it is replaced.
        /// </summary>
        public override void ClearEvent()
        {
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent -= this.DataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent -= this.DataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent -= this.DataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().LocalBackupVolumeMountPointUpdated -= this.DataBackupMainViewModelLocalBackupVolumeMountPointUpdated;
        }

        #endregion

        #region Methods

        private static bool OnCanOpenEditExclusion(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditFrequency(object o)
        {
            return true;
        }

        private static bool OnCanOpenEditLocation(object o)
        {
            return true;
        }

        private static bool OnCanGoBack(object o)
        {
            return true;
        }

        private static bool OnCanCreate(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        /// <summary>
        /// Readiness means the volume currently mounted at the destination's root has the same ID
        /// as the one stored in the profile, and the folder exists. The free space of that drive is
        /// also recorded for Pulse, and Pulse info is saved on every call.
        /// </summary>
        private void CheckDestinationFolder()
        {
            if (this.ProfileInfo != null)
            {
                if (!string.IsNullOrEmpty(this.ProfileInfo.DestinationFolder))
                {
                    string newMountPoint = string.Empty;
                    // For example, a destination of "D:\Backup" gives "D:\", which is then
                    // compared with each drive's root string.
                    string pathroot = Path.GetPathRoot(this.ProfileInfo.DestinationFolder);
                    try
                    {
                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                        {
                            // If no drive matches, newMountPoint stays empty and the comparison
                            // below fails unless the stored mount point normalizes to the same
                            // value.
                            if (drive.RootDirectory.Root.ToString() == pathroot)
                            {
                                VolumeDataEx myvolume = new VolumeDataEx();
                                myvolume.Initialize(drive.RootDirectory.Root.ToString());
                                newMountPoint = myvolume.VolumeID;

                                //Update Space remaining on FFB for Pulse
                                PulseXmlManager.GetInstance().PulseInfo.SpaceRemainingFfb = drive.AvailableFreeSpace;
                            }
                        }
                        // The found ID is aligned with the stored value's trailing-backslash form.
                        // If the stored value ends with "\", then "X" becomes "X\"; if it does
                        // not, "X\" becomes "X". The Length > 1 guard leaves a lone "\" unchanged.
                        if (this.ProfileInfo.VolumeMountPoint.EndsWith("\\"))
                        {
                            if (!newMountPoint.EndsWith("\\"))
                            {
                                newMountPoint += "\\";
                            }
                        }
                        else
                        {
                            if (newMountPoint.Length > 1 && newMountPoint.EndsWith("\\"))
                            {
                                newMountPoint = newMountPoint.Substring(0, newMountPoint.Length - 1);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception in the drive scan or normalization is logged here, and
                        // readiness is still computed below with whatever newMountPoint holds.
                        UILoger.Log("Unable to update volume mount point", LogLevelEnum.Error);
                    }

                    // Set through the property, so bindings are notified; both the ID match and
                    // Directory.Exists must hold.
                    this.DataBackupDriveIsReady = this.ProfileInfo.VolumeMountPoint == newMountPoint && Directory.Exists(this.ProfileInfo.DestinationFolder);
                }
                else
                {
                    // Writes the field directly, so no change notification is raised; the check
                    // below still reads false.
                    this.dataBackupDriveIsReady = false;
                }
            }
            else
            {
                this.dataBackupDriveIsReady = false;
            }

            if (!this.DataBackupDriveIsReady)
            {
                this.ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043");
            }

            // Persists the free-space value written above, and saves even when no drive matched.
            PulseXmlManager.GetInstance().SavePulseInfo();
        }

        /// <summary>
        /// Loads the profile and the dashboard's last-backup date, formats the last and next backup
        /// texts, publishes scheduler data to Pulse, renders the schedule text, and then rebuilds
        /// the content list.
        /// </summary>
        private void RenderProfile()
        {
            UILoger.Log("DataBackupMainViewModel : Render profil enter");
            this.ProfileInfo = ProfileManagement.LoadProfileInfo();
            // The scheduler is null whenever no profile exists; the code below depends on this.
            SchedulerInfo scheduler = this.ProfileInfo != null ? this.ProfileInfo.SchedulerInfo : null;

            DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();

            // DateTime.MinValue marks "no last backup" and selects the IDS_BACK_044 text.
            DateTime dtLastBackup = DateTime.MinValue;
            if (dashBoardInfo.DataBackup != null)
            {
                dtLastBackup = dashBoardInfo.DataBackup.Value;
            }

            // Without a profile, both texts use the no-backup strings and DestinationFolder stays
            // unset.
            if (this.ProfileInfo == null)
            {
                // No Backup
                this.LastBackup = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_044");
                this.NextBackup = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_045");
            }
            else
            {
                this.DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(this.ProfileInfo.DestinationFolder);
                UILoger.Log("RenderProfile : Profile info is not null");
                this.ProfileInfo.SchedulerInfo = scheduler;
                //Last Backup
                this.LastBackup = dtLastBackup == DateTime.MinValue ? GenericTranslateManager.Instance.getValueByKey("IDS_BACK_044") : string.Format(CultureInfo.CurrentUICulture, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_047"), dtLastBackup.ToShortDateString(), Common.Backup.SchedulePresenter.RenderHour(dtLastBackup.Hour, dtLastBackup.Minute));
                UILoger.Log("RenderProfile : LastBackup is assigned");
                // Pulse receives the scheduler type as an int plus the next run time, but only
                // when a scheduler exists. NextBackup below falls back to IDS_BACK_045 when the
                // scheduler is null, its Type is NONE, or Next is MinValue.
                if (scheduler != null)
                {
                    // Update Scheduler in PulseInfo
                    PulseXmlManager.GetInstance().PulseInfo.NextFfbType = (int)scheduler.Type;
                    PulseXmlManager.GetInstance().PulseInfo.NextFfb = scheduler.Next;
                    PulseXmlManager.GetInstance().SavePulseInfo();
                }

                //Next Backup
                this.NextBackup = scheduler == null || scheduler.Type == SchedulerType.NONE || scheduler.Next == DateTime.MinValue
                                          ? GenericTranslateManager.Instance.getValueByKey("IDS_BACK_045")
                                          : string.Format(CultureInfo.CurrentUICulture, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_047"), scheduler.Next.ToShortDateString(), Common.Backup.SchedulePresenter.RenderHour(scheduler.Next.Hour, scheduler.Next.Minute));
                UILoger.Log("RenderProfile : Next backup is assigned");
            }

            // Runs in both branches, so it receives a null scheduler when no profile exists.
            this.CurrentSchedule = Common.Backup.SchedulePresenter.RenderSchedule(scheduler);

            // Must follow the ProfileInfo assignment above, since RenderContent reads the
            // profile's category flags.
            this.RenderContent();
            UILoger.Log("DataBackupMainViewModel : Render profil leave");
        }

        /// <summary>
        /// Adds one label per enabled category in a fixed order, plus one label when the profile's
        /// file list is non-empty. When nothing applies, the single IDS_BKP_319 entry is used. For
        /// example, IsPicture and IsEmail set with no files gives two entries, IDS_BACK_010 then
        /// IDS_BACK_063.
        /// </summary>
        private void RenderContent()
        {
            // Empties the currently bound collection first; the new one is assigned at the end.
            this.BackupContent.Clear();
            ObservableCollection<StringWrapper> content = new ObservableCollection<StringWrapper>();

            if (this.ProfileInfo != null)
            {
                // Display selected type of file
                if (this.ProfileInfo.IsPicture)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_010") });
                }

                if (this.ProfileInfo.IsAudio)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_011") });
                }

                if (this.ProfileInfo.IsVideo)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_012") });
                }

                if (this.ProfileInfo.IsDocument)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_048") });
                }

                if (this.ProfileInfo.IsEmail)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_063") });
                }

                if (this.ProfileInfo.IsFinancial)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_064") });
                }

                if (this.ProfileInfo.ListFiles.Count > 0)
                {
                    content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_065") });
                }
            }

            if (content.Count == 0)
            {
                content.Add(new StringWrapper { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BKP_319") });
            }

            this.BackupContent = content;
        }

        private void DataBackupMainViewModelLocalBackupVolumeMountPointUpdated(object sender, EventArgs args)
        {
            // The work is queued on the application dispatcher with BeginInvoke, so it runs later
            // on the UI thread and the handler returns immediately.
            Application.Current.Dispatcher.BeginInvoke(
              new Action(() =>
                {
                    // A fresh profile is loaded only to copy its DestinationFolder into the
                    // existing profile; the other members of the current profile are kept.
                    ProfileInfo profile = ProfileManagement.LoadProfileInfo();
                    // Returns when either the saved profile or the current profile is missing.
                    if (profile == null || this.profileInfo == null)
                    {
                        return;
                    }

                    this.profileInfo.DestinationFolder = profile.DestinationFolder;
                    // Recomputes the volume information for the new folder before the readiness
                    // check compares the stored mount point.
                    this.profileInfo.SetVolumeInformation();
                    this.DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(this.ProfileInfo.DestinationFolder);
                    this.CheckDestinationFolder();
                }));
        }

        private void DataBackupMainViewModelDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // The detection arguments are not used; every drive change triggers a full re-check.
            this.CheckDestinationFolder();
        }

        private void OpenEditExclusion(object o)
        {
            // Each navigation builds a new view with a new view model, so the target screen loads
            // its own state afresh.
            DataBackupContentView newView = new DataBackupContentView { VM = new ContentViewModel() };
            ViewBase.ChangeSubView(newView, true);
        }

        private void OpenEditFrequency(object o)
        {
            FrequencyView frequencyView = new FrequencyView { VM = new FrequencyViewModel() };
            ViewBase.ChangeSubView(frequencyView, true);
        }

        private void GoBack(object o)
        {
            // Returns to the local data backup main screen through the same sub-view switch.
            LocalDataBackupMainView uc = new LocalDataBackupMainView();
            uc.VM = new LocalDataBackupMainViewModel();
            ViewBase.ChangeSubView(uc, true);
        }

        private void OpenEditLocation(object o)
        {
            // Opens the folder picker owned by the main window, with the IDS_BACK_066 text.
            using (syrevanFolderBrowserDialog folderBrowserDialog = new syrevanFolderBrowserDialog(Application.Current.MainWindow, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_066")))
            {
                bool? result = folderBrowserDialog.ShowDialog(true, true, false);

                // A null or false result means the user cancelled, and the profile stays
                // unchanged.
                if (result.HasValue && result.Value)
                {
                    // The new folder is applied and its volume data recomputed before saving, so
                    // the saved profile holds the mount point the readiness check compares
                    // against.
                    this.ProfileInfo.DestinationFolder = folderBrowserDialog.SelectedPath;
                    this.ProfileInfo.SetVolumeInformation();
                    // The displayed path changes only when the save succeeds, although the
                    // in-memory profile already holds the new folder either way.
                    if (ProfileManagement.SaveProfileInfo(this.ProfileInfo))
                    {
                        this.DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(this.ProfileInfo.DestinationFolder);
                    }

                    // The self-assignment raises PropertyChanged for ProfileInfo, so bindings to
                    // its members refresh.
                    this.ProfileInfo = this.ProfileInfo;
                }
            }

            // Runs even when the dialog is cancelled, so readiness and Pulse info are refreshed
            // each time.
            this.CheckDestinationFolder();
        }

        private void OpenCreate(object o)
        {
            BackupProcessView newView = new BackupProcessView { VM = new CreateProcessViewModel() };
            ViewBase.ChangeSubView(newView, true);
        }

        private void OpenBack(object o)
        {
            // Unlike the other commands, this replaces the main window's placeholder content with
            // an animated switch to the Home screen.
            ContentControl container = MainWindow.GetInstance().Placeholder;
            Home menu = new Home();
            menu.VM = new HomeViewModel();

            AnimationHelper.ChangeView(container, menu);
        }

        #endregion
    }
}
