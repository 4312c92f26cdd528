/*
 * Drives the CDP backup settings page. It loads a CDPProfileInfo, builds display lists of included
 * content and exclusions, fills a table of delay choices from app settings, and works out whether
 * the profile can be saved. Commands open the content, exclusion and location editors or leave the
 * page. The leaving paths save the profile and record the destination volume's serial number in
 * the registry; when the destination folder changed, GoBack first asks before CallMigration cleans
 * databases and restarts the service. Toggling CDPBackupEnabled writes the flag to the registry
 * and refreshes the protection index in pulse and dashboard data. It then queues a thread-pool job
 * that starts, stops or notifies the backup service and sends a pipe message on the UI thread.
 * Each instance subscribes to SystemDeviceHelper singleton events in its constructor and removes
 * them only in ClearEvent.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using STUIMvvmCommon.ViewModel;
using STUICore.Core;
using STUICore.Backup.Cdp;
using STUICore.Backup.DataBackup;
using TranslateFrmk;
using System.Configuration;
using System.Globalization;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using DbrResources;
using STUIViews;
using STUIViews.Backup.LocalDataBackup;
using STUIViews.Backup.CDP;
using WeldeVia.Implementation.Backup.Data;
using STUICore.Logging;
using DsProtectionIndex;
using STOLIndexManagement;
using STUIMvvmCommon;
using STUICore.Pipe;
using STCDPIndexManagement;
using STUICore.Pulse;
using STUICore.DashBoard;
using STCommonData.Context;
using System.Threading;
using WCFComm;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;

namespace WeldeVia.Implementation.Backup.CDP
{
    /// <summary>
    /// View model for the CDP settings page. Both constructors run the same setup and differ only
    /// in where the profile comes from and in the order DestinationFolder and the delay table are
    /// filled.
    /// </summary>
    public class CDPMainViewModel : ViewModelBase
    {
        #region fields

        // SIRCASTZFBP2012-1041 : Appliquer le ComboBox, bloquer l'enregistrement (bouton persistance) si pas de volume de backup
        private bool cdpBackupEnabled;
        /// <summary>
        /// True only when CheckCanSave finds a profile with at least one file and an existing
        /// destination folder. It is exposed through CDPCanSaveSettings, which raises change
        /// notification only on an actual change.
        /// </summary>
        private bool cdpCanSaveSettings;
        /// <summary>
        /// Holds the translated reason the profile cannot be saved. CheckCanSave writes it only on
        /// failure paths, so it keeps the last reason after the profile becomes valid.
        /// </summary>
        private string toolTipErrMessage;

        /// <summary>
        /// Profile being edited. The content and exclusion editors receive this same object, and
        /// every save path persists it with CDPProfileManagement.SaveProfileInfo.
        /// </summary>
        private CDPProfileInfo profileInfo;
        /// <summary>
        /// Both display collections are replaced wholesale by RenderContent rather than edited in
        /// place.
        /// </summary>
        private ObservableCollection<StringWrapper> exclusionsContent;
        private ObservableCollection<StringWrapper> backupContent;
        //SIRCASTZFBP2012-1228
        private string oldDestinationFolder;
        // SIRCASTZFBP2012-1284
        private string destinationFolder;
        // SIRCASTZFBP2012-2153
        private static Action ct;
        #endregion

        #region viewmodel creator

        /// <summary>
        /// Fixed choices for the number of versions to keep, exposed in this order through
        /// VersionCountList.
        /// </summary>
        private readonly int[] versionCountList = new int[] { 1, 3, 7, 16, 28, 32 };

        /// <summary>
        /// Creator
        /// </summary>
        public CDPMainViewModel()
        {
            // SIRCASTZFBP2012-1041
            CDPCanSaveSettings = true;

            // Subscribing to singleton events keeps this instance reachable until ClearEvent
            // removes the same handlers. Each constructor adds exactly one subscription per event,
            // so one ClearEvent call per instance balances them.
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent += CDPMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent += CDPMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent += CDPMainViewModelDriveDetectionEvent;

            // SIRCASTZFBP2012-1041
            SystemDeviceHelper.GetInstance().LocalCDPBackupVolumeMountPointUpdated += CDPMainViewModelLocalCDPBackupVolumeMountPointUpdated;

            // Every CanExecute callback returns true, so these commands are always enabled. None
            // of them consult CDPCanSaveSettings.
            OpenEditContentCommand = new DelegateCommand<object>(OpenEditContent, OnCanOpenEditContent);
            OpenEditExclusionsCommand = new DelegateCommand<object>(OpenEditExclusion, OnCanOpenEditExclusion);
            OpenEditLocationCommand = new DelegateCommand<object>(OpenEditLocation, OnCanOpenEditLocation);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            GoBackCommand = new DelegateCommand<object>(GoBack, OnCanGoBack);
            CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);

            exclusionsContent = new global::System.Collections.ObjectModel.ObservableCollection<StringWrapper>();
            backupContent = new global::System.Collections.ObjectModel.ObservableCollection<StringWrapper>();

            // Assigns the field directly, so none of the setter's registry, service or pulse side
            // effects run on load. A missing or unparsable value leaves it false, because TryParse
            // sets its out value to false on failure.
            bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled"), out cdpBackupEnabled);

            // The parameterless form always loads the stored profile.
            ProfileInfo = CDPProfileManagement.LoadProfileInfo();

            DelaysBetweenVersions = new Dictionary<int, string>();
            // The LocalDelaysBetweenVersions setting must be present, since ToString is called on
            // it directly. The culture argument has no effect on a string.
            string delaysConfig = ConfigurationManager.AppSettings["LocalDelaysBetweenVersions"].ToString(CultureInfo.InvariantCulture);

            // Builds the delay table from semicolon-separated integers. Example: "0;6;12" yields 0
            // → the IDS_OCDP_042 text, 6 → "6 " plus the IDS_BACK_023 text, and 12 → "12 " plus
            // the same text. Items that do not parse as int are skipped, and a repeated number
            // makes Dictionary.Add throw.
            string[] delaysItems = delaysConfig.Split(new[] { ';' });
            string hours = GenericTranslateManager.GetInstance().getValueByKey("IDS_BACK_023");
            int oTmpVal;
            foreach (string item in delaysItems)
            {
                if (int.TryParse(item, out oTmpVal))
                {
                    // Zero gets its own label, matching RenderSchedulerInfoProfile, which shows
                    // the same IDS_OCDP_042 text for a delay of zero or less.
                    if (oTmpVal == 0)
                    {
                        DelaysBetweenVersions.Add(oTmpVal,
                            GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_042"));
                    }
                    else
                    {
                        // Format "D" writes the plain integer, with a leading minus sign for a
                        // negative value.
                        DelaysBetweenVersions.Add(oTmpVal,
                            oTmpVal.ToString("D") + " " + hours);
                    }
                }
            }

            // Remembers the stored destination so GoBack can tell whether the user picked a new
            // folder and the migration prompt is needed.
            oldDestinationFolder = ProfileInfo.DestinationFolder;
            // SIRCASTZFBP2012-1284
            DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(ProfileInfo.DestinationFolder);
            // Fills the exclusion and content lists from the loaded profile. CheckCanSave then
            // sets CDPCanSaveSettings and, on failure, the tooltip text.
            RenderContent();
            // SIRCASTZFBP2012-1011
            CheckCanSave();
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but CDPCanSaveSettings is not preset;
        /// CheckCanSave at the end assigns it in every branch anyway.
        /// </summary>
        public CDPMainViewModel(CDPProfileInfo currentProfileInfo)
            : base()
        {
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent += CDPMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent += CDPMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent += CDPMainViewModelDriveDetectionEvent;

            // SIRCASTZFBP2012-1041
            SystemDeviceHelper.GetInstance().LocalCDPBackupVolumeMountPointUpdated += CDPMainViewModelLocalCDPBackupVolumeMountPointUpdated;

            OpenEditContentCommand = new DelegateCommand<object>(OpenEditContent, OnCanOpenEditContent);
            OpenEditExclusionsCommand = new DelegateCommand<object>(OpenEditExclusion, OnCanOpenEditExclusion);
            OpenEditLocationCommand = new DelegateCommand<object>(OpenEditLocation, OnCanOpenEditLocation);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            GoBackCommand = new DelegateCommand<object>(GoBack, OnCanGoBack);
            CancelContentSelectionCommand = new DelegateCommand<object>(CancelContentSelection, OnCanCancelContentSelection);

            exclusionsContent = new global::System.Collections.ObjectModel.ObservableCollection<StringWrapper>();
            backupContent = new global::System.Collections.ObjectModel.ObservableCollection<StringWrapper>();
            bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled"), out cdpBackupEnabled);

            // Uses the passed profile when it is not null, otherwise loads the stored one.
            ProfileInfo = currentProfileInfo ?? CDPProfileManagement.LoadProfileInfo();
            // SIRCASTZFBP2012-1284
            DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(ProfileInfo.DestinationFolder);

            DelaysBetweenVersions = new Dictionary<int, string>();
            // Same parsing as the parameterless constructor; CurrentCulture here and
            // InvariantCulture there make no difference, because string.ToString ignores the
            // provider.
            string delaysConfig = ConfigurationManager.AppSettings["LocalDelaysBetweenVersions"].ToString(CultureInfo.CurrentCulture);

            string[] delaysItems = delaysConfig.Split(new char[] { ';' });
            string hours = GenericTranslateManager.GetInstance().getValueByKey("IDS_BACK_023");
            int oTmpVal;
            foreach (string item in delaysItems)
            {
                if (int.TryParse(item, out oTmpVal))
                {
                    if (oTmpVal == 0)
                    {
                        DelaysBetweenVersions.Add(oTmpVal,
                            GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_042"));
                    }
                    else
                    {
                        DelaysBetweenVersions.Add(oTmpVal,
                            oTmpVal.ToString("D") + " " + hours);
                    }
                }
            }

            // Taken from the possibly caller-supplied profile, so GoBack treats that object's
            // destination as the old one rather than the stored one.
            oldDestinationFolder = ProfileInfo.DestinationFolder;
            RenderContent();
            // SIRCASTZFBP2012-1011
            CheckCanSave();

        }
        #endregion

        #region properties
        /// <summary>
        /// CDPBackupEnabled property
        /// </summary>
        public bool CDPBackupEnabled
        {
            get { return cdpBackupEnabled; }
            set
            {
                // Side effects run only on an actual change, so setting the same value again
                // neither rewrites the registry nor requeues the service update.
                if (value != cdpBackupEnabled)
                {
                    // The field is set before the registry write and the service queue, so both
                    // read the new value through the property.
                    cdpBackupEnabled = value;
                    // SIRCASTZFBP2012-2282
                    RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", CDPBackupEnabled.ToString());
                    // SIRCASTZFBP2012-2504
                    UpdateServiceState();

                    // Refreshes the protection index here on the UI thread, so the pulse and
                    // dashboard copies below are updated without waiting for the queued worker,
                    // which refreshes it again.
                    DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();

                    // SIRCASTZFBP2012-2585
                    PulseXmlManager.GetInstance().PulseInfo.IsCdpActivated = CDPBackupEnabled;
                    // SIRCASTZFBP2012-2749
                    PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;


                    // SIRCASTZFBP2012-3725
                    DashBoardInfo td = DashBoardInfoHandler.GetDashBoardInfo();
                    td.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                    // The dashboard record is read, changed and written back in full.
                    DashBoardInfoHandler.SaveDashBoardInfo(td);

                    // Persists both pulse fields set above in one save.
                    PulseXmlManager.GetInstance().SavePulseInfo();

                    OnPropertyChanged("CDPBackupEnabled");
                }

            }
        }

        /// <summary>
        /// CDPCanSaveSettings property
        /// </summary>
        public bool CDPCanSaveSettings
        {
            get
            {
                return cdpCanSaveSettings;
            }
            set
            {
                // The change check avoids redundant notifications when CheckCanSave reassigns the
                // same result.
                if (value != cdpCanSaveSettings)
                {
                    cdpCanSaveSettings = value;
                    OnPropertyChanged("CDPCanSaveSettings");

                }
            }
        }

        public string ToolTipErrMessage
        {
            get
            {
                return toolTipErrMessage;
            }
            set
            {
                // Raises notification on every set, even when the text is unchanged.
                toolTipErrMessage = value;
                OnPropertyChanged("ToolTipErrMessage");
            }
        }

        // SIRCASTZFBP2012-187 : Order value in combo box
        public int[] VersionCountList { get { return versionCountList; } }

        /// <summary>
        /// Command to open the Content edit view
        /// </summary>
        public ICommand OpenEditContentCommand { get; private set; }
        /// <summary>
        /// Command to change the backup location
        /// </summary>
        public ICommand OpenEditLocationCommand { get; private set; }
        /// <summary>
        ///Command for the view back to home page button
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }
        /// <summary>
        /// Command to open the Exclusion edit view
        /// </summary>
        public ICommand OpenEditExclusionsCommand { get; private set; }

        /// <summary>
        /// Command to open the previous view
        /// </summary>
        public ICommand GoBackCommand { get; private set; }
        /// <summary>
        /// Command to Cancel content selection
        /// </summary>
        public ICommand CancelContentSelectionCommand { get; private set; }

        public CDPProfileInfo ProfileInfo
        {
            get
            {
                return profileInfo;
            }
            set
            {
                // Replacing the profile only raises notification; RenderContent and CheckCanSave
                // are not rerun.
                profileInfo = value;
                OnPropertyChanged("ProfileInfo");
            }
        }

        /// <summary>
        /// Keys are delays parsed from configuration and values are their display labels; the
        /// constructor fills it once.
        /// </summary>
        public Dictionary<int, string> DelaysBetweenVersions { get; private set; }

        public ObservableCollection<StringWrapper> ExclusionsContent
        {
            get
            {
                return exclusionsContent;
            }
            set
            {
                exclusionsContent = value;
                OnPropertyChanged("ExclusionsContent");
            }
        }

        public ObservableCollection<StringWrapper> BackupContent
        {
            get
            {
                return backupContent;
            }
            set
            {
                backupContent = value;
                OnPropertyChanged("BackupContent");
            }
        }

        // SIRCASTZFBP2012-1284
        public string DestinationFolder
        {
            get
            {
                return destinationFolder;
            }
            set
            {
                // Display form of ProfileInfo.DestinationFolder, produced by
                // Helper.GetTranslatedPath. Every place here that changes the stored folder also
                // reassigns this, since nothing links the two automatically.
                destinationFolder = value;
                OnPropertyChanged("DestinationFolder");
            }
        }
        #endregion

        #region static methods
        ///SIRCASTZFBP2012-1184
        /// <summary>
        /// Render Scheduler Information for Profile
        /// </summary>
        /// <param name="targetProfile"></param>
        /// <returns></returns>
        public static String RenderSchedulerInfoProfile(CDPProfileInfo targetProfile)
        {
            string profile;

            // A null profile or a delay of zero or less falls to the single IDS_OCDP_042 text.
            // Example: a delay of 6 gives the IDS_OCDP_032 text, a space, 6, a space and the
            // IDS_BACK_023 text, formatted with the current culture.
            if (targetProfile != null && targetProfile.DelayBetweenVersions > 0)
            {
                // SIRCASTZFBP2012-1234
                profile = "{0} {1} {2}";
                profile = String.Format(CultureInfo.CurrentCulture, profile, GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_032"), targetProfile.DelayBetweenVersions, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_023"));
            }
            else
            {
                profile = GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_042");
            }
            return profile;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Removes the four handlers the constructor added. Without this call, the
        /// SystemDeviceHelper singleton keeps invoking this instance after its view is gone.
        /// </summary>
        public override void ClearEvent()
        {
            SystemDeviceHelper.GetInstance().LocalCDPBackupVolumeMountPointUpdated -= CDPMainViewModelLocalCDPBackupVolumeMountPointUpdated;
            SystemDeviceHelper.GetInstance().ExternalDriveDetectionEvent -= CDPMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().RemovableDriveDetectionEvent -= CDPMainViewModelDriveDetectionEvent;
            SystemDeviceHelper.GetInstance().FixedDriveDetectionEvent -= CDPMainViewModelDriveDetectionEvent;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Cancel content view
        /// </summary>
        /// <param name="o"></param>
        private static void CancelContentSelection(object o)
        {
            // Leaves without saving: the profile edits held in this view model are not written
            // before switching to the local data backup page.
            LocalDataBackupMainView view = new LocalDataBackupMainView();
            view.VM = new LocalDataBackupMainViewModel();
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// Can Open Edit Content
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private static bool OnCanOpenEditContent(object o)
        {
            // Returns true unconditionally, like every CanExecute callback here.
            return true;
        }

        private static bool OnCanOpenEditExclusion(object o)
        {
            return true;
        }
        /// <summary>
        /// Can command Cancel content view
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private static bool OnCanCancelContentSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Can Go back
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private static bool OnCanGoBack(object o)
        {
            return true;
        }

        /// <summary>
        /// Can Open Edit Location 
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private static bool OnCanOpenEditLocation(object o)
        {
            return true;
        }

        /// <summary>
        /// Can Open Back 
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        // SIRCASTZFBP2012-1041
        private void CDPMainViewModelDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
        }

        // SIRCASTZFBP2012-1041
        private void CDPMainViewModelLocalCDPBackupVolumeMountPointUpdated(object sender, EventArgs e)
        {
            // Reloads the stored profile only to read its destination. All other fields of the
            // in-memory ProfileInfo, including unsaved edits, are kept.
            CDPProfileInfo newProfileInfo = CDPProfileManagement.LoadProfileInfo();
            ProfileInfo.DestinationFolder = newProfileInfo.DestinationFolder;
            // Resetting the old folder as well means GoBack treats the new mount point as
            // unchanged and skips the migration prompt.
            oldDestinationFolder = ProfileInfo.DestinationFolder;

            // SIRCASTZFBP2012-1284
            DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(ProfileInfo.DestinationFolder);
        }


        /// SIRCASTZFBP2012-2504
        private void UpdateServiceState()
        {
            // Runs UpdateService on a thread-pool thread so the caller returns at once. The worker
            // reads cdpBackupEnabled and profileInfo as they are when it runs, not as they were
            // when queued.
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateService));
        }

        void UpdateService(object state)
        {
            // The whole body is wrapped, so any failure, including a null LocalCDPAppPath making
            // Path.Combine throw, is only logged as a warning. Steps completed before the failing
            // one stay done.
            try
            {
                // Repeats the registry and pulse updates of the CDPBackupEnabled setter, so
                // OpenBack, which reaches here without going through the setter, persists them
                // too.
                string folder = RegistryHelper.ReadInRegistryDataSafe("LocalCDPAppPath");
                // SIRCASTZFBP2012-3104 : Rennoro Backup CDP checkbox not migrate after upgrade
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", CDPBackupEnabled.ToString());

                // SIRCASTZFBP2012-2665
                PulseXmlManager.GetInstance().PulseInfo.CdpVersionCount = ProfileInfo.VersionsToSave;
                // SIRCASTZFBP2012-2585
                PulseXmlManager.GetInstance().PulseInfo.IsCdpActivated = CDPBackupEnabled;
                DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                // SIRCASTZFBP2012-2749
                PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                // SIRCASTZFBP2012-3725
                DashBoardInfo td = DashBoardInfoHandler.GetDashBoardInfo();
                td.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                DashBoardInfoHandler.SaveDashBoardInfo(td);
            

                PulseXmlManager.GetInstance().SavePulseInfo();
                UILoger.Log("Sending Protection Index Change Notification");

                #region ToasterMessageEnum.CDP_ACTIVATION_CHANGE
                // Invoke blocks this worker until the UI thread has sent the pipe message, so the
                // service calls below happen only after the notification is out.
                Application.Current.Dispatcher.Invoke(
                        global::System.Windows.Threading.DispatcherPriority.Normal,
                        new Action
                        (
                            delegate()
                            {
                                PipeClient.sendMsg(ToasterMessageEnum.CDP_ACTIVATION_CHANGE.ToString());  
                            }
                        )
                    );

                #endregion

                // SIRCASTZFBP2012-2021 : Use a UI helper dedicated to RENNORO BACKUP CDP Service Management
                CDPBackupServiceManager cdpServiceManager = new STCDPIndexManagement.CDPBackupServiceManager();
                // Stores the controller executable path in the shared WorkContext settings before
                // any start, stop or notify call below.
                WorkContext.Instance.ContextSettings["CDPBackupServiceExePath"] = Path.Combine(folder, "CDPControler.exe");

                // Not migrated yet - Profile was Save When Pressing Next
                if (profileInfo != null && profileInfo.ListFiles.Count > 0)
                {
                    // With a profile that lists at least one file: enabled and running →
                    // NotifySettingsUpdate; enabled and not running → StartService; disabled and
                    // running → StopService; disabled and stopped → nothing.
                    UILoger.Log("Notify CDP Controler");
                    if (cdpBackupEnabled)
                    {
                        if (cdpServiceManager.ServiceState == enumCDPBackupServiceState.RUNNING)
                        {
                            cdpServiceManager.NotifySettingsUpdate();
                        }
                        else
                        {
                            cdpServiceManager.StartService();
                        }
                    }
                    else
                    {
                        if (cdpServiceManager.ServiceState == enumCDPBackupServiceState.RUNNING)
                        {
                            cdpServiceManager.StopService();
                        }
                    }
                }
                else
                {
                    // Without a profile, or with an empty file list, the service is stopped if it
                    // is running, regardless of the enabled flag.
                    UILoger.Log("Profile isn't set.", LogLevelEnum.WARNING);

                    if (cdpServiceManager.ServiceState == enumCDPBackupServiceState.RUNNING)
                    {
                        cdpServiceManager.StopService();
                    }
                }
            }
            catch (Exception ex)
            {
                UILoger.Log("Unable to update CDP service state " + ex.Message, LogLevelEnum.WARNING);
            }
        }

        /// <summary>
        /// Render the content to display
        /// </summary>
        private void RenderContent()
        {
            // Empties the current collections first, so views bound to the old instances are
            // cleared before the new ones are assigned below.
            ExclusionsContent.Clear();
            BackupContent.Clear();

            // Exclusion flags come from a newly constructed CdpExcludeInfo, not from ProfileInfo.
            CdpExcludeInfo excludeInfo = new CdpExcludeInfo();

            ObservableCollection<StringWrapper> exclusions = new ObservableCollection<StringWrapper>();
            ObservableCollection<StringWrapper> inclusions = new ObservableCollection<StringWrapper>();

            // With no profile, neither list receives items here. The exclusion list then gets the
            // single fallback entry below, and the content list stays empty.
            if (ProfileInfo != null)
            {
                // Each set flag adds one translated label, in this fixed order. Example: with
                // ExcludeMusic and ExcludeEmails set, the list gets two entries, the IDS_BACK_011
                // text and then the IDS_BACK_063 text.
                if (excludeInfo.ExcludePictures)
                {
                    exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_010") });
                }
                if (excludeInfo.ExcludeMusic)
                {
                    exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_011") });
                }
                if (excludeInfo.ExcludeMovies)
                {
                    exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_012") });
                }
                if (excludeInfo.ExcludeDocuments)
                {
                    exclusions.Add(new StringWrapper() {Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_048")});
                }
                if (excludeInfo.ExcludeEmails)
                {
                    exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_063")});
                }
                if (excludeInfo.ExcludeFinancial)
                {
                    exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_064")});
                }
                if (excludeInfo.ExcludeByExtension)
                {
                    exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_CDP_017") });
                }

                // When a profile exists, the content list gets exactly one entry: IDS_BACK_065 if
                // the profile lists any files, otherwise IDS_CDP_018.
                if (profileInfo.ListFiles.Count > 0)
                {
                    inclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_065")});
                }
                else
                {
                    inclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_CDP_018")});
                }
            }

            // SIRCASTZFBP2012-1232
            if (exclusions.Count == 0)
            {
                // Keeps the exclusion list from ever being empty, so it holds at least the
                // IDS_CDP_019 text.
                exclusions.Add(new StringWrapper() { Value = GenericTranslateManager.Instance.getValueByKey("IDS_CDP_019")});
            }

            // Assigning through the properties raises change notification for both lists.
            ExclusionsContent = exclusions;
            BackupContent = inclusions;
        }

        /// <summary>
        /// Open the Content below the "Content for backup" banner
        /// </summary>
        /// <param name="o"></param>
        private void OpenEditContent(object o)
        {
            // Hands the editor the same ProfileInfo object this view model holds, not a reloaded
            // one.
            CDPContentView view = new CDPContentView();
            view.VM = new CDPContentViewModel(this.ProfileInfo);
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// Open the Exclusions below the "Content for backup" banner
        /// </summary>
        /// <param name="o"></param>
        private void OpenEditExclusion(object o)
        {
            // Same handoff as OpenEditContent, for the exclusion editor.
            CDPExcludeView view = new CDPExcludeView();
            view.VM = new CDPExcludeViewModel(this.ProfileInfo);
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// Go back the backup location view
        /// </summary>
        /// <param name="o"></param>
        private void GoBack(object o)
        {
            // SIRCASTZFBP2012-2665
            PulseXmlManager.GetInstance().PulseInfo.CdpVersionCount = ProfileInfo.VersionsToSave;
            // The version count is pushed to pulse data before any check, so it is saved even when
            // the conditions below keep the user on this page.
            PulseXmlManager.GetInstance().SavePulseInfo();

            // Without at least one file and a non-empty destination, nothing more happens: no
            // profile save and no navigation.
            if (profileInfo != null && profileInfo.ListFiles.Count() > 0 && !String.IsNullOrEmpty(profileInfo.DestinationFolder))
            {
                // An existing folder may need migration. A missing folder (the else branch) is
                // saved and left without prompting.
                if (Directory.Exists(profileInfo.DestinationFolder))
                {   // SIRCASTZFBP2012-1228 : l'utilisateur selectionne le meme chemin, inutile de migrer, on revient juste a la page d'accueil
                    // Case-insensitive comparison: old E:\CDP and new e:\cdp count as the same
                    // folder, so no prompt is shown. Otherwise a Yes/No box is shown and
                    // CallMigration receives the answer.
                    if (string.Compare(profileInfo.DestinationFolder, oldDestinationFolder, true) == 0)
                    {
                        // SIRCASTZFBP2012-1011 : Remove auto removable selection
                        CDPProfileManagement.SaveProfileInfo(ProfileInfo);

                        try
                        {
                            // Records the serial number of the destination's root volume under
                            // CDPTargetMediaEx; the same block follows each of the four profile
                            // saves here. Errors from Initialize are caught and logged, so
                            // navigation still happens.
                            if (Directory.Exists(ProfileInfo.DestinationFolder))
                            {
                                VolumeDataEx vd = new VolumeDataEx();
                                vd.Initialize(Path.GetPathRoot(ProfileInfo.DestinationFolder));

                                // SIRCASTZFBP2012-3014 : Upgrade was using an invalid cdp volume id. This value will allow the update process to update the correct value.                            
                                RegistryHelper.WriteInRegistryDataSafe("CDPTargetMediaEx", vd.VolumeSN.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                UILoger.Log("Unable to get Volume Information ! target is not available : " + ProfileInfo.DestinationFolder, LogLevelEnum.WARNING);
                            }
                        }
                        catch (Exception vde)
                        {
                            UILoger.Log("Unable to get Volume Information ! " + vde.Message, LogLevelEnum.ERROR);
                        }

                        // Returns to the local data backup page; this path does not queue the
                        // service update.
                        LocalDataBackupMainView view = new LocalDataBackupMainView();
                        view.VM = new LocalDataBackupMainViewModel();
                        ViewBase.ChangeSubView(view, true);

                    }
                    else
                    {
                        // on affiche la popup avant de migrer vraiment 

                        // SIRCASTZFBP2012-2936 : Avoid to close APP by credentials popup
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_CDP_011"), MessageBoxButton.YesNo, CallMigration);

                    }
                }
                else
                {   // SIRCASTZFBP2012-1011 : Remove auto removable selection
                    // Missing destination: the profile is still saved and the page left, and the
                    // volume block below only logs a warning because the folder does not exist.
                    CDPProfileManagement.SaveProfileInfo(ProfileInfo);

                    try
                    {
                        if (Directory.Exists(ProfileInfo.DestinationFolder))
                        {
                            VolumeDataEx vd = new VolumeDataEx();
                            vd.Initialize(Path.GetPathRoot(ProfileInfo.DestinationFolder));

                            // SIRCASTZFBP2012-3014 : Upgrade was using an invalid cdp volume id. This value will allow the update process to update the correct value.                            
                            RegistryHelper.WriteInRegistryDataSafe("CDPTargetMediaEx", vd.VolumeSN.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            UILoger.Log("Unable to get Volume Information ! target is not available : " + ProfileInfo.DestinationFolder, LogLevelEnum.WARNING);
                        }
                    }
                    catch (Exception vde)
                    {
                        UILoger.Log("Unable to get Volume Information ! " + vde.Message, LogLevelEnum.ERROR);
                    }

                    LocalDataBackupMainView view = new LocalDataBackupMainView();
                    view.VM = new LocalDataBackupMainViewModel();
                    ViewBase.ChangeSubView(view, true);
                }
            }
        }

        // SIRCASTZFBP2012-2936 : Avoid to close APP by credentials popup
        // SIRCASTZFBP2012-3724
        private bool CallMigration(MessageBoxResult callbackResult)
        {                   
            // Yes migrates in place and Cancel opens the migration process view. Any other answer
            // returns false, leaving the user on this page with nothing saved.
            switch (callbackResult)
            {
                case MessageBoxResult.Yes:
                    {
                        ///////////////////
                       // SIRCASTZFBP2012-3724
                        ///////////////////
                        CDPBackupServiceManager cdpServiceManager = new STCDPIndexManagement.CDPBackupServiceManager();

                        UILoger.Log("Stopping CDP Service before cleanup",LogLevelEnum.DEBUG);
                        // The service is stopped before either database is touched and is started
                        // again only after the save, so it is not running while the cleanup
                        // happens.
                        cdpServiceManager.StopService();

                        // SIRCASTZFBP2012-2962
                        STUICore.Backup.Cdp.CDPProfileManagement.CleanupDatabase(ProfileInfo.DestinationFolder, false);

                        // The new destination is cleaned first with false, then the old one with
                        // true; each flag is passed to CleanupDatabase as is.
                        STUICore.Backup.Cdp.CDPProfileManagement.CleanupDatabase(oldDestinationFolder, true);

                        // Saved only after both cleanups, then the volume serial is recorded as in
                        // GoBack.
                        CDPProfileManagement.SaveProfileInfo(ProfileInfo);
                        try
                        {
                            if (Directory.Exists(ProfileInfo.DestinationFolder))
                            {
                                VolumeDataEx vd = new VolumeDataEx();
                                vd.Initialize(Path.GetPathRoot(ProfileInfo.DestinationFolder));

                                // SIRCASTZFBP2012-3014 : Upgrade was using an invalid cdp volume id. This value will allow the update process to update the correct value.                            
                                RegistryHelper.WriteInRegistryDataSafe("CDPTargetMediaEx", vd.VolumeSN.ToString(CultureInfo.InvariantCulture));                                                                        
                            }
                            else
                            {
                                UILoger.Log("Unable to get Volume Information ! target is not available : "+ ProfileInfo.DestinationFolder, LogLevelEnum.WARNING);                                       
                            }
                        }
                        catch (Exception vde)
                        {
                            UILoger.Log("Unable to get Volume Information ! " + vde.Message, LogLevelEnum.ERROR);
                        }
                        ///////////////////
                        // SIRCASTZFBP2012-3724
                        ///////////////////
                        UILoger.Log("Restart CDP Service ", LogLevelEnum.DEBUG);
                        cdpServiceManager.StartService();
                        
                        // Navigation happens after the restart request.
                        LocalDataBackupMainView view = new LocalDataBackupMainView();
                        view.VM = new LocalDataBackupMainViewModel();
                        ViewBase.ChangeSubView(view, true);
                    }
                    break;
                case MessageBoxResult.Cancel:
                    {
                        // SIRCASTZFBP2012-2226
                        CDPMigrationProcessView view = new CDPMigrationProcessView();
                        // Hands the profile, the old folder and this view model's type to the
                        // migration process view; no cleanup or save happens here.
                        view.VM = new CDPMigrationProcessViewModel(this.ProfileInfo, oldDestinationFolder, this.GetType());
                        ViewBase.ChangeSubView(view, true);
                    }
                    break;
                default:
                    return false;
            }

            // True reports that a Yes or Cancel answer was handled.
            return true;

        }

        /// SIRCASTZFBP2012-654
        /// <summary>
        /// Change the destination media and update profile. 
        /// </summary>
        /// <param name="o"></param>
        private void OpenEditLocation(object o)
        {
            // Stays empty when the dialog is cancelled or the chosen folder no longer exists;
            // CheckCanSave then runs on the unchanged profile.
            string newVolumeMountPoint = string.Empty;

            using (syrevanFolderBrowserDialog fod = new syrevanFolderBrowserDialog(Application.Current.MainWindow, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_066")))
            {
                bool? cb = fod.ShowDialog(true, true, false);

                // A null or false dialog result changes nothing.
                if (cb.HasValue && cb.Value)
                {
                    if (Directory.Exists(fod.SelectedPath))
                    {
                        string path = String.Empty;
                        try
                        {
                            // Backups go in a CDP subfolder of the chosen folder; choosing F:\
                            // gives F:\CDP. If CreateDirectory throws, path already holds the
                            // combined value and is still assigned below, so CheckCanSave disables
                            // saving because the folder is missing.
                            path = Path.Combine(fod.SelectedPath, "CDP");
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoger.Log("Unable to add sub folder Path" + ex.Message);
                        }

                        // Only the in-memory profile changes. oldDestinationFolder keeps the
                        // previous value, so GoBack can detect the move.
                        ProfileInfo.DestinationFolder = path;

                        VolumeDataEx volumeEx = new VolumeDataEx();
                        // Root of the new folder, e.g. F:\ for F:\CDP.
                        string mountPoint = Path.GetPathRoot(ProfileInfo.DestinationFolder);
                        
                        volumeEx.Initialize(mountPoint);

                        newVolumeMountPoint = volumeEx.VolumeID;
                        // Refreshes the display path to match the new stored folder.
                        DestinationFolder = STUICore.Core.Helper.GetTranslatedPath(ProfileInfo.DestinationFolder);
                    }
                }
            }

            //SIRCASTZFBP2012-2009
            CheckCanSave(newVolumeMountPoint);
        }

        /// <summary>
        /// SIRCASTZFBP2012-1011
        /// </summary>
        /// <param name="newVolumeMountPoint"></param>
        private void CheckCanSave(string newVolumeMountPoint = "")
        {

            // SIRCASTZFBP2012-1075 : re-crit CDP validation
            // Conditions : [-**Content**] => Content >0, [-**Location**] => Directory exists
            if (profileInfo != null && profileInfo.ListFiles.Count() > 0 && !String.IsNullOrEmpty(profileInfo.DestinationFolder) && Directory.Exists(profileInfo.DestinationFolder)
                )
            {
                // SIRCASTZFBP2012-3274
                bool cb = true;

                // The folder existence was just checked in the condition above, so this is true
                // unless the folder disappears in between.
                CDPCanSaveSettings = cb && Directory.Exists(ProfileInfo.DestinationFolder);

                if (!CDPCanSaveSettings)
                {
                    // SIRCASTZFBP2012-1239
                    ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043");// RennoRo Backup CDP content is not valid or destination location is not valid.
                }
            }
            else
            {
                // Otherwise saving is disabled and the tooltip gets the first failing reason, in
                // this order: no profile, no files, empty location, missing folder. The first two
                // share IDS_ERR_041.
                CDPCanSaveSettings = false;

                if (profileInfo == null)
                {
                    // SIRCASTZFBP2012-1239
                    ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_041");// RennoRo Backup CPD Content is not valid
                }
                else if (profileInfo.ListFiles.Count() == 0)
                {
                    // SIRCASTZFBP2012-1239
                    ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_041");// RennoRo Backup CPD Content is not valid
                }

                else if (String.IsNullOrEmpty(profileInfo.DestinationFolder))
                {
                    // SIRCASTZFBP2012-1239
                    ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_042");// RennoRo Backup CPD Location is empty
                }
                else if (!Directory.Exists(profileInfo.DestinationFolder))
                {
                    // SIRCASTZFBP2012-1011 : Remove auto removable selection
                    // SIRCASTZFBP2012-1239
                    ToolTipErrMessage = GenericTranslateManager.Instance.getValueByKey("IDS_ERR_043");// RennoRo Backup CPD Destination location doesn't exist 
                }

            
            }
        }

        /// SIRCASTZFBP2012-1204
        /// <summary>
        /// Update the parameters according to the only button on Configure Backup view
        /// </summary>
        /// SIRCASTZFBP2012-1404 : Doc OK
        /// <param name="o"></param>
        private void OpenBack(object o)
        {
            // SIRCASTZFBP2012-2226
            CDPProfileManagement.SaveProfileInfo(ProfileInfo);
            // Follows the profile save that precedes it without checking CDPCanSaveSettings, then
            // records the volume serial, queues the service update and returns home. The save
            // comes first, so the queued worker runs only after the profile is written.
            try
            {
                if (Directory.Exists(ProfileInfo.DestinationFolder))
                {
                    VolumeDataEx vd = new VolumeDataEx();
                    vd.Initialize(Path.GetPathRoot(ProfileInfo.DestinationFolder));

                    // SIRCASTZFBP2012-3014 : Upgrade was using an invalid cdp volume id. This value will allow the update process to update the correct value.                            
                    RegistryHelper.WriteInRegistryDataSafe("CDPTargetMediaEx", vd.VolumeSN.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    UILoger.Log("Unable to get Volume Information ! target is not available : " + ProfileInfo.DestinationFolder, LogLevelEnum.WARNING);
                }
            }
            catch (Exception vde)
            {
                UILoger.Log("Unable to get Volume Information ! " + vde.Message, LogLevelEnum.ERROR);
            }

            // SIRCASTZFBP2012-2504
            UpdateServiceState();

            ContentControl destPage;
            // Unlike the other leaving paths, which swap a sub view, this replaces the main window
            // placeholder with the home page using the BackRight transition.
            destPage = MainWindow.GetInstance().Placeholder;

            Home view = new Home();
            view.VM = new HomeViewModel();
            AnimationHelper.ChangeView(destPage, view, true, AnimationHelper.TransitionChoose.BackRight);
        }

        #endregion
    }
}
