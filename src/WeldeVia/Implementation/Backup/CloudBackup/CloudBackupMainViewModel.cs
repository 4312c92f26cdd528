namespace WeldeVia.Implementation.Backup.CloudBackup
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Configuration;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Net;
    using global::System.Threading;
    using global::System.Windows;
    using global::System.Windows.Input;
    using global::System.Windows.Threading;
    using global::System.Xml;
    using global::System.Xml.XPath;

    using DsProtectionIndex;

    using STCommonData.Context;

    using STOLIndexManagement;

    using STUICore.ActivityLog;
    using STUICore.Backup.Common;
    using STUICore.Backup.Cloud;
    using STUICore.Core;
    using STUICore.DashBoard;
    using STUICore.Logging;
    using STUICore.MonitorNetwork;
    using STUICore.Pipe;
    using STUICore.Pulse;
    using STUICore.UpdateService;

    using STUIComponents.Upgrade;

    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;

    using STUIViews.Backup.CloudBackup;
    using STUIViews.Backup.CloudBackup.CDP;
    using STUIViews.Backup.CloudBackup.Schedule;
    using STUIViews.Backup.CloudBackup.UserAccount;

    using WeldeVia.Implementation.Backup.CloudBackup.CDP;
    using WeldeVia.Implementation.Backup.CloudBackup.Schedule;
    using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
    using WeldeVia.Implementation.Common;
    using WeldeVia.Implementation.Common.Backup;
    using WeldeVia.ScreenSettings;
    using WeldeVia.Implementation.Backup;
    using WeldeVia.CloudAccountManagementService;

    using TranslateFrmk;
    using Microsoft.Win32;

    /// <summary>
    /// The cloud backup main view model.
    /// </summary>
    public partial class CloudBackupMainViewModel : ViewModelBase
    {
        #region Dependency properties

        /// <summary>
        /// The can modify online settings property.
        /// </summary>
        private static readonly DependencyProperty CanModifyOnlineSettingsProperty = DependencyProperty.Register(
            "CanModifyOnlineSettings",
            typeof(bool),
            typeof(CloudBackupMainViewModel));

        /// <summary>
        /// The profile is valid property.
        /// </summary>
        private static readonly DependencyProperty ProfileIsValidProperty = DependencyProperty.Register(
            "ProfileIsValid", typeof(bool), typeof(CloudBackupMainViewModel));

        /// <summary>
        /// The is online CDP enabled property.
        /// </summary>
        private static readonly DependencyProperty IsOnlineCDPEnabledProperty = DependencyProperty.Register(
            "IsOnlineCDPEnabled",
            typeof(bool),
            typeof(CloudBackupMainViewModel));

        /// <summary>
        /// The can use online CDP property.
        /// </summary>
        private static readonly DependencyProperty CanUseOnlineCDPProperty = DependencyProperty.Register(
            "CanUseOnlineCDP",
            typeof(bool),
            typeof(CloudBackupMainViewModel));

        /// <summary>
        /// The storage is not full property.
        /// </summary>
        private static readonly DependencyProperty StorageIsNotFullProperty = DependencyProperty.Register(
            "StorageIsNotFull",
            typeof(bool),
            typeof(CloudBackupMainViewModel));

        /// <summary>
        /// The account has expired property.
        /// </summary>
        private static readonly DependencyProperty AccountHasExpiredProperty = DependencyProperty.Register(
            "AccountHasExpired",
            typeof(bool),
            typeof(CloudBackupMainViewModel));

        #endregion
        #region Constants
        /// <summary>
        /// The disable script error.
        /// </summary>
        private const string DisableScriptError = "function noError() {return true;}" + "window.onerror = noError;";

        /// <summary>
        /// The product id begin.
        /// </summary>
        private const string ProductIdBegin = "<DBRPRODUCTID>";

        /// <summary>
        /// The product id end.
        /// </summary>
        private const string ProductIdEnd = "</DBRPRODUCTID>";

        /// <summary>
        /// The internal product id begin.
        /// </summary>
        private const string InternalProductIdBegin = "<DBRINTERNALPRODUCTID>";

        /// <summary>
        /// The internal product id end.
        /// </summary>
        private const string InternalProductIdEnd = "</DBRINTERNALPRODUCTID>";

        /// <summary>
        /// The reference number begin.
        /// </summary>
        private const string ReferenceNumberBegin = "<CLEVERBRIDGE-REFERENCENUMBER>";

        /// <summary>
        /// The reference number end.
        /// </summary>
        private const string ReferenceNumberEnd = "</CLEVERBRIDGE-REFERENCENUMBER>";
        #endregion
        #region Fields
        /// <summary>
        /// The offline payment flag.
        /// </summary>
        private readonly string offlinePaymentFlag;

        /// <summary>
        /// The cloud account management client.
        /// </summary>
        private readonly CloudAccountManagementClient cloudAccountManagementClient;

        /// <summary>
        /// The pc service tag.
        /// </summary>
        private readonly string serviceTag;

        /// <summary>
        /// The Cleverbridge popup view model.
        /// </summary>
        private readonly CleverbridgePopupViewModel cleverbridgePopupViewModel;

        /// <summary>
        /// the user account information button caption
        /// </summary>
        private string userBtnLabel;

        private bool hasAccount;

        /// <summary>
        /// It's true if the checkbox Offline Payment is selected by the user
        /// </summary>
        private bool isOfflinePaymentSelected;

        /// <summary>
        /// Indicate that the web service result for this UpgradeHandler was already received
        /// </summary>
        private bool confirmationPageAlreadyReceived;

        /// <summary>
        /// A value that indicates whether the account information is being refreshed.
        /// </summary>
        private bool updatingAccountInformation;

        /// <summary>
        /// The current profile.
        /// </summary>
        private CloudProfileInfo currentCloudProfile;

        /// <summary>
        /// A value that indicates whether the online cdp is enabled.
        /// </summary>
        private bool onlineCDPEnabled;

        /// <summary>
        /// The CheckNetworkStatus instance.
        /// </summary>
        private CheckNetworkStatus cns;

        /// <summary>
        /// The ref id.
        /// </summary>
        private string refId;

        /// <summary>
        /// The internal product id from the cleverbridge page.
        /// </summary>
        private string internalProductId;

        /// <summary>
        /// The reference number from the cleverbridge page.
        /// </summary>
        private string referenceNumber;

        /// <summary>
        /// The key 1.
        /// </summary>
        private string key1;

        /// <summary>
        /// The dispatcher timer.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// The Cleverbridge popup.
        /// </summary>
        private CleverbridgePopup cleverbridgePopup;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the user account information button caption
        /// </summary>
        public string UserBtnLabel
        {
            get
            {
                return this.userBtnLabel;
            }

            set
            {
                this.userBtnLabel = value;
                this.OnPropertyChanged("UserBtnLabel");
            }
        }

        public bool HasAccount
        {
            get
            {
                return this.hasAccount;
            }

            set
            {
                this.hasAccount = value;
                this.OnPropertyChanged("HasAccount");
            }
        }

        /// <summary>
        /// Gets the prster data info.
        /// </summary>
        public OnlineDataStorageInfo PrsterDataInfo { get; private set; }

        /// <summary>
        /// Gets the prster backup history.
        /// </summary>
        public CollectionOnlineBackupHistory PrsterBackupHistory { get; private set; }

        /// <summary>
        /// Gets the open edit user account command.
        /// </summary>
        public ICommand OpenEditUserAccountCommand { get; private set; }

        /// <summary>
        /// Gets the open edit settings user account command.
        /// </summary>
        public ICommand OpenEditSettingsUserAccountCommand { get; private set; }

        /// <summary>
        /// Gets the open sync command.
        /// </summary>
        public ICommand OpenSyncCommand { get; private set; }

        /// <summary>
        /// Gets the open edit select data cdp command.
        /// </summary>
        public ICommand OpenEditSelectDataCDPCommand { get; private set; }

        /// <summary>
        /// Gets the open edit cdp settings command.
        /// </summary>
        public ICommand OpenEditCDPSettingsCommand { get; private set; }

        /// <summary>
        /// Gets the open scheduled backup settings command.
        /// </summary>
        public ICommand OpenScheduledBackupSettingsCommand { get; private set; }

        /// <summary>
        /// Gets the open edit select data schedule backup.
        /// </summary>
        public ICommand OpenEditSelectDataScheduleBackupCommand { get; private set; }

        /// <summary>
        /// Gets the backup now command.
        /// </summary>
        public ICommand BackupNowCommand { get; private set; }

        /// <summary>
        /// Gets the open upgrade command.
        /// </summary>
        public ICommand OpenUpgradeCommand { get; private set; }

        /// <summary>
        /// Gets the summary cloud backup schedule.
        /// </summary>
        public string SummaryCloudBackupSchedule { get; private set; }

        /// <summary>
        /// Gets the summary cdp schedule.
        /// </summary>
        public string SummaryCDPSchedule { get; private set; }

        /// <summary>
        /// Gets the enable disable cdpyc command.
        /// </summary>
        public ICommand EnableDisableCDPCommand { get; private set; }

        /// <summary>
        /// Gets the click url command.
        /// </summary>
        public ICommand ClickURLCommand { get; private set; }

        /// <summary>
        /// Gets the get info command.
        /// </summary>
        public ICommand UpdateInfoCommand { get; private set; }

        /// <summary>
        /// Gets the view user information visibility.
        /// </summary>
        public Visibility ViewUserInformationVisibility
        {
            get
            {
                // Recomputed on every read and has no backing field; nothing shown here raises a
                // change event for it. It is visible only when the profile has a non-empty
                // MachineAuth and the context holds both the OLLogin and OLPassword keys.
                Visibility visibility = Visibility.Collapsed;

                // If the user has already defined his secondary BR account.
                if (this.currentCloudProfile != null
                    && currentCloudProfile.MachineAuth != null && currentCloudProfile.MachineAuth.Length > 0
                    && WorkContext.Instance.ContextSettings.ContainsKey("OLLogin")
                    && WorkContext.Instance.ContextSettings.ContainsKey("OLPassword"))
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
        }

        /// <summary>
        /// Gets the view new user account visibility.
        /// </summary>
        public Visibility ViewNewUserAccountVisibility
        {
            get
            {
                // If the user has not yet defined a cloud account.
                if (this.ViewUserInformationVisibility != Visibility.Visible)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether online cdp enabled.
        /// </summary>
        public bool OnlineCDPEnabled
        {
            get
            {
                return this.onlineCDPEnabled;
            }

            set
            {
                // Every step below runs only on a real change, so setting the same value again
                // writes nothing and sends no notification. The protection index is recomputed
                // after the CDP flag is stored. The same Index value is then copied into both the
                // pulse info and the dashboard info so the two agree before each is saved.
                if (value != this.onlineCDPEnabled)
                {
                    this.onlineCDPEnabled = value;
                    RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", this.onlineCDPEnabled.ToString());

                    PulseXmlManager.GetInstance().PulseInfo.IsCloudCdpActivated = this.onlineCDPEnabled;

                    DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
                    PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                    DashBoardInfo info = DashBoardInfoHandler.GetDashBoardInfo();
                    info.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                    DashBoardInfoHandler.SaveDashBoardInfo(info);

                    PulseXmlManager.GetInstance().SavePulseInfo();

                    this.OnPropertyChanged("OnlineCDPEnabled");

                    // Assumes currentCloudProfile has already been loaded by RefreshDataContent;
                    // setting the property before that would dereference null.
                    this.currentCloudProfile.CloudBackupEnabled = value;
                    CloudProfileManagement.SaveProfileInfo(this.currentCloudProfile);

                    UILoger.Log("Sending Protection Index Change Notification");
                    // Invoke is synchronous, so the setter blocks until the UI thread has sent the
                    // pipe message.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => PipeClient.sendMsg(WCFComm.ToasterMessageEnum.ORBROfflineCDPChanged.ToString())));

                    this.IsOnlineCDPEnabled = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether can modify online settings.
        /// </summary>
        public bool CanModifyOnlineSettings
        {
            get
            {
                return (bool)this.GetValue(CanModifyOnlineSettingsProperty);
            }

            set
            {
                this.SetValue(CanModifyOnlineSettingsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether profile is valid.
        /// </summary>
        public bool ProfileIsValid
        {
            get
            {
                return (bool)this.GetValue(ProfileIsValidProperty);
            }

            set
            {
                this.SetValue(ProfileIsValidProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is online cdp enabled.
        /// </summary>
        public bool IsOnlineCDPEnabled
        {
            get
            {
                return (bool)this.GetValue(IsOnlineCDPEnabledProperty);
            }

            set
            {
                this.SetValue(IsOnlineCDPEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether can use online cdp.
        /// </summary>
        public bool CanUseOnlineCDP
        {
            get
            {
                return (bool)this.GetValue(CanUseOnlineCDPProperty);
            }

            set
            {
                this.SetValue(CanUseOnlineCDPProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether storage is not full.
        /// </summary>
        public bool StorageIsNotFull
        {
            get
            {
                return (bool)this.GetValue(StorageIsNotFullProperty);
            }

            set
            {
                this.SetValue(StorageIsNotFullProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether account has expired.
        /// </summary>
        public bool AccountHasExpired
        {
            get
            {
                return (bool)this.GetValue(AccountHasExpiredProperty);
            }

            set
            {
                this.SetValue(AccountHasExpiredProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether updating account information.
        /// </summary>
        public bool UpdatingAccountInformation
        {
            get
            {
                return this.updatingAccountInformation;
            }

            set
            {
                this.updatingAccountInformation = value;
                this.OnPropertyChanged("UpdatingAccountInformation");
            }
        }

        /// <summary>
        /// Gets a value indicating whether backup now is allowed.
        /// </summary>
        public bool BackupNowIsAllowed { get; private set; }
        #endregion
        #region Ctor

        /// <summary>
        /// The lock object is static, so every instance shares it, but the in-progress flag below
        /// belongs to each instance. The lock only makes the check-and-set of that flag atomic; it
        /// does not stop two instances from refreshing at the same time.
        /// </summary>
        private static readonly object SyncLock = new object();
        private bool updateOverViewInformationInProgress;

        private bool forceRefresh;
        /// <summary>
        /// Initializes a new instance of the CloudBackupMainViewModel class.
        /// </summary>
        public CloudBackupMainViewModel()
        {
            // The constructor starts three background tasks: the key1 worker, GetCloudInfo, and
            // the refresh and network monitoring queued by RefreshDataContent.
            this.cns = new CheckNetworkStatus();

            //get the cbKey 1
            var bgwGetKey1 = new BackgroundWorker();
            // key1 stays null until GetKey1Handler is called from this worker; OpenUpgrade refuses
            // to run until then.
            bgwGetKey1.DoWork += this.BgwGetKey1DoWork;
            bgwGetKey1.RunWorkerAsync();
            
            this.cloudAccountManagementClient = new CloudAccountManagementClient();
            this.offlinePaymentFlag = ConfigurationManager.AppSettings["OfflinePaymentFlag"];

            ThreadPool.QueueUserWorkItem(new WaitCallback(this.GetCloudInfo));
            var dataCollector = new ComputerDataCollector();
            this.serviceTag = dataCollector.GetServiceTag();

            // Create commands.
            this.OpenEditUserAccountCommand = new DelegateCommand<object>(
                OpenEditUserAccount, OnCanOpenEditUserAccount);

            this.OpenEditSettingsUserAccountCommand = new DelegateCommand<object>(
                OpenEditSettingsUserAccount, OnCanOpenEditSettingsUserAccount);

            this.OpenSyncCommand = new DelegateCommand<object>(this.OpenSync, OnCanOpenSync);

            this.OpenEditSelectDataCDPCommand = new DelegateCommand<object>(
               OpenEditSelectDataCDP, OnCanOpenEditSelectDataCDP);

            this.OpenEditCDPSettingsCommand = new DelegateCommand<object>(
               OpenEditCDPSettings, OnCanOpenEditCDPSettings);

            this.EnableDisableCDPCommand = new DelegateCommand<object>(
                this.EnableDisableCDP, OnCanEnableDisableCDP);

            this.OpenScheduledBackupSettingsCommand = new DelegateCommand<object>(
               OpenScheduledBackupSettings, OnCanOpenScheduledBackupSettings);

            this.OpenEditSelectDataScheduleBackupCommand = new DelegateCommand<object>(
               OpenEditSelectDataScheduleBackup, OnCanOpenEditSelectDataScheduleBackup);

            // Every can-execute callback in this class returns true, so none of these commands
            // ever disables itself.
            this.BackupNowCommand = new DelegateCommand<object>(
                BackupNow, OnCanBackupNow);

            this.ClickURLCommand = new DelegateCommand<object>(ClickURL);

            this.UpdateInfoCommand = new DelegateCommand<object>(UpdateToolTipInfo2);

            this.OpenUpgradeCommand = new DelegateCommand<object>(this.OpenUpgrade);

            // Created once here and reused by every upgrade attempt.
            this.cleverbridgePopupViewModel = new CleverbridgePopupViewModel(this.GetType());

            this.UpdatingAccountInformation = false;
            // The cloud context is set up before RefreshDataContent loads the profile and starts
            // the refresh.
            CloudProfileManagement.LaunchCheckCloudInfo();
            CloudProfileManagement.InitContext();
            this.RefreshDataContent();
        }

        /// <summary>
        /// The open upgrade.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void OpenUpgrade(object o)
        {
            // key1 is filled in asynchronously by the worker started in the constructor. refId is
            // filled in by GetCloudInfo or by a refresh. A click that comes before both have
            // finished is refused here, with one warning logged for each empty value.
            if (string.IsNullOrEmpty(this.key1) || string.IsNullOrEmpty(this.serviceTag) 
                || string.IsNullOrWhiteSpace(this.refId))
            {
                UILoger.Log("Open Upgrade has failed ! one or more element is empty", LogLevelEnum.Warning);

								if (string.IsNullOrWhiteSpace(this.refId))
								{
									UILoger.Log("Ref ID is Empty !", LogLevelEnum.Warning);
								}

								if (string.IsNullOrWhiteSpace(this.key1))
								{
									UILoger.Log("License Information is Empty !", LogLevelEnum.Warning);
								}

								if (string.IsNullOrWhiteSpace(this.serviceTag))
								{
									UILoger.Log("Service Tag is Empty !", LogLevelEnum.Warning);
							 }

					return;
            }

            // Reset for each attempt so a result from an earlier popup is not taken as the answer
            // to this one.
            this.confirmationPageAlreadyReceived = false;

            // The timer is started before the upgrade link is requested and is stopped when the
            // popup closes, or in Close.
            this.dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            this.dispatcherTimer.Tick += this.DispatcherTimerTick;
            this.dispatcherTimer.Start();

            UILoger.Log(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Upgrade Url request: {0}, {1}, {2}, {3}",
                    this.refId,
                    this.serviceTag,
                    "****",
                    STUICore.Core.Helper.GetVersion()),
                LogLevelEnum.Verbose);

            // The AppSettings value "1" selects one Brand value; any other value, including a
            // missing setting, selects the other.
            var brand = ConfigurationManager.AppSettings["alienRespawn"] == "1" ? Brand.Cyberel : Brand.Torritix;
            // Cleared before each attempt so the offline-payment message only appears for a choice
            // made in this popup.
            this.isOfflinePaymentSelected = false;
            try
            {
                // The upgrade link is fetched synchronously on the calling thread. A failure here
                // shows IDS_MNGE_058 and no popup is opened.
                var uriResult = this.cloudAccountManagementClient.GetUpgradeUri(this.refId, this.serviceTag, key1, brand, GenericTranslateManager.GetInstance().BaseLanguage);

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    UILoger.Log("CloudBackupUserAccountViewModel : GetKey1Handler Show the popup " + uriResult.Url, LogLevelEnum.Verbose);

                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The popup view model is created once in the constructor and reused.
                        // Clearing FrameContent and setting a new FrameSource keeps an earlier
                        // page from showing in the new popup.
                        this.cleverbridgePopupViewModel.FrameContent = null;
                        this.cleverbridgePopupViewModel.FrameSource =
                            new Uri(uriResult.Url);
                        this.cleverbridgePopup = new CleverbridgePopup();
                        this.cleverbridgePopup.VM = this.cleverbridgePopupViewModel;
                        // Closing stops the polling timer and, if offline payment was chosen
                        // during this popup, shows IDS_MNGE_059.
                        this.cleverbridgePopup.Closing += (sender, args) =>
                        {
                            if (this.dispatcherTimer != null)
                            {
                                this.dispatcherTimer.Stop();
                            }

                            if (this.isOfflinePaymentSelected)
                            {
                                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_059"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
                            }
                        };

                        //resize windows automatically
                        global::System.Windows.Size newWindowSize = ScreenSettingsHandler.GetPreferedSize(this.cleverbridgePopup);
                        // Minimum size is set equal to the preferred size, so the user can enlarge
                        // the window but not shrink it below that size.
                        this.cleverbridgePopup.Height = newWindowSize.Height;
                        this.cleverbridgePopup.Width = newWindowSize.Width;
                        this.cleverbridgePopup.MinHeight = newWindowSize.Height;
                        this.cleverbridgePopup.MinWidth = newWindowSize.Width;

                        // ShowDialog blocks until the popup closes. Only then is a forced refresh
                        // queued, so the account data is read again after any purchase made in the
                        // popup.
                        this.cleverbridgePopup.ShowDialog();
                        this.forceRefresh = true;
                        ThreadPool.QueueUserWorkItem(UpdateToolTipInfo);
                    }));
                }));


            }
            catch (Exception e)
            {
                UILoger.Log(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Error while retrieving upgrade link: {0}",
                        e.Message),
                    LogLevelEnum.Error);

                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_058"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// The ub get key 1 do work.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BgwGetKey1DoWork(object sender, DoWorkEventArgs e)
        {
            UILoger.Log("CloudBackupUserAccountViewModel : BgwGetKey1DoWork", LogLevelEnum.Info);
            var upgradeHandler = new UpgradeHandler
            {
                GetKey1Handler = new UpgradeHandler.GetKey1Event(this.GetKey1Handler)
            };
            upgradeHandler.GetKey1();
        }

        /// <summary>
        /// The get key 1 handler.
        /// </summary>
        /// <param name="requestKey1">
        /// The request key 1.
        /// </param>
        private void GetKey1Handler(string requestKey1)
        {
            this.key1 = requestKey1;
        }

        /// <summary>
        /// The get started on click.
        /// </summary>
        /// <returns>
        /// </returns>
        private bool GetStartedOnClick()
        {
            // The Close is posted to the UI thread, so this returns true before the popup has
            // actually closed. If no popup has been shown, nothing happens.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (this.cleverbridgePopup != null)
                {
                    this.cleverbridgePopup.Close();
                }
            }));
            return true;
        }

        /// <summary>
        /// Download operation completed event handler.
        /// </summary>
        ///<param name="sender"> The sender. </param>
        /// <param name="e">The e.</param>
        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            UILoger.Log("Download file completed !", LogLevelEnum.Verbose);

            // Same relative file name that GetXmlFileOnFtp downloads to. If it is missing, the
            // plan is not updated.
            if (!File.Exists("tmp.xml"))
            {
                return;
            }

            var dataCollector = new ComputerDataCollector();
            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities in the downloaded file are not fetched.
            doc.XmlResolver = null;
            try
            {
                doc.Load("tmp.xml");
            }
            catch (Exception exp)
            {
                UILoger.Log(exp.Message, LogLevelEnum.Error);
            }

            XPathNavigator nav = doc.CreateNavigator();

            if (nav.NameTable == null)
            {
                return;
            }

            var mgr = new XmlNamespaceManager(nav.NameTable);
            // The prefixes must match the ones used in the XPath below, and the namespace URIs
            // must match the notification document exactly, or the query finds nothing.
            mgr.AddNamespace("cbn", "http://xml.cleverbridge.com/2.400/cleverbridgeNotification.xsd");
            mgr.AddNamespace("cbt", "http://xml.cleverbridge.com/2.400/cleverbridgeTypes.xsd");

            XPathNavigator itemStatus = nav.SelectSingleNode(
                "/cbn:PaidOrderNotification/cbn:Purchase/" + "cbt:Items/cbt:Item/cbt:RecurringBilling/cbt:ItemStatus",
                mgr);

            var accountManager = new OLAccountManager();
            // The order counts as recurring only when the ItemStatus node exists and its value is
            // exactly "Active". The comparison is ordinal and case-sensitive, and a missing node
            // gives false.
            var isRecurring = itemStatus != null && itemStatus.Value.Equals("Active");
            // The service tag is read again here rather than taken from the field cached in the
            // constructor.
            var result = accountManager.SetMachinePlan(
                dataCollector.GetServiceTag(), this.internalProductId, this.key1, string.Empty, UpgradeHandler.IsSystemUpgraded(), isRecurring);
            UILoger.LogVar(new { result });
        }

        /// <summary>
        /// The bg worker do work.
        /// </summary>
        /// <param name="state">The state.</param>
        private void BgWorkerDoWork(object state)
        {
            // Close sets cns to null, so the monitor is created again here if this runs after
            // Close.
            if (this.cns == null)
            {
                this.cns = new CheckNetworkStatus();
            }

            this.cns.Caller = "CloudBackupMainViewModel";
            this.cns.NetworkUpdated += this.CnsNetworkUpdated;

            // Monitor network
            this.cns.StartNetworkCheck();
            // Runs the update once straight away instead of waiting for the first network event.
            this.CnsNetworkUpdated();
        }

        /// <summary>
        /// Cns network updated.
        /// </summary>
        private void CnsNetworkUpdated()
        {
            // Backup daily details and file list.
            ThreadPool.QueueUserWorkItem(this.UpdateToolTipInfo);

            // Starts from false on every network update and is raised only when the profile has a
            // non-empty MachineAuth, at least one file, the network is up, and the licence has not
            // migrated.
            this.BackupNowIsAllowed = false;
            var machineLicenseHasMigrated = CloudProfileManagement.IsLicenceIsMigrated();

            // With no profile loaded, the UI flags keep their previous values, but the false
            // BackupNowIsAllowed is still published below.
            if (this.currentCloudProfile != null)
            {
                if (!string.IsNullOrEmpty(this.currentCloudProfile.MachineAuth)
                    && this.currentCloudProfile.ListFiles.Count > 0 && this.cns != null
                    && this.cns.OnlineNetWorkIsAvaible)
                {
                    this.BackupNowIsAllowed = !machineLicenseHasMigrated;
                }

                if (Application.Current != null)
                {
                    // Dependency properties can only be set on the dispatcher thread that owns
                    // this object, so the updates are posted there. The licence-migration result
                    // used inside was read before posting.
                    Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.DataBind,
                        new Action(
                            () =>
                                {
                                    PulseXmlManager.GetInstance().PulseInfo.IsCloudActivated = !string.IsNullOrEmpty(this.currentCloudProfile.MachineAuth) && !machineLicenseHasMigrated;

                                    this.CanUseOnlineCDP = !string.IsNullOrEmpty(this.currentCloudProfile.MachineAuth) && !machineLicenseHasMigrated;
                                    this.IsOnlineCDPEnabled = !string.IsNullOrEmpty(this.currentCloudProfile.MachineAuth) && !machineLicenseHasMigrated;
                                    this.ProfileIsValid = !string.IsNullOrEmpty(this.currentCloudProfile.MachineAuth) && this.currentCloudProfile.ListFiles.Count > 0 && !machineLicenseHasMigrated;
                                    this.CanModifyOnlineSettings = this.cns != null && this.cns.OnlineNetWorkIsAvaible;

                                    // Raises the view model's own change events in addition to the
                                    // dependency-property changes made just above.
                                    this.OnPropertyChanged("IsOnlineCDPEnabled");
                                    this.OnPropertyChanged("CanModifyOnlineSettings");
                                    this.OnPropertyChanged("ProfileIsValid");
                                    this.OnPropertyChanged("CanUseOnlineCDP");
                                }));
                }
            }

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.DataBind,
                    new Action(
                        () =>
                            {
                                this.OnPropertyChanged("BackupNowIsAllowed");
                            }));
            }
        }

        /// <summary>
        /// Update the Tool tip info.
        /// </summary>
        /// <param name="state">The state.</param>
        private void UpdateToolTipInfo(object state)
        {
            // This avoid refresh data concurrently.
            lock (SyncLock)
            {
                // Only one refresh runs at a time per instance. The check and the set happen
                // together under the lock, so a second caller sees the flag and returns at once.
                // Its request is dropped, not queued, so a caller that needs fresh data must not
                // count on its own call doing the work.
                if (!this.updateOverViewInformationInProgress)
                {
                    this.updateOverViewInformationInProgress = true;
                }
                else
                {
                    return;
                }
            }

            // Set from the worker thread for the length of the refresh. It is cleared again
            // whether or not InitContext succeeded.
            this.UpdatingAccountInformation = true;
            if (CloudProfileManagement.InitContext())
            {
                var accountManage = new OLAccountManager();
                accountManage.RefreshCurrentAccountInfoExtended(this.forceRefresh);

                // The force flag is cleared right after it is used, so later routine refreshes
                // pass false again. If a forced request arrives while a refresh is already
                // running, the flag stays set and the next refresh that gets past the guard will
                // use it.
                this.forceRefresh = false;

                if (accountManage.CurrentAccount != null)
                {
                    this.refId = accountManage.CurrentAccount.PurchaseId;

                    // This can only narrow the value that CnsNetworkUpdated computed; it never
                    // turns BackupNowIsAllowed back on. A migrated account therefore blocks backup
                    // even when the network check allowed it.
                    this.BackupNowIsAllowed = this.BackupNowIsAllowed &&
                                              !accountManage.CurrentAccount.AccountIsMigrated;
                }

                this.PrsterDataInfo = OnlineDataStorageInfo.CopyTo(accountManage.CurrentAccount);

                var accountHasExpired = false;
                if (this.cns != null && this.cns.OnlineNetWorkIsAvaible)
                {
                    accountHasExpired = this.PrsterDataInfo.IsNotExpired();
                }

                // The remaining cloud space is saved to the pulse file on every refresh that gets
                // past InitContext.
                PulseXmlManager.GetInstance().PulseInfo.SpaceRemainingCloud =
                    this.PrsterDataInfo.UserStorageAvailabeSpace;
                PulseXmlManager.GetInstance().SavePulseInfo();

                this.PrsterBackupHistory = CollectionOnlineBackupHistory.CopyTo(accountManage.CurrentAccount);

                // The dependency properties are set on the UI thread. The two plain properties
                // below are notified from the worker thread.
                Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                                {
                                    this.AccountHasExpired = accountHasExpired;
                                    this.StorageIsNotFull = this.PrsterDataInfo.CanBackup();
                                    this.OnPropertyChanged("StorageIsNotFull");
                                    this.OnPropertyChanged("AccountHasExpired");
                                }), DispatcherPriority.DataBind);

                this.OnPropertyChanged("PrsterDataInfo");
                this.OnPropertyChanged("PrsterBackupHistory");
            }

            this.UpdatingAccountInformation = false;

            lock (SyncLock)
            {
                this.updateOverViewInformationInProgress = false;
            }
        }

        /// <summary>
        /// Summary local backup summary schedule info.
        /// </summary>
        private void SummaryCloudBackupScheduleInfo()
        {
            // Summarize selected data to a string
            UILoger.Log("CloudDataBackupMainViewModel : Render Local Backup Summary Schedule Info", LogLevelEnum.Verbose);
            if (this.currentCloudProfile != null && this.currentCloudProfile.SchedulerInfo != null)
            {
                this.SummaryCloudBackupSchedule =
                    SchedulePresenter.RenderSchedule(this.currentCloudProfile.SchedulerInfo);
            }
            else
            {
                this.SummaryCloudBackupSchedule = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_046");
            }

            this.OnPropertyChanged("SummaryCloudBackupSchedule");
        }

        /// <summary>
        /// Summarize cdp schedule info.
        /// </summary>
        private void SummaryCloudCDPScheduleInfo()
        {
            // Summarize selected data to a string
            UILoger.Log("CloudDataBackupMainViewModel : Render CDP Summary Schedule Info");

            // Reads the registry straight into the backing field and bypasses the OnlineCDPEnabled
            // setter. This refresh therefore never writes the registry, saves the profile or
            // notifies the toaster. bool.TryParse sets the field to false when the stored text is
            // missing or not a boolean.
            bool.TryParse(STUICore.Core.RegistryHelper.ReadInRegistryDataSafe("OnlineCDPEnabled"), out this.onlineCDPEnabled);
            if (this.onlineCDPEnabled)
            {
                // When CDP is on but there is no profile or no SchedulerInfo, SummaryCDPSchedule
                // keeps whatever text it had before.
                if (this.currentCloudProfile != null && this.currentCloudProfile.SchedulerInfo != null)
                {
                    this.SummaryCDPSchedule = RenderSchedulerInfoProfile(this.currentCloudProfile);
                }
            }
            else
            {
                this.SummaryCDPSchedule = GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_102");
            }

            this.OnPropertyChanged("SummaryCDPSchedule");
        }

        #endregion

        /// <summary>
        /// The open sync.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void OpenSync(object o)
        {
            // Sets the force flag before queueing. If a refresh is already in progress, this call
            // returns early, but the flag survives for the next run.
            this.forceRefresh = true;
            ThreadPool.QueueUserWorkItem(this.UpdateToolTipInfo);
        }

        /// <summary>
        /// The on get cloud info.
        /// </summary>
        /// <param name="state">
        /// The on get cloud info.
        /// </param>
        private void GetCloudInfo(object state)
        {
            // connect to the cloud service
            bool connected = CloudProfileManagement.InitContext();

            // if the service is connected
            if (connected)
            {
                // get the manager
                var manager = new OLAccountManager();

                // get the current account
                manager.RefreshCurrentAccountInfoExtended(false);
                OLAccount account = manager.CurrentAccount;

                // if the account is connected & is a secondary
                Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        // HasAccount is true only when the account has a non-empty
                        // CurrentMachineAuth, and the button caption follows it.
                        this.HasAccount = !string.IsNullOrEmpty(account.CurrentMachineAuth);
                        this.UserBtnLabel = GenericTranslateManager.GetInstance().getValueByKey(this.HasAccount ? "IDS_OCDP_013" : "IDS_OCDP_149");
                        this.refId = account.PurchaseId;
                    }));
            }
            else
            {
                // When the cloud context cannot be set up, only the caption changes; HasAccount
                // and refId keep their earlier values.
                Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        this.UserBtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_149");
                    }));
            }
        }

        /// <summary>
        /// The update tool tip info 2.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void UpdateToolTipInfo2(object o)
        {
        }

        /// <summary>
        /// The render scheduler info profile.
        /// </summary>
        /// <param name="targetProfile">
        /// The target profile.
        /// </param>
        /// <returns>
        /// The System.String.
        /// </returns>
        private static string RenderSchedulerInfoProfile(CloudProfileInfo targetProfile)
        {
            // Example: with VersionDelayOF = 3, duration is IDS_BACK_081 formatted with 3, and the
            // result is the IDS_OCDP_032 text, a space, then that duration. The "{0} {1}" pattern
            // always yields at least a space, so the IDS_OCDP_042 fallback is used only when the
            // profile is null or VersionDelayOF is zero or negative.
            var result = string.Empty;

            if (targetProfile != null && targetProfile.VersionDelayOF > 0)
            {
                var duration = string.Format(
                    CultureInfo.CurrentCulture,
                    GenericTranslateManager.GetInstance().getValueByKey("IDS_BACK_081"),
                    targetProfile.VersionDelayOF);
                result = "{0} {1}";
                result = string.Format(
                    CultureInfo.CurrentCulture,
                    result,
                    GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_032"),
                    duration);
            }

            if (string.IsNullOrEmpty(result))
            {
                result = GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_042");
            }

            return result;
        }

        /// <summary>
        /// The deactivate scheduler.
        /// </summary>
        private static void DeactivateScheduler()
        {
            // Loads a separate copy of the profile from storage, so currentCloudProfile is not
            // changed by this. The toaster is told only when the save succeeds.
            CloudProfileInfo cloudProfileInfo = CloudProfileManagement.LoadProfileInfo();
            if (cloudProfileInfo != null)
            {
                cloudProfileInfo.SchedulerInfo.Type = ScheduleType.None;
                UILoger.Log(
                    "FrequencyViewModel : Before saving profile info", LogLevelEnum.Verbose);

                if (CloudProfileManagement.SaveProfileInfo(cloudProfileInfo))
                {
                    UILoger.Log(
                        "FrequencyViewModel : Change view and send msg to toaster",
                        LogLevelEnum.Info);

                    PipeClient.sendMsg(WCFComm.ToasterMessageEnum.ORBRScheduleCDPChanged.ToString());
                    UILoger.Log("FrequencyViewModel : End work !! ", LogLevelEnum.Verbose);
                }
            }
        }

        /// <summary>
        /// The open edit select data schedule backup.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void OpenEditSelectDataScheduleBackup(object o)
        {
            var en = ViewBase.CurrentSubView as ViewBase;
            var viewModel = new CloudBackupScheduleContentViewModel(en);
            var view = new CloudBackupScheduleContentView();
            view.VM = viewModel;

            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// The open scheduled backup settings.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void OpenScheduledBackupSettings(object o)
        {
            var view = new CloudBackupScheduleMainView();
            view.VM = new CloudBackupScheduleMainViewModel();
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// The open edit user account.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void OpenEditUserAccount(object o)
        {
            var view = new CloudBackupUserAccountView();
            view.VM = new CloudBackupUserAccountViewModel(view);
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// The open edit settings user account.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void OpenEditSettingsUserAccount(object o)
        {
            var view = new CloudBackupUserAccountSettingsView();
            view.VM = new CloudBackupUserAccountSettingsViewModel(view);
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// The open edit select data cdp.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void OpenEditSelectDataCDP(object o)
        {
            var en = ViewBase.CurrentSubView as ViewBase;
            var viewModel = new CloudBackupCDPContentViewModel(en);
            var view = new CloudBackupCDPContentView();
            view.VM = viewModel;

            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// The open edit cdp settings.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void OpenEditCDPSettings(object o)
        {
            var view = new CloudBackupCDPSettingsView();
            view.VM = new CloudBackupCDPSettingsViewModel();
            ViewBase.ChangeSubView(view, true);
        }

        /// <summary>
        /// The back up now.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void BackupNow(object o)
        {
            var en = ViewBase.CurrentSubView as ViewBase;
            var processViewModel = new CloudBackupCreateProcessViewModel(en);
            var processView = new CloudBackupProcessView();
            processView.VM = processViewModel;

            ViewBase.ChangeSubView(processView, true);
        }

        /// <summary>
        /// The ClickURL.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private static void ClickURL(object o)
        {
            string url = string.Format(ConfigurationManager.AppSettings["OnlineBackupPortal"]);
            STUICore.Core.Helper.OpenUrl(new Uri(url));
        }

        /// <summary>
        /// The on can backup now.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanBackupNow(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open edit select data schedule backup.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenEditSelectDataScheduleBackup(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open edit settings user account.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenEditSettingsUserAccount(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open sync.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenSync(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open scheduled backup settings.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenScheduledBackupSettings(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open edit cdp settings.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenEditCDPSettings(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can enable disable cdp.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanEnableDisableCDP(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open edit select data cdp.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenEditSelectDataCDP(object o)
        {
            return true;
        }

        /// <summary>
        /// The on can open edit user account.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool OnCanOpenEditUserAccount(object o)
        {
            return true;
        }

        /// <summary>
        /// The close.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        private void Close(object state)
        {
            if (this.cns != null)
            {
                this.cns.NetworkUpdated -= this.CnsNetworkUpdated;
                this.cns.StopNetworkCheck();
                this.cns = null;
            }

            // Stops the timer only if it is running; a timer that was never created is skipped.
            if (this.dispatcherTimer != null && this.dispatcherTimer.IsEnabled)
            {
                this.dispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// The clear event.
        /// </summary>
        public override void ClearEvent()
        {
            // Unsubscribes at once so no more network updates reach this instance. Stopping the
            // monitor is left to a pool thread. A second -= in Close is harmless because removing
            // a handler that is not subscribed does nothing.
            CloudProfileManagement.LaunchCheckCloudInfo();
            if (this.cns != null)
            {
                this.cns.NetworkUpdated -= this.CnsNetworkUpdated;
            }

            ThreadPool.QueueUserWorkItem(this.Close);
        }

        /// <summary>
        /// The refresh.
        /// </summary>
        public override void RefreshDataContent()
        {
            // The refresh is queued before the profile is loaded. The profile load itself is
            // synchronous, and LoadProfileInfo must return a profile because VersionCount is read
            // from it right away.
            ThreadPool.QueueUserWorkItem(this.UpdateToolTipInfo);
            this.currentCloudProfile = CloudProfileManagement.LoadProfileInfo();

            PulseXmlManager.GetInstance().PulseInfo.CloudCdpVersionCount =
                this.currentCloudProfile.VersionCount;
            PulseXmlManager.GetInstance().SavePulseInfo();

            this.SummaryCloudBackupScheduleInfo();
            this.SummaryCloudCDPScheduleInfo();

            // Network monitoring is queued last, after currentCloudProfile has been assigned, so
            // its first update can see the loaded profile.
            ThreadPool.QueueUserWorkItem(this.BgWorkerDoWork);
        }

        /// <summary>
        /// The enable disable cdp.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void EnableDisableCDP(object o)
        {
            // This method never changes OnlineCDPEnabled itself. It logs the change and, when CDP
            // is currently on, also turns off the scheduled backup.
            if (this.OnlineCDPEnabled)
            {
                WriteLogCloudHandler.AddCloudCdpActivitylog(
                    GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_074"), true, false);
                DeactivateScheduler();
                this.SummaryCloudBackupScheduleInfo();
            }
            else
            {
                WriteLogCloudHandler.AddCloudCdpActivitylog(
                    GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_075"), false, true);
            }

            // Re-reads the CDP state from the registry, so the summary reflects what was stored,
            // not the in-memory field.
            this.SummaryCloudCDPScheduleInfo();
        }

        /// <summary>
        /// Function allow to get the XML File from FTP and copy it locally.
        /// </summary>
        internal void GetXmlFileOnFtp()
        {
            // Blocks the calling thread for ten seconds before the download starts, so this must
            // not be called on the UI thread.
            Thread.Sleep(10000);

            var client = new WebClient();
            client.Credentials = new NetworkCredential(
                       ConfigurationManager.AppSettings["CleverbridgeFTPUsername"],
                        ConfigurationManager.AppSettings["CleverbridgeFTPPassword"]);

            var completeUrl = ConfigurationManager.AppSettings["CleverbridgeFTPHost"] + "/"
                            + string.Format(
                                CultureInfo.InvariantCulture,
                                ConfigurationManager.AppSettings["CleverbridgeFTPFilePath"],
                                this.referenceNumber);

            // The reference number is stored in the registry before the download begins, whether
            // or not the download later succeeds.
            RegistryHelper.WriteInRegistryDataSafe("refID", this.referenceNumber);

            client.DownloadFileCompleted += this.DownloadCompleted;
            // The download runs asynchronously into "tmp.xml", relative to the current working
            // directory. DownloadCompleted runs when it ends, including on failure, which is why
            // that handler checks for the file first.
            client.DownloadFileAsync(new Uri(completeUrl), "tmp.xml");
        }
    }
}
