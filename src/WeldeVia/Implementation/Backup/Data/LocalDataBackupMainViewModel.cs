/*
 * Drives the local data backup main screen. It summarizes the local backup schedule and the CDP
 * schedule, reports whether each target drive is reachable, and routes commands to the views for
 * settings, exclusions, launching a backup and upgrading. The constructor wires the commands,
 * subscribes to drive detection events and calls RefreshDataContent, and every drive event re-runs
 * both summary methods so the readiness flags and texts follow drives being attached or removed.
 * CDP availability comes from UpgradeHandler.IsSystemUpgraded, and the enabled flag lives in the
 * LocalCDPEnabled registry value, which is read or written by the LocalCDPEnabled property,
 * SummaryCDPScheduleInfo and UpdateService. Turning CDP on or off persists the flag, refreshes
 * protection index data in Pulse and the dashboard, then queues UpdateService on the thread pool
 * to start, notify or stop the CDP service.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DsProtectionIndex;
using STCDPIndexManagement;
using STCommonData.Context;
using STUIComponents.Upgrade;
using STUICore.ActivityLog;
using STUICore.Backup;
using STUICore.Backup.Cdp;
using STUICore.Backup.DataBackup;
using STUICore.Core;
using STUICore.DashBoard;
using STUICore.Logging;
using STUICore.Pipe;
using STUICore.Pulse;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Backup.CDP;
using WeldeVia.Implementation.Common.Backup;
using WeldeVia.Implementation.Upgrade;
using STUIViews.Backup.CDP;
using STUIViews.Backup.DataBackup;
using STUIViews.Upgrade;
using TranslateFrmk;
using UserControl = System.Windows.Controls.UserControl;

namespace WeldeVia.Implementation.Backup.Data
{
    /// <summary>
    /// ViewModel for LocalDataBackupMainView
    /// </summary>
    public class LocalDataBackupMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing dependency property for ShowUpgrade, default false; RefreshDataContent sets it
        /// to the inverse of CDPIsAllowed.
        /// </summary>
        private static readonly DependencyProperty ShowUpgradeProperty =
            DependencyProperty.Register("ShowUpgrade", typeof (bool), typeof (LocalDataBackupMainViewModel),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Backing field for DataBackupDriveIsReady; the constructor sets it true and
        /// SummaryLocalBackupScheduleInfo then recomputes it from the profile and the attached
        /// drives.
        /// </summary>
        private bool dataBackupDriveIsReady;
        #region Commands

        /// <summary>
        /// Open edition of CDP Settings
        /// </summary>
        public ICommand OpenEditCDPSettingsCommand { get; private set; }

        /// <summary>
        /// Open edition of Local Backup Settings
        /// </summary>
        public ICommand OpenEditLocalBackupSettingsCommand { get; private set; }

        /// <summary>
        /// Open edition of Exclusion for Local Backup Settings.
        /// </summary>
        public ICommand OpenEditExclusionLocalBackupCommand { get; private set; }

        /// <summary>
        /// Open edition of Exclusion for CDP
        /// </summary>
        public ICommand OpenEditExclusionCDPCommand { get; private set; }

        /// <summary>
        /// Launch command
        /// </summary>
        public ICommand LaunchLocalBackupCommand { get; private set; }

        /// <summary>
        /// Does not change LocalCDPEnabled itself: EnableDisableCDP writes an activity log entry
        /// matching the current value and re-renders the CDP summary.
        /// </summary>
        public ICommand EnableDisableCDPCommand { get; private set; }

        /// <summary>
        /// Replaces the main view with the upgrade screen, asking it to continue to the LocalCDP
        /// view.
        /// </summary>
        public ICommand OpenUpgradeCommand { get; private set; }

        public bool ShowUpgrade
        {
            // Stored through GetValue and SetValue instead of a plain field, so it is read and
            // written with dependency property rules rather than OnPropertyChanged.
            get { return (bool) GetValue(ShowUpgradeProperty); }
            set { this.SetValue(ShowUpgradeProperty, value); }
        }

        public bool DataBackupDriveIsReady
        {
            get { return dataBackupDriveIsReady; }
            set
            {
                // PropertyChanged is raised only on a real change, so repeated drive events that
                // recompute the same result do not refresh bindings.
                if (value != dataBackupDriveIsReady)
                {
                    dataBackupDriveIsReady = value;
                    OnPropertyChanged("DataBackupDriveIsReady");
                }
            }
        }

        private bool cdpDriveIsReady;

        /// <summary>
        /// The constructor sets this true, and no other code in this class assigns it.
        /// </summary>
        public bool CDPDriveIsReady
        {
            get { return cdpDriveIsReady; }
            set
            {
                if (value != cdpDriveIsReady)
                {
                    cdpDriveIsReady = value;
                    OnPropertyChanged("CDPDriveIsReady");
                }
            }
        }

        private string toolTipErrMessage;

        /// <summary>
        /// Assigned only when the local backup drive is found not ready, so it keeps its last text
        /// after the drive becomes ready again.
        /// </summary>
        public string ToolTipErrMessage
        {
            get { return toolTipErrMessage; }
            set
            {
                if (toolTipErrMessage != value)
                {
                    toolTipErrMessage = value;
                    OnPropertyChanged("ToolTipErrMessage");
                }
            }
        }

        private string toolTipErrMessage2;

        /// <summary>
        /// Filled by CheckCanSave: cleared when a CDP destination is set, then given IDS_ERR_043
        /// for an unreachable target or IDS_ERR_042 for a missing destination.
        /// </summary>
        public string ToolTipErrMessage2
        {
            get { return toolTipErrMessage2; }
            set
            {
                if (toolTipErrMessage2 != value)
                {
                    toolTipErrMessage2 = value;
                    OnPropertyChanged("ToolTipErrMessage2");
                }
            }
        }

        /// <summary>
        /// Cached copy of the LocalCDPEnabled registry value; refreshed by the getter and by
        /// SummaryCDPScheduleInfo, and forced to false there when the system is not upgraded.
        /// </summary>
        private bool localCDPEnabled;

        /// <summary>
        /// CDP should be activated
        /// </summary>
        public bool LocalCDPEnabled
        {
            get
            {
                // When upgraded, every read goes back to the registry; bool.TryParse leaves the
                // field false if the value is missing or not "True"/"False". When not upgraded,
                // the last cached value is returned.
                if (UpgradeHandler.IsSystemUpgraded())
                {
                    bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled"), out localCDPEnabled);
                }

                return localCDPEnabled;
            }
            set
            {
                // Writes are ignored entirely when the system is not upgraded, and an unchanged
                // value does nothing.
                if (UpgradeHandler.IsSystemUpgraded())
                {
                    if (value != localCDPEnabled)
                    {
                        // Order matters: the registry is written first, then the Pulse flag is
                        // set, the protection index is recomputed and copied to Pulse and the
                        // dashboard, both are saved, and only then is the service update queued;
                        // the property notification fires before that background work finishes.
                        localCDPEnabled = value;
                        //writeIn registry
                        RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled",
                                                               localCDPEnabled.ToString());

                        //update Pulse
                        PulseXmlManager.GetInstance().PulseInfo.IsCdpActivated = localCDPEnabled;
                        //ProtectionIndex
                        DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                        //ProtectionIndex pulse
                        PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                        //Protection index Dashboard
                        DashBoardInfo db = DashBoardInfoHandler.GetDashBoardInfo();
                        db.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                        DashBoardInfoHandler.SaveDashBoardInfo(db);
                        PulseXmlManager.GetInstance().SavePulseInfo();
                        UpdateServiceState();
                        OnPropertyChanged("LocalCDPEnabled");
                    }
                }
            }
        }

        /// <summary>
        /// Recomputed from UpgradeHandler.IsSystemUpgraded by both RefreshDataContent and
        /// SummaryCDPScheduleInfo; its setter is private, so notifications are raised by hand.
        /// </summary>
        public bool CDPIsAllowed { get; private set; }

        /// <summary>
        /// Rendered schedule text for local backup, or the IDS_BACK_046 text when no profile or
        /// schedule exists.
        /// </summary>
        public string SummaryLocalBackupSchedule { get; private set; }

        /// <summary>
        /// Rendered CDP schedule text, or the IDS_TOAST_102 text when CDP is disabled or not
        /// allowed.
        /// </summary>
        public string SummaryCDPSchedule { get; private set; }

        #endregion

        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        public LocalDataBackupMainViewModel()
        {
            UILoger.Log("LocalDataBackupMainView : Ctor enter");
            // Both drives start as ready until the summaries check the real state.
            CDPDriveIsReady = true;
            OpenEditCDPSettingsCommand = new DelegateCommand<object>(OpenEditCDPSettings, OnCanOpenCDPSettings);
            OpenEditLocalBackupSettingsCommand = new DelegateCommand<object>(OpenEditLocalBackupSettings,
                OnCanEditLocalBackupSettings);
            OpenEditExclusionLocalBackupCommand = new DelegateCommand<object>(OpenEditExclusionLocalBackup,
                OnCanOpenEditExclusionLocalBackup);
            OpenEditExclusionCDPCommand = new DelegateCommand<object>(OpenEditExclusionCDP,
                OnCanOpenEditExclusionCDP);
            EnableDisableCDPCommand = new DelegateCommand<object>(EnableDisableCDP, OnCanEnableDisableCDP);
            LaunchLocalBackupCommand = new DelegateCommand<object>(LaunchLocalBackup, OnCanLaunchLocalBackup);
            OpenUpgradeCommand = new DelegateCommand<object>(OpenUpgrade, OnCanOpenUpgrade);

            DataBackupDriveIsReady = true;

            // All three drive kinds share one handler; the SystemDeviceHelper instance keeps this
            // view model reachable through these delegates until ClearEvent removes them.
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent +=
                LocalDataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent +=
                LocalDataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent +=
                LocalDataBackupMainViewModelDriveDetectionEvent;
            // Runs last so that the commands and subscriptions already exist when the first
            // summaries are built.
            RefreshDataContent();
        }


        public override void RefreshDataContent()
        {
            // ShowUpgrade is always the opposite of CDPIsAllowed, so the upgrade prompt appears
            // only when CDP cannot be used.
            CDPIsAllowed = UpgradeHandler.IsSystemUpgraded();
            ShowUpgrade = !CDPIsAllowed;
            // The two notifications are raised synchronously on the application dispatcher thread,
            // so callers on other threads still update bindings on the UI thread.
            Application.Current.Dispatcher.Invoke(new global::System.Action(() =>
                                                                        {
                                                                            OnPropertyChanged("CDPIsAllowed");
                                                                            OnPropertyChanged("ShowUpgrade");
                                                                        }));

            // SummaryCDPScheduleInfo recomputes CDPIsAllowed again and raises its notification a
            // second time.
            SummaryLocalBackupScheduleInfo();
            SummaryCDPScheduleInfo();
        }

        /// <summary>
        /// Unsubscribe from drive detection events
        /// </summary>
        public override void ClearEvent()
        {
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent -=
                LocalDataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent -=
                LocalDataBackupMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent -= LocalDataBackupMainViewModelDriveDetectionEvent;
        }

        #endregion

        #region Events

        /// <summary>
        /// Sender and arguments are ignored: any external, removable or fixed drive event re-runs
        /// both summaries, which re-read the profiles and rescan every drive.
        /// </summary>
        private void LocalDataBackupMainViewModelDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // Summary local Backup
            SummaryLocalBackupScheduleInfo();
            // Summary CDP
            SummaryCDPScheduleInfo();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Restart or start the service if needed
        /// </summary>
        private void UpdateServiceState()
        {
            // Queued on the thread pool so that registry, Pulse and service calls do not block the
            // caller; the method returns before any of that work starts.
            ThreadPool.QueueUserWorkItem(UpdateService);
        }

        private void UpdateService(object state)
        {
            CDPBackupServiceManager BackupServiceManager = null;
            try
            {
                // Directory that holds the CDP controller executable, read from the registry.
                string dirCDPApp =
                    RegistryHelper.ReadInRegistryDataSafe("LocalCDPAppPath").ToString(
                        CultureInfo.InvariantCulture);
                // LocalCDPEnabled is read through the getter, which re-reads the registry when the
                // system is upgraded, so this writes back the value already stored.
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", LocalCDPEnabled.ToString());
                //update Pulse
                PulseXmlManager.GetInstance().PulseInfo.IsCdpActivated = localCDPEnabled;
                //ProtectionIndex
                DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                //ProtectionIndex pulse
                PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                //Protection index Dashboard
                DashBoardInfo db = DashBoardInfoHandler.GetDashBoardInfo();
                db.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                DashBoardInfoHandler.SaveDashBoardInfo(db);
                PulseXmlManager.GetInstance().SavePulseInfo();
                BackupServiceManager = new CDPBackupServiceManager();
                // Publishes the controller path in the shared WorkContext settings under
                // CDPBackupServiceExePath before the manager is asked to start or stop the
                // service.
                WorkContext.Instance.ContextSettings["CDPBackupServiceExePath"] = Path.Combine(dirCDPApp,
                    "CDPControler.exe");
                CDPProfileInfo profile = CDPProfileManagement.LoadProfileInfo();
                // Outcomes: profile with files and CDP enabled notifies a running service or
                // starts a stopped one; enabled false stops a running service; no profile or an
                // empty file list stops a running service.
                if (profile != null && profile.ListFiles.Count > 0)
                {
                    UILoger.Log("Notify CDP Controler");

                    if (LocalCDPEnabled)
                    {
                        if (BackupServiceManager.ServiceState == enumCDPBackupServiceState.on)
                        {
                            BackupServiceManager.NotifySettingsUpdate();
                        }
                        else
                        {
                            BackupServiceManager.StartService();
                        }
                    }
                    else
                    {
                        if (BackupServiceManager.ServiceState == enumCDPBackupServiceState.on)
                            BackupServiceManager.StopService();
                    }
                }
                else
                {
                    UILoger.Log("Profile not set.", LogLevelEnum.W);
                    if (BackupServiceManager.ServiceState == enumCDPBackupServiceState.on)
                        BackupServiceManager.StopService();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning and the method returns early, so the
                // CDPSettingsChanged toaster message is not sent.
                UILoger.Log("Unable to update CDP service state " + ex.Message, LogLevelEnum.W);
                return;
            }
            finally
            {
                BackupServiceManager = null;
            }
            // Reached only when the try block completes, including the paths where the service was
            // already stopped and nothing changed.
            PipeClient.sendMsg(WCFComm.ToasterMessageEnum.CDPSettingsChanged_Successfully.ToString());
        }

        /// <summary>
        /// Retrieve and display Summary for Local Backup Schedule
        /// </summary>
        private void SummaryLocalBackupScheduleInfo()
        {
            UILoger.Log("LocalDataBackupMainViewModel : Render Local Backup Summary Schedule Info");
            // Local backup profile; without it or without a schedule, the drive is reported not
            // ready and the fallback text is shown.
            ProfileInfo profile = ProfileManagement.LoadProfileInfo();
            if (profile != null && profile.SchedulerInfo != null)
            {
                if (!String.IsNullOrEmpty(profile.DestinationFolder))
                {
                    string currentMountPoint = string.Empty;
                    // Root of the destination path, for example "E:\Backup" gives "E:\", compared
                    // against each drive root below.
                    string driveLetter = Path.GetPathRoot(profile.DestinationFolder);

                    try
                    {
                        // Only the drive whose root matches the destination root sets
                        // currentMountPoint; if none matches it stays empty, so the drive is later
                        // reported not ready.
                        foreach (var d in DriveInfo.GetDrives())
                        {
                            if (d.RootDirectory.Root.ToString() == driveLetter)
                            {
                                VolumeDataEx objVolumeData = new VolumeDataEx();
                                objVolumeData.Initialize(d.RootDirectory.Root.ToString());
                                currentMountPoint = objVolumeData.VolumeID;
                            }
                        }

                        // Normalizes the trailing backslash to the stored form, for example a
                        // stored "\\?\Volume{id}\" and a detected "\\?\Volume{id}" compare equal
                        // once "\" is appended.
                        if (profile.VolumeMountPoint.EndsWith("\\"))
                        {
                            if (!currentMountPoint.EndsWith("\\"))
                            {
                                currentMountPoint += "\\";
                            }
                        }
                        else
                        {
                            // The length check keeps a lone "\" intact rather than trimming it to
                            // an empty string.
                            if (currentMountPoint.Length > 1 && currentMountPoint.EndsWith("\\"))
                            {
                                currentMountPoint = currentMountPoint.Substring(0, currentMountPoint.Length - 1);
                            }
                        }
                    }
                    catch
                    {
                        // Failures here (drive enumeration, volume lookup, or a null
                        // VolumeMountPoint) are logged and swallowed; currentMountPoint then
                        // usually fails the comparison below.
                        UILoger.Log("Unable to update volume mount point", LogLevelEnum.I);
                    }

                    // Ready only when the detected volume ID equals the one saved in the profile
                    // and the destination folder exists, so a different disk mounted on the same
                    // letter counts as not ready.
                    DataBackupDriveIsReady = (profile.VolumeMountPoint == currentMountPoint &&
                                              Directory.Exists(profile.DestinationFolder));
                }
                else
                {
                    DataBackupDriveIsReady = false;
                }

                // The schedule is rendered whether or not the drive is ready.
                SummaryLocalBackupSchedule = SchedulePresenter.RenderSchedule(profile.SchedulerInfo);
            }
            else
            {
                DataBackupDriveIsReady = false;
                SummaryLocalBackupSchedule = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_046");
            }
            // Covers both the missing-profile branch and an unreachable destination.
            if (!DataBackupDriveIsReady)
            {
                ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043");
            }
            // Needed because SummaryLocalBackupSchedule has a private setter that raises no
            // notification.
            OnPropertyChanged("SummaryLocalBackupSchedule");
        }

        /// <summary>
        /// Retrieve and display Summary for CDP Schedule
        /// </summary>
        private void SummaryCDPScheduleInfo()
        {
            // Re-evaluated on every call so that an upgrade done while the view is open takes
            // effect on the next drive event or toggle.
            CDPIsAllowed = UpgradeHandler.IsSystemUpgraded();
            CDPProfileInfo profile = CDPProfileManagement.LoadProfileInfo();
            if (profile != null)
            {
                // Copies the CDP version count to Pulse; Pulse is saved even when no CDP profile
                // exists.
                PulseXmlManager.GetInstance().PulseInfo.CdpVersionCount = profile.VersionsToSave;
            }
            PulseXmlManager.GetInstance().SavePulseInfo();
            if (CDPIsAllowed)
            {
                UILoger.Log("LocalDataBackupMainViewModel : Render CDP Summary Schedule Info");
                // Writes the field directly from the registry, bypassing the setter and its
                // registry, Pulse and service side effects.
                bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled"),
                              out localCDPEnabled);

                if (localCDPEnabled)
                {
                    // When CDP is enabled but no profile or schedule exists, SummaryCDPSchedule
                    // keeps whatever text it had before.
                    if (profile != null && profile.SchedulerInfo != null)
                    {
                        SummaryCDPSchedule = WeldeVia.Implementation.Backup.CDP.CDPMainViewModel.RenderSchedulerInfoProfile(profile);
                    }
                }
                else
                {
                    SummaryCDPSchedule = GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_102");
                }
            }
            else
            {
                // Forced to false so the cached flag matches the disabled state when the system is
                // not upgraded.
                localCDPEnabled = false;
                SummaryCDPSchedule = GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_102");
            }

            // All three are raised together because none of these properties raise notifications
            // when this method changes them.
            OnPropertyChanged("CDPIsAllowed");
            OnPropertyChanged("LocalCDPEnabled");
            OnPropertyChanged("SummaryCDPSchedule");
        }

        /// <summary>
        /// Returns true only when the CDP destination is set, the destination folder exists, and,
        /// if the CDPTargetMedia registry value holds a volume, the drive holding the destination
        /// reports that same volume ID; ToolTipErrMessage2 explains a false result.
        /// </summary>
        private bool CheckCanSave(CDPProfileInfo pi)
        {
            bool cancheck = false;

            if (!String.IsNullOrEmpty(pi.DestinationFolder))
            {
                ToolTipErrMessage2 = string.Empty;

                string currentMountPoint = string.Empty;
                string driveLetter = Path.GetPathRoot(pi.DestinationFolder);

                string volumeMountPoint = string.Empty;
                try
                {
                    // Takes the first ";"-separated entry, for example "A;B" gives "A"; if the
                    // read or split fails the value stays empty and the volume comparison is
                    // skipped.
                    volumeMountPoint = RegistryHelper.ReadInRegistryDataSafe("CDPTargetMedia").Split(new char[] { ';' })[0];
                }
                catch
                {
                    UILoger.Log("Unable to retrieve volume mount point", LogLevelEnum.W);
                }
                // Starts true so that, with no stored target volume, only the folder existence
                // check decides the result.
                bool isConnected = true;
                try
                {
                    if (!string.IsNullOrEmpty(volumeMountPoint))
                    {

                        foreach (var d in DriveInfo.GetDrives())
                        {
                            if (d.RootDirectory.Root.ToString() == driveLetter)
                            {
                                VolumeDataEx objVolumeData = new VolumeDataEx();
                                objVolumeData.Initialize(d.RootDirectory.Root.ToString());
                                currentMountPoint = objVolumeData.VolumeID;
                            }
                        }

                        // Same trailing-backslash normalization as in
                        // SummaryLocalBackupScheduleInfo, here against the registry value.
                        if (volumeMountPoint.EndsWith("\\"))
                        {
                            if (!currentMountPoint.EndsWith("\\"))
                            {
                                currentMountPoint += "\\";
                            }
                        }
                        else
                        {
                            if (currentMountPoint.Length > 1 && currentMountPoint.EndsWith("\\"))
                            {
                                currentMountPoint = currentMountPoint.Substring(0, currentMountPoint.Length - 1);
                            }
                        }

                        isConnected = (volumeMountPoint == currentMountPoint);
                    }
                }
                catch (Exception ex)
                {
                    // An exception leaves isConnected at its last value, true unless the
                    // comparison already ran.
                    UILoger.Log("Unable to update volume mount point " + ex.Message, LogLevelEnum.I);
                }

                cancheck = (isConnected && Directory.Exists(pi.DestinationFolder));
                if (!cancheck)
                {
                    ToolTipErrMessage2 = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043");
                }
            }
            else
            {
                // An empty destination always yields false with IDS_ERR_042.
                ToolTipErrMessage2 = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_042");
            }

            return cancheck;
        }

        #endregion

        #region Command methods

        private void OpenUpgrade(object o)
        {
            UpgradeMainViewModel vm = new UpgradeMainViewModel();
            // Tells the upgrade screen which view to show next.
            vm.NextView = UpgradeMainViewModel.ViewNeedUpgrade.LocalCDP;

            UpgradeMainView v = new UpgradeMainView();
            v.VM = vm;
            // Replaces the main view rather than the sub view, unlike the other commands here.
            ViewBase.ChangeMainView(v, true);
        }

        private bool OnCanOpenUpgrade(object o)
        {
            // This and the other can-execute handlers always return true, so every command is
            // always enabled.
            return true;
        }

        private void EnableDisableCDP(object o)
        {
            // When CDP is not allowed, nothing is logged and only the summary is refreshed.
            if (CDPIsAllowed)
            {
                if (LocalCDPEnabled)
                {
                    // The activity log text and flags follow the current LocalCDPEnabled value, so
                    // the entry reflects the state the toggle has already set.
                    WriteLogCdpHandler.AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_CDP_009"), true, false);
                }
                else
                {
                    WriteLogCdpHandler.AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_CDP_010"), false, true);
                }

            }
            SummaryCDPScheduleInfo();
        }

        private bool OnCanEnableDisableCDP(object o)
        {
            return true;
        }

        private void OpenEditExclusionLocalBackup(object o)
        {
            // The current sub view is passed into the new view model's constructor before the sub
            // view is replaced.
            ViewBase vb = ViewBase.CurrentSubView as ViewBase;

            ContentViewModel vm = new ContentViewModel(vb);
            DataBackupContentView v = new DataBackupContentView();
            v.VM = vm;
            // Changes the sub view, leaving the main view in place.
            ViewBase.ChangeSubView(v, true);
        }

        private bool OnCanOpenEditExclusionLocalBackup(object o)
        {
            return true;
        }

        private void OpenEditExclusionCDP(object o)
        {
            ViewBase vb = ViewBase.CurrentSubView as ViewBase;

            // Same pattern as the local backup exclusions, with the CDP content view and view
            // model.
            CDPContentViewModel vm = new CDPContentViewModel(vb);
            CDPContentView v = new CDPContentView();
            v.VM = vm;
            ViewBase.ChangeSubView(v, true);
        }

        private bool OnCanOpenEditExclusionCDP(object o)
        {
            return true;
        }

        private void LaunchLocalBackup(object o)
        {
            ViewBase vb = ViewBase.CurrentSubView as ViewBase;
            // Builds the backup process view with the current sub view and shows it.
            CreateProcessViewModel vm = new CreateProcessViewModel(vb);
            BackupProcessView v = new BackupProcessView();
            v.VM = vm;
            ViewBase.ChangeSubView(v, true);
        }

        private bool OnCanLaunchLocalBackup(object o)
        {
            return true;
        }

        private void OpenEditCDPSettings(object o)
        {
            // Opens the CDP settings screen with a new CDPMainViewModel each time.
            CDPMainView v2 = new CDPMainView();
            v2.VM = new CDPMainViewModel();
            ViewBase.ChangeSubView(v2, true);
        }

        private void OpenEditLocalBackupSettings(object o)
        {
            DataBackupMainView v = new DataBackupMainView();
            // Opens the local backup settings screen with a new DataBackupMainViewModel each time.
            v.VM = new DataBackupMainViewModel();
            ViewBase.ChangeSubView(v, true);
        }

        private bool OnCanEditLocalBackupSettings(object o)
        {
            return true;
        }

        private bool OnCanOpenCDPSettings(object o)
        {
            return true;
        }
        #endregion
    }
}
