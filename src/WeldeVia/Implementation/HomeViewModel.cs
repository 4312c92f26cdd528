namespace WeldeVia.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Input;
    using DsProtectionIndex;
    using DsProtectionIndex.ProtectionIndexItems;
    using STCommonData.Context;
    using STOLIndexManagement;
    using STUICore.Backup.Cloud;
    using STUICore.Core;
    using STUICore.DashBoard;
    using STUICore.Eula;
    using STUICore.Logging;
    using STUICore.MonitorNetwork;
    using STUICore.Notification;
    using STUICore.Pulse;
    using STUICore.RecoveryMedia.Adr;
    using STUICore.RecoveryMedia.OsMedia;
    using STUICore.UpdateService;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Backup;
    using STUIViews.Backup.CloudBackup.UserAccount;
    using STUIViews.DiskMaster;
    using STUIViews.Manage;
    using STUIViews.Notification;
    using STUIViews.ProtectionIndex;
    using STUIViews.Restore;
    using STUIViews.Update;
    using STUIViews.Upgrade;
    using WeldeVia.Implementation.Backup;
    using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
    using WeldeVia.Implementation.CloudPopup;
    using WeldeVia.Implementation.DiskMaster;
    using WeldeVia.Implementation.Manage;
    using WeldeVia.Implementation.Notification;
    using WeldeVia.Implementation.ProtectionIndex;
    using ProtectionIndexItem = DsProtectionIndex.ProtectionIndexItems.ProtectionIndexItem;
    using WeldeVia.Implementation.Restore;
    using WeldeVia.Implementation.Update;
    using WeldeVia.Implementation.Upgrade;
    using TranslateFrmk;
    using STUICore;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Controls;
    using STUIMvvmCommon.Service;
    using STUIComponents.Upgrade;

    /// <summary>
    /// Home View Model
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Both properties are registered with HomeViewModel as owner and use GetValue and
        /// SetValue, so reads and writes must happen on the thread that owns this object.
        /// CanUpgradeOnline has no metadata and so defaults to false.
        /// </summary>
        private static readonly DependencyProperty ShowUpgradeProperty =
           DependencyProperty.Register("ShowUpgrade", typeof(bool), typeof(HomeViewModel),
           new FrameworkPropertyMetadata(false));

        private static readonly DependencyProperty CanUpgradeOnlineProperty =
            DependencyProperty.Register("CanUpgradeOnline", typeof(bool), typeof(HomeViewModel));

        /// <summary>Variable to know if the splash screen have been already displayed or not</summary>
        private static bool freeCloudAlreadyDisplayed = false;

        private readonly System.Threading.Thread workerToIdentifyCloudAccount;
        private bool machineHaveACloudAccount;
        private System.Windows.FlowDirection flowDirection;
        private ICommand managementPageCommand;
        private bool allRecoveryMediaDone;
        private bool upgradeVisible;
        private bool isActivityLogEnable;
        private bool isCloudAccountActive;
        private bool isCloudAccountMustBeFinalize;
        private bool isCloudAccountIsOk;
        private CheckNetworkStatus cns;
        private bool isOsMediaVisible;
        private bool isAdrVisible;
        private bool isBootableTileAvailable;

        /// <summary>
        /// Initializes a new instance of the HomeViewModel class
        /// </summary>
        public HomeViewModel()
        {
            CloudProfileManagement.LaunchCheckCloudInfo();
            cns = new STUICore.MonitorNetwork.CheckNetworkStatus();

            // The flow direction comes from the current UI culture at construction time and is not
            // updated if the culture changes later.
            this.FlowUIDirection = System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft
                                        ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            // Four background jobs start from this constructor: this thread, two thread-pool items
            // and the CtxUpgrandHdler thread. Properties they set raise PropertyChanged from those
            // threads.
            this.workerToIdentifyCloudAccount = new System.Threading.Thread(this.bgWorker);
            this.workerToIdentifyCloudAccount.Start();

            // Erase old notif on display
            NotificationManager.Instance.EraseOldNotifs();

            // UpgradeVisible is true exactly when IsSystemUpgraded returns false. It is read once
            // here, and the management command below is chosen from it.
            this.UpgradeVisible = !STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded();

            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(this.BgWorkerDoWork));

            this.ShowUpgrade = false;
            var contextInit = CloudProfileManagement.InitContext();

            if (contextInit)
            {
                string machineId;
                if (WorkContext.Instance.ContextSettings.TryGetValue("OLMachineID", out machineId))
                {
                    // If the key is absent, IsCloudAccountActive keeps its default of false.
                    this.IsCloudAccountActive = !string.IsNullOrEmpty(machineId);
                }

                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(this.LaunchUpdateUserAccount));
            }
            else
            {
                this.IsCloudAccountActive = false;
                UILoger.Log("Init Context Error ", LogLevelEnum.WARNING);
            }

            // Upgrade is in progress, we should not display the management page
            string oLMachineId;
            // The command chosen here depends on state. When UpgradeVisible is false, the tile
            // opens the manage page. When it is true, a non-empty machine id with no migrated
            // licence opens the cloud manage page. In every other case OpenManagePageCommand stays
            // null and ShowUpgrade is set to true.
            if (!this.UpgradeVisible)
            {
                // Management
                this.OpenManagePageCommand = new DelegateCommand<object>(
                                new System.Action<object>(this.OpenManagePage), OnCanOpenManagePage);
            }
            else if (WorkContext.Instance.ContextSettings.TryGetValue("OLMachineID", out oLMachineId)
                    && !string.IsNullOrEmpty(oLMachineId))
            {
                // We can only open the management console if the machine id variable contains something
                if (!CloudProfileManagement.IsLicenceIsMigrated())
                {
                    this.OpenManagePageCommand = new DelegateCommand<object>(
                                    new System.Action<object>(this.OpenManageCloudPage), OnCanOpenCloudPage);
                }
                else
                {
                    // the upgrade page from tile need to be open
                    this.ShowUpgrade = true;
                }
            }
            else
            {
                // the upgrade page from tile need to be open
                this.ShowUpgrade = true;
            }

            // This must run after IsCloudAccountActive has been set from the context, because it
            // reads that value and may set it to true.
            this.CheckFinalizingCloudAccount();

            // Update the protection
            DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
            this.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

            // Update Pulse from Dashboard
            PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

            // Update DashBoard
            DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
            dashBoardInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

            // Save DashBoard and Pulse
            DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);
            PulseXmlManager.GetInstance().SavePulseInfo();

            // Notifications
            this.OpenNotificationCommand = new DelegateCommand<object>(this.OpenNotification);

            // Backup
            this.OpenBackupPageCommand = new DelegateCommand<object>(
                                this.OpenBackupPage, OnCanOpenBackupPage);

            // Rescue Disk
            this.OpenRescueDiskPageCommand = new DelegateCommand<object>(
                                this.OpenRescueDiskPage, OnCanOpenRescueDiskPage);

            // Restore
            this.OpenRestorePageCommand = new DelegateCommand<object>(
                                this.OpenRestorePage, OnCanOpenRestorePage);

            // Protection Index
            this.OpenProtectionIndexPageCommand = new DelegateCommand<object>(
                                this.OpenProtectionIndexPage, OnCanOpenProtectionIndexPage);

            // Upgrade
            this.OpenUpgradePageCommand = new DelegateCommand<object>(
                                this.OpenUpgradePageFromTile, OnCanOpenUpgradePageFromTile);

            this.OpenUpgradeLocalPopupPageCommand = new DelegateCommand<object>(
                                this.OpenLocalUpgradePopup);

            // TermsAndConditions
            this.OpenTermsAndConditionsPageCommand = new DelegateCommand<object>(
                                this.OpenTermsAndConditionsPage, OnCanOpenTermsAndConditionsPage);

            // Update
            this.OpenUpdateCommand = new DelegateCommand<object>(
                                this.OpenUpdatePage, OnCanOpenUpdatePage);

            // Cloud
            this.OpenCloudPageCommand = new DelegateCommand<object>(
                                this.OpenCloudPage, OnOpenCloudPage);

            // Cloud
            this.OpenFinalizeCloudAccountPageCommand = new DelegateCommand<object>(
                                this.OpenFinalizeCloudAccountPage, OnOpenCloudPage);

            // Close Banner
            this.CloseBannerCommand = new DelegateCommand<object>(
                                this.CloseBanner);

            // Only the exact text "1" enables the activity log. A missing key reads as null and
            // gives false.
            this.IsActivityLogEnable = ConfigurationManager.AppSettings["activityLogEnable"] == "1";

            // Define if all ct9 are done
            ICollection<ProtectionIndexItem> piiSet = DsProtectionIndex.ProtectionIndex.ProtectionIndexItems;
            // This starts as true and turns false at the first available RmcProtectionIndexItem
            // whose AvailablePoint differs from its Point. Items of other types and unavailable
            // items are ignored. An empty set leaves it true.
            this.AllRecoveryMediaDone = true;

            foreach (ProtectionIndexItem pii in piiSet)
            {
                // Is tile
                if (pii is RmcProtectionIndexItem && this.AllRecoveryMediaDone && pii.IsAvailable &&
                    !this.IsChecked(pii))
                {
                    this.AllRecoveryMediaDone = false;
                }
            }

            {
                // Check system environment and release in async mode
                var t = new System.Threading.Thread(this.CtxUpgrandHdler);
                t.Start();

                // OS media counts as kept only when the KeepOsMedia setting is exactly "1".
                IsOsMediaVisible = OsMediaManagement.OsMediaAvailable(ConfigurationManager.AppSettings["KeepOsMedia"] == "1");
                IsAdrVisible = AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0;
                // This is worked out once at construction from three inputs. GoodSystemEnvironment
                // false, no OS media and zero ADR archives gives false. Any one of them true gives
                // true. Later changes to those inputs do not recompute it.
                IsBootableTileAvailable = GoodSystemEnvironment || IsOsMediaVisible || IsAdrVisible;
            }
        }

        public HomeViewModel(IDialogService dialogService, Func<STUIMvvmCommon.Service.FrameworkDialogs.OpenFile.IOpenFileDialog> openFileDialogFactory)
        {
        }

        /// <summary>
        /// Gets or sets the flow ui direction.
        /// </summary>
        /// <value>
        ///   The flow ui direction.
        /// </value>
        public FlowDirection FlowUIDirection
        {
            get
            {
                return this.flowDirection;
            }

            set
            {
                this.flowDirection = value;
                this.OnPropertyChanged("FlowUIDirection");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [good system environment].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [good system environment]; otherwise, <c>false</c>.
        /// </value>
        public bool GoodSystemEnvironment
        {
            get
            {
                return STUICore.Core.SystemEnvironment.GetInstance().GoodSystemEnvironment;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show upgrade].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show upgrade]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowUpgrade
        {
            get
            {
                return (bool)this.GetValue(ShowUpgradeProperty);
            }

            set
            {
                this.SetValue(ShowUpgradeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [can upgrade online].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can upgrade online]; otherwise, <c>false</c>.
        /// </value>
        public bool CanUpgradeOnline
        {
            get
            {
                return (bool)this.GetValue(CanUpgradeOnlineProperty);
            }

            set
            {
                this.SetValue(CanUpgradeOnlineProperty, value);
            }
        }

        /// <summary>
        /// Gets the open backup page command.
        /// </summary>
        /// <value>
        /// The open backup page command.
        /// </value>
        public ICommand OpenBackupPageCommand { get; private set; }

        /// <summary>
        /// Gets the open rescue disk page command.
        /// </summary>
        /// <value>
        /// The open rescue disk page command.
        /// </value>
        public ICommand OpenRescueDiskPageCommand { get; private set; }

        /// <summary>
        /// Gets the open recovery media page command.
        /// </summary>
        /// <value>
        /// The open recovery media page command.
        /// </value>
        public ICommand OpenRecoveryMediaPageCommand { get; private set; }

        /// <summary>
        /// Gets the open restore page command.
        /// </summary>
        /// <value>
        /// The open restore page command.
        /// </value>
        public ICommand OpenRestorePageCommand { get; private set; }

        /// <summary>
        /// Gets the open protection page command.
        /// </summary>
        /// <value>
        /// The open protection page command.
        /// </value>
        public ICommand OpenProtectionIndexPageCommand { get; private set; }

        /// <summary>
        /// Gets or sets the open manage page command.
        /// </summary>
        /// <value>
        /// The open manage page command.
        /// </value>
        public ICommand OpenManagePageCommand
        {
            get
            {
                return this.managementPageCommand;
            }

            set
            {
                this.managementPageCommand = value;
                this.OnPropertyChanged("OpenManagePageCommand");
            }
        }

        /// <summary>
        /// Gets the open upgrade page command.
        /// </summary>
        /// <value>
        /// The open upgrade page command.
        /// </value>
        public ICommand OpenUpgradePageCommand { get; private set; }

        /// <summary>
        /// Gets the OpenUpgradeLocalPopupPageCommand.
        /// </summary>
        /// <value>
        /// The OpenUpgradeLocalPopupPageCommand.
        /// </value>
        public ICommand OpenUpgradeLocalPopupPageCommand { get; private set; }

        /// <summary>
        /// Gets the NotificationPageCommand.
        /// </summary>
        /// <value>
        /// The Notification page command.
        /// </value>
        public ICommand OpenNotificationCommand { get; private set; }

        /// <summary>
        /// Gets the get update page command.
        /// </summary>
        /// <value>
        /// The get update page command.
        /// </value>
        public ICommand OpenUpdateCommand { get; private set; }

        /// <summary>
        /// Gets or sets the close banner command.
        /// </summary>
        /// <value>
        /// The close banner command.
        /// </value>
        public ICommand CloseBannerCommand { get; set; }

        /// <summary>
        /// Gets the open computer viewer page command.
        /// </summary>
        /// <value>
        /// The open computer viewer page command.
        /// </value>
        public ICommand OpenCloudPageCommand { get; private set; }

        /// <summary>
        /// Gets the open finalize cloud account page command.
        /// </summary>
        /// <value>
        /// The open finalize cloud account page command.
        /// </value>
        public ICommand OpenFinalizeCloudAccountPageCommand { get; private set; }

        /// <summary>
        /// Gets the term and condition page command.
        /// </summary>
        /// <value>
        /// The open term and condition page command.
        /// </value>
        public ICommand OpenTermsAndConditionsPageCommand { get; private set; }

        /// <summary>
        /// Gets or sets the protection index.
        /// </summary>
        /// <value>
        /// The protection index.
        /// </value>
        public int ProtectionIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is user command show.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is user command show; otherwise, <c>false</c>.
        /// </value>
        public bool IsUserCommandShow { get; set; }

        /// <summary>
        /// Gets or sets if all recovery media are done.
        /// </summary>
        /// <value>
        /// If all recovery media are done.
        /// </value>
        public bool AllRecoveryMediaDone
        {
            get
            {
                return this.allRecoveryMediaDone;
            }

            set
            {
                this.allRecoveryMediaDone = value;
                this.OnPropertyChanged("AllRecoveryMediaDone");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether upgrade is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if upgrade visible; otherwise, <c>false</c>.
        /// </value>
        public bool UpgradeVisible
        {
            get
            {
                return this.upgradeVisible;
            }

            set
            {
                this.upgradeVisible = value;
                this.OnPropertyChanged("UpgradeVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is activity log enable.
        /// </summary>
        /// <value>
        /// <c>true</c> if is activity log enable; otherwise, <c>false</c>.
        /// </value>
        public bool IsActivityLogEnable
        {
            get
            {
                return this.isActivityLogEnable;
            }

            set
            {
                this.isActivityLogEnable = value;
                this.OnPropertyChanged("IsActivityLogEnable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is cloud account active.
        /// </summary>
        /// <value>
        /// <c>true</c> if is cloud account active; otherwise, <c>false</c>
        /// </value>
        public bool IsCloudAccountActive
        {
            get
            {
                return this.isCloudAccountActive;
            }

            set
            {
                this.isCloudAccountActive = value;
                this.OnPropertyChanged("IsCloudAccountActive");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is cloud account must be finalize.
        /// </summary>
        /// <value>
        /// <c>true</c> if is need to finalize cloud account; otherwise, <c>false</c>
        /// </value>
        public bool IsCloudAccountMustBeFinalize
        {
            get
            {
                return this.isCloudAccountMustBeFinalize;
            }

            set
            {
                this.isCloudAccountMustBeFinalize = value;
                this.OnPropertyChanged("IsCloudAccountMustBeFinalize");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is cloud account is ok.
        /// </summary>
        /// <value>
        /// <c>true</c> if is cloud account is ok; otherwise, <c>false</c>
        /// </value>
        public bool IsCloudAccountIsOk
        {
            get
            {
                return this.isCloudAccountIsOk;
            }

            set
            {
                this.isCloudAccountIsOk = value;
                this.OnPropertyChanged("IsCloudAccountIsOk");
            }
        }

        #region Notification

        /// <summary>
        /// Gets the new Notifications.
        /// </summary>
        /// <value>
        /// The new Notifications.
        /// </value>
        public List<STUICore.Notification.Notification> NewNotifications
        {
            get
            {
                // Each get asks the manager for the list again. This property raises no change
                // notification of its own.
                return NotificationManager.Instance.GetNewNotifs();
            }
        }

        /// <summary>
        /// Gets a value indicating whether Notifications are available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if Notifications are available or <c>false</c> if now.
        /// </value>
        public bool IsNotificationsAvailable
        {
            get
            {
                int Nb = NotificationManager.Instance.GetNbNotif();
                return Nb > 0;
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Gets or sets a value indicating whether updates are available.
        /// </summary>
        public bool IsUpdateAvailable
        {
            // This is read from the registry on every get and nothing is cached. An empty or
            // whitespace value gives false. bool.TryParse accepts "True" or "false" in any case,
            // and any other text also gives false.
            get
            {
                // Retrieve from the registry the current settings
                string webUpdateAvailable = RegistryHelper.ReadInRegistryDataSafe("DisplayWebUpdateAvailable");

                if (string.IsNullOrWhiteSpace(webUpdateAvailable))
                {
                    return false;
                }

                bool isUpdateAvailable = false;

                try
                {
                    bool.TryParse(webUpdateAvailable.ToString(CultureInfo.InvariantCulture), out isUpdateAvailable);
                }
                catch
                {
                    UILoger.Log("Unable to case DisplayWebUpdateAvailable value " + webUpdateAvailable, LogLevelEnum.WARNING);
                }

                return isUpdateAvailable;
            }

            set
            {
                try
                {
                    // The value is stored as "True" or "False". A write failure is only logged,
                    // and change notification is raised either way.
                    RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", value.ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    UILoger.Log("Unable to Write DisplayWebUpdateAvailable", LogLevelEnum.WARNING);
                }

                this.OnPropertyChanged("IsUpdateAvailable");
            }
        }

        #endregion

        public bool IsOsMediaVisible
        {
            get { return isOsMediaVisible; }
            set
            {
                // This setter raises PropertyChanged only when the value actually changes. The
                // same applies to IsAdrVisible and IsBootableTileAvailable.
                if (isOsMediaVisible != value)
                {
                    isOsMediaVisible = value;
                    OnPropertyChanged("IsOsMediaVisible");
                }
            }
        }

        public bool IsAdrVisible
        {
            get { return isAdrVisible; }
            set
            {
                if (isAdrVisible != value)
                {
                    isAdrVisible = value;
                    OnPropertyChanged("IsAdrVisible");
                }
            }
        }

        public bool IsBootableTileAvailable
        {
            get { return isBootableTileAvailable; }
            set
            {
                if(isBootableTileAvailable != value)
                {
                    isBootableTileAvailable= value;
                    OnPropertyChanged("IsBootableTileAvailable");
                }
            }
        }

        /// <summary>
        /// Clear instance (Used at leave)
        /// </summary>
        public override void ClearEvent()
        {
            // The handler is detached at once, and the network check is stopped later on a pool
            // thread. A new delegate built from the same target and method is equal to the one
            // added, so this removal matches the earlier subscription.
            if (this.cns != null)
            {
                this.cns.NetworkUpdated -= new System.Action(this.NetworkUpdated);
            }

            ThreadPool.QueueUserWorkItem(this.CloseEvent);
        }

        /// <summary>
        /// Determines whether this instance [can open backup page] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open backup page] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenBackupPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether [can open rescue disk page] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open rescue disk page] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenRescueDiskPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can open recovery media page] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open recovery media page] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenRecoveryMediaPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can open manage page] the specified object.
        /// </summary>
        /// <param name="o">The specified object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open manage page] the specified object; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenManagePage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can open restore page] the specified object.
        /// </summary>
        /// <param name="o">The specified object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open restore page] the specified object; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenRestorePage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can open protection index page] the specified object.
        /// </summary>
        /// <param name="o">The specified object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open protection index page] the specified object; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenProtectionIndexPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether [can open upgrade page] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open upgrade page] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenUpgradePageFromTile(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether [can open terms and conditions] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open terms and conditions] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenTermsAndConditionsPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can open update page] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open update page] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenUpdatePage(object o)
        {
            return true;
        }

        /// <summary>
        /// Method wich can tell if the cloud page can be open
        /// </summary>
        /// <param name="o">Object for Launch an event</param>
        /// <returns>Boolean true if we can Open the cloud page</returns>
        private static bool OnOpenCloudPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Method wich say if we can open the cloud page
        /// </summary>
        /// <param name="arg">Object to launch an event</param>
        /// <returns>Boolean true if we can open the cloud page</returns>
        private static bool OnCanOpenCloudPage(object arg)
        {
            return true;
        }

        private void CtxUpgrandHdler()
        {
            var u = new UpgradeHandler
            {
                GetKey1Handler = new UpgradeHandler.GetKey1Event(this.GetKey1Handler)
            };
            u.GetKey1();
        }

        private void bgWorker()
        {
            var cloudAccount = false;

            // getting informations from context
            CloudProfileManagement.InitContext();
            string oLMachineId;
            if (WorkContext.Instance.ContextSettings.TryGetValue("OLMachineID", out oLMachineId))
            {
                // Both a non-empty OLMachineID and a profile file are required. If either is
                // missing, the service-tag lookup below runs.
                cloudAccount = !string.IsNullOrEmpty(oLMachineId) && CloudProfileManagement.FileProfileIsPresent();
            }

            if (!cloudAccount)
            {
                var cdc = new ComputerDataCollector();
                var olam = new OLAccountManager();
                // The field ends up holding the method's return value, whatever is written through
                // the ref argument during the call. A false result is only logged.
                this.machineHaveACloudAccount = olam.MachineHaveACloudAccount(cdc.GetServiceTag(), ref this.machineHaveACloudAccount);

                if (!this.machineHaveACloudAccount)
                {
                    UILoger.Log("Unable to check if machine have a cloud account ..", LogLevelEnum.WARNING);
                }
            }
        }

        /// <summary>
        /// Get Key1
        /// </summary>
        /// <param name="key1">The key1 for search if offer available</param>
        private void GetKey1Handler(string key1)
        {
            // This callback sleeps in 500 ms steps for as long as the EULA is on screen, then
            // joins the cloud-account worker, so it must never run on the UI thread.
            // CtxUpgrandHdler gives it a dedicated thread for that reason.
            while (EULAManager.Instance.EulaIsDisplayed)
            {
                System.Threading.Thread.Sleep(500);
            }

            UILoger.Log("Waiting end thread ", LogLevelEnum.WARNING);
            // Joining bgWorker makes sure machineHaveACloudAccount holds its final value before it
            // is tested below. Without the join, the flag could still be false because the
            // service-tag lookup had not finished yet.
            if (this.workerToIdentifyCloudAccount != null && this.workerToIdentifyCloudAccount.IsAlive)
            {
                this.workerToIdentifyCloudAccount.Join();
            }

            UILoger.Log("Thread is terminated", LogLevelEnum.WARNING);
            // The branches are exclusive and checked in this order. First, the one-time account
            // prompt: no flag file yet and the machine is known to have an account. Second, the
            // free cloud offer. Third, the license key refresh for an active account.
            if (!CloudProfileManagement.CloudAccountFlagExist() && this.machineHaveACloudAccount)
            {
                // The flag is created before the prompt is queued, so the prompt is shown at most
                // once even if this handler runs again.
                CloudProfileManagement.CreateCloudAccountFlag();

                // This handler runs off the UI thread, so the message box is marshalled through
                // the dispatcher. BeginInvoke returns at once and LoginRedirection handles the
                // answer later.
                Application.Current.Dispatcher.BeginInvoke(
                        new System.Action(
                          () => { ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_CLOUD_ACCOUNT_012"), STUIMvvmCommon.Service.MessageBoxButton.OKCancel, this.LoginRedirection); }));
            }
            else if (!freeCloudAlreadyDisplayed && !this.IsCloudAccountActive && AccountOfferPopup.IsFreeCloudAvailable(key1))
            {
                bool freeOffer;
                // A missing or unparsable FreeCloudOfferDisplayed value parses to false, which
                // means the popup is shown.
                bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("FreeCloudOfferDisplayed"),
                                 out freeOffer);
                UILoger.Log(string.Format("freeOffer: {0}", freeOffer));
                if (!freeOffer)
                {
                    AccountOfferPopup.DisplayFreeCloudPopup(key1);
                }

                // The static flag is set even when the registry value suppressed the popup. For
                // the rest of the process no instance enters this branch again.
                freeCloudAlreadyDisplayed = true;
            }
            else
            {
                var cdc = new ComputerDataCollector();
                var olAccountManager = new OLAccountManager();
                if (this.IsCloudAccountActive)
                {
                    // The license key is pushed only for an active account. A failed update is
                    // logged and nothing is retried.
                    if (!olAccountManager.UpdateLicenseKey(
                                                    new OLAccountSettings
                                                    {
                                                        servicetag = cdc.GetServiceTag(),
                                                        licensekey = key1
                                                    }))
                    {
                        UILoger.Log("Unable to update license key information ..", LogLevelEnum.WARNING);
                    }
                }
            }
        }

        private bool LoginRedirection(STUIMvvmCommon.Service.MessageBoxResult messageboxresult)
        {
            // OK opens the cloud backup view with the user-account sub-view. Any other answer
            // opens the upgrade page as if it came from the tile. The method always returns true.
            if (messageboxresult == STUIMvvmCommon.Service.MessageBoxResult.OK)
            {
                // Set the main windows
                BackupMainView backupMain = new BackupMainView();
                backupMain.VM = new BackupMainViewModel(Backup.Features.Cloud);
                BackupMainView.ChangeMainView(backupMain, false);

                CloudBackupUserAccountView cloudBackupUserAccountView = new CloudBackupUserAccountView();
                cloudBackupUserAccountView.VM = new CloudBackupUserAccountViewModel(cloudBackupUserAccountView);
                BackupMainView.ChangeSubView(cloudBackupUserAccountView, true);
            }
            else
            {
                this.OpenUpgradePageFromTile(this);
            }

            return true;
        }

        /// <summary>
        /// Check finalizing cloud account
        /// </summary>
        private void CheckFinalizingCloudAccount()
        {
            // When the account is not active, a FinalizeCloudAccount registry value of "true" (any
            // case) marks the account as active with finalize pending. A missing or unparsable
            // value gives false. When the account is already active, finalize is always cleared.
            if (!this.IsCloudAccountActive)
            {
                bool finalizeCloudAccount;
                string finalizeCloudAccountString = RegistryHelper.ReadInRegistryDataSafe("FinalizeCloudAccount");
                bool.TryParse(finalizeCloudAccountString, out finalizeCloudAccount);

                this.IsCloudAccountMustBeFinalize = finalizeCloudAccount;
                if (this.IsCloudAccountMustBeFinalize)
                {
                    this.IsCloudAccountActive = true;
                }
            }
            else
            {
                this.IsCloudAccountMustBeFinalize = false;
            }
        }

        /// <summary>
        /// Launch in BackGround Worker Thread
        /// Check if a cloud user account for the machine already exist
        /// </summary>
        /// <param name="state">State</param>
        private void LaunchUpdateUserAccount(object state)
        {
            bool isCloudAccountActive, isCloudAccountIsOk;
            // This result from the server overwrites IsCloudAccountActive, including the value set
            // from the context in the constructor. The finalize check is then applied again, so a
            // pending finalize can set it back to true.
            this.CheckCloudAccount(out isCloudAccountActive, out isCloudAccountIsOk);

            this.IsCloudAccountIsOk = isCloudAccountIsOk;
            this.IsCloudAccountActive = isCloudAccountActive;
            this.CheckFinalizingCloudAccount();
        }

        /// <summary>
        /// Launch network update
        /// </summary>
        /// <param name="state">State</param>
        private void BgWorkerDoWork(object state)
        {
            this.GetWebUpdate();

            if (this.cns == null)
            {
                this.cns = new CheckNetworkStatus();
            }

            // The handler is attached only after GetWebUpdate returns, so network changes before
            // that point are not handled here. The null check covers CloseEvent having already
            // cleared cns.
            this.cns.NetworkUpdated += new System.Action(this.NetworkUpdated);
            this.cns.StartNetworkCheck();
        }

        /// <summary>
        /// Get Web Update if not already done
        /// </summary>
        private void GetWebUpdate()
        {
            // Preload web update
            UILoger.Log("Getting information for web update");
            // The update check runs only when the registry flag is not already true.
            // WaitForEndCheck blocks, so callers must be on background threads.
            if (!this.IsUpdateAvailable)
            {
                UpdateManager.GetInstance().BeginUpdateCheck();
                UpdateManager.GetInstance().WaitForEndCheck();

                // The flag is read again after the check and stored through the setter. That
                // writes it back and raises IsUpdateAvailable for the banner.
                string webUpdateAvailable = RegistryHelper.ReadInRegistryDataSafe("DisplayWebUpdateAvailable");

                bool display = false;
                bool.TryParse(webUpdateAvailable, out display);
                this.IsUpdateAvailable = display;

                UILoger.Log("Update available value changed" + this.IsUpdateAvailable.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Updated network update
        /// </summary>
        private void NetworkUpdated()
        {
            if (this.cns != null)
            {
                // When online, the web update check blocks this thread until it ends, then a new
                // account refresh is queued. When offline, the account is only marked as not OK
                // and IsCloudAccountActive is left as it was.
                if (this.cns.OnlineNetWorkIsAvaible)
                {
                    this.GetWebUpdate();

                    var contextInit = CloudProfileManagement.InitContext();

                    if (contextInit)
                    {
                        System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(this.LaunchUpdateUserAccount));
                    }
                    else
                    {
                        this.IsCloudAccountIsOk = false;
                        UILoger.Log("Init Context Error ");
                    }
                }
                else
                {
                    this.IsCloudAccountIsOk = false;
                }

                // Update UI thread
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                   new System.Action(
                       () =>
                       {
                           // cns is checked again here because CloseEvent may have set it to null
                           // between queuing this call and running it.
                           if (this.cns != null)
                           {
                               // CanUpgradeOnline is a dependency property. WPF only allows it to
                               // be set on the thread that owns the object, which is why this runs
                               // inside the dispatcher call.
                               this.CanUpgradeOnline = this.cns.OnlineNetWorkIsAvaible;
                           }
                       }));
            }
        }

        /// <summary>
        /// Check cloud account
        /// </summary>
        /// <param name="localIsCloudAccountActive">Is Cloud Account Active</param>
        /// <param name="localIsCloudAccountIsOk">Is Cloud Account Is Ok</param>
        private void CheckCloudAccount(out bool localIsCloudAccountActive, out bool localIsCloudAccountIsOk)
        {
            string machineId;
            localIsCloudAccountActive = false;
            localIsCloudAccountIsOk = false;

            // Unlike the constructor, this refreshes the account whenever the key exists, even if
            // its value is empty. Active means the refresh produced an account with a non-empty
            // login.
            if (WorkContext.Instance.ContextSettings.TryGetValue("OLMachineID", out machineId))
            {
                OLAccountManager olAccountManager = new OLAccountManager();
                olAccountManager.RefreshCurrentAccountInfoExtended(false);
                localIsCloudAccountActive = olAccountManager.CurrentAccount != null && !string.IsNullOrEmpty(olAccountManager.CurrentAccount.Login);
                UILoger.Log("Has Kinetic Account : " + localIsCloudAccountActive.ToString());
                if (localIsCloudAccountActive)
                {
                    UILoger.Log("Kinetic Account : " + olAccountManager.CurrentAccount.Login);
                    // This is a bit test. The account counts as OK whenever the AccountOK bit is
                    // set, whatever other status bits are set with it.
                    if ((olAccountManager.CurrentAccount.StatusFlags & OLAccountStatusFlags.AccountOK) == OLAccountStatusFlags.AccountOK)
                    {
                        localIsCloudAccountIsOk = true;
                        // A migrated account is only logged here. It changes neither output.
                        if (olAccountManager.CurrentAccount.AccountIsMigrated)
                        {
                            UILoger.Log("Kinetic Account already linked with another PC", LogLevelEnum.WARNING);
                        }
                    }
                    else
                    {
                        if (olAccountManager.CurrentAccount.AccountIsMigrated)
                        {
                            UILoger.Log("Kinetic Account already linked with another PC", LogLevelEnum.WARNING);
                        }

                        UILoger.Log("Kinetic Account Problem Status " + olAccountManager.CurrentAccount.StatusFlags);
                    }
                }
                else
                {
                    UILoger.Log("no Kinetic Account detected");
                }
            }
            else
            {
                UILoger.Log("no Kinetic Account detected");
            }
        }

        /// <summary>
        /// Determines whether [is checked] [the specified protection index item].
        /// </summary>
        /// <param name="protectionIndexItem">The protection index item.</param>
        /// <returns>
        ///   <c>true</c> if [is checked] [the specified protection index item]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsChecked(ProtectionIndexItem protectionIndexItem)
        {
            // An item counts as checked only when its full point value has been earned. For
            // example, 20 available points against 20 earned points is checked, and 20 against 10
            // is not.
            return protectionIndexItem.AvailablePoint == protectionIndexItem.Point;
        }

        /// <summary>
        /// Close update Banner
        /// </summary>
        /// <param name="obj"> Object in parameter not used </param>
        private void CloseBanner(object obj)
        {
            this.IsUpdateAvailable = false;
        }

        /// <summary>
        /// Opens the backup page.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenBackupPage(object o)
        {
            BackupMainView backup = new BackupMainView();
            BackupMainView.ChangeMainView(backup, false);
            backup.VM = new BackupMainViewModel();
        }

        /// <summary>
        /// Opens the rescue disk page.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenRescueDiskPage(object o)
        {
            RescueMediaMain dm = new RescueMediaMain();
            RescueMediaMain.ChangeMainView(dm, false);

            dm.VM = new DiskMasterMainViewModel();
        }

        /// <summary>
        /// Opens the restore page.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenRestorePage(object o)
        {
            RestoreMain rstMn = new RestoreMain();
            RestoreMain.ChangeMainView(rstMn, false);

            rstMn.VM = new RestoreMainViewModel();
        }

        /// <summary>
        /// Opens the manage page.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenManagePage(object o)
        {
            ManageMainView manageMain = new ManageMainView();
            ManageMainView.ChangeMainView(manageMain, false);
            manageMain.VM = new ManageMainViewModel(Manage.Features.Manage);
        }

        /// <summary>
        /// Opens the protection page.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenProtectionIndexPage(object o)
        {
            ProtectionIndexMain protectionIndexMain = new ProtectionIndexMain();
            ProtectionIndexMain.ChangeMainView(protectionIndexMain, false);
            protectionIndexMain.VM = new ProtectionIndexMainViewModel();
        }

        /// <summary>
        /// Opens the upgrade page from tile
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenUpgradePageFromTile(object o)
        {
            var upgradeMain = new UpgradeMainView();
            UpgradeMainView.ChangeMainView(upgradeMain, false);
            var vm = new UpgradeMainViewModel { IsFromUpgradeTile = true };
            upgradeMain.VM = vm;
        }

        /// <summary>
        /// Opens the terms and conditions page
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenTermsAndConditionsPage(object o)
        {
            // The PremiumEditionSeula setting must be present. Process.Start hands its value to
            // the shell, which opens it with the default handler.
            string licenceTermsUrl = ConfigurationManager.AppSettings["PremiumEditionSeula"];
            Process.Start(licenceTermsUrl);
        }

        private void OpenLocalUpgradePopup(object obj)
        {
            var popup = new LocalUpgradePopup();
            popup.VM = new UpgradeMainViewModel();
            popup.Show();
        }

        /// <summary>
        /// Opens the get update page.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OpenUpdatePage(object o)
        {
            // The flag is cleared before the check so the banner hides at once. It is set back to
            // "true" only when an update is found. If the check throws, the flag stays false and
            // the error is only logged.
            RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", "false");
            this.OnPropertyChanged("IsUpdateAvailable");

            try
            {
                var updateInformation = UpdateManager.GetInstance().GetWebUpdateInfo();

                UpdateManager.GetInstance().CheckForUpdate(updateInformation);

                if (!updateInformation.IsUpdateAvailable)
                {
                    UpToDateViewModel upToDateViewModel = new UpToDateViewModel();
                    UpToDatePopup popup = new UpToDatePopup();
                    popup.VM = upToDateViewModel;
                    popup.Owner = Application.Current.MainWindow;
                    popup.ShowInTaskbar = false;

                    // ShowDialog is modal, so this command does not return until the popup closes.
                    popup.ShowDialog();
                }
                else
                {
                    RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", "true");

                    WhatsNewPopupViewModel wnpVM = new WhatsNewPopupViewModel(updateInformation);
                    WhatsNewPopup popup = new WhatsNewPopup();
                    popup.VM = wnpVM;
                    popup.Owner = Application.Current.MainWindow;
                    popup.ShowInTaskbar = false;
                    popup.ShowDialog();
                }
            }
            catch (Exception erreur)
            {
                UILoger.Log(string.Format("Error while checking for update: {0}", erreur.Message));
            }
        }

        /// <summary>
        /// Open Cloud Page
        /// </summary>
        /// <param name="o">Object for Launch an event</param>
        private void OpenCloudPage(object o)
        {
            // This opens the same upgrade page as OpenUpgradePageFromTile, also with
            // IsFromUpgradeTile set to true.
            var upgradeMain = new UpgradeMainView();
            UpgradeMainView.ChangeMainView(upgradeMain, false);
            var vm = new UpgradeMainViewModel { IsFromUpgradeTile = true };
            upgradeMain.VM = vm;
        }

        /// <summary>
        /// Launch cloud account finalizing
        /// </summary>
        /// <param name="o">Object</param>
        private void OpenFinalizeCloudAccountPage(object o)
        {
            // Set the main windows
            BackupMainView backupMain = new BackupMainView();
            backupMain.VM = new BackupMainViewModel(Backup.Features.Cloud);
            BackupMainView.ChangeMainView(backupMain, false);

            CloudBackupUserAccountView cloudBackupUserAccountView = new CloudBackupUserAccountView();
            // This is the same sequence as the OK path of LoginRedirection, except that the extra
            // true argument is passed to CloudBackupUserAccountViewModel.
            cloudBackupUserAccountView.VM = new CloudBackupUserAccountViewModel(cloudBackupUserAccountView, true);
            BackupMainView.ChangeSubView(cloudBackupUserAccountView, true);
        }

        /// <summary>
        /// Open Manage Cloud Page
        /// </summary>
        /// <param name="obj">Object for Launch an event</param>
        private void OpenManageCloudPage(object obj)
        {
            ManageMainView manageMain = new ManageMainView();
            ManageMainView.ChangeMainView(manageMain, false);
            manageMain.VM = new ManageMainViewModel(Manage.Features.Cloud);
        }

        /// <summary>
        /// Method to open the Notification page
        /// </summary>
        /// <param name="obj">The o.</param>
        private void OpenNotification(object obj)
        {
            // Set the notification windows
            NotificationMainViewModel notificationMainViewModel = new NotificationMainViewModel();
            NotificationMainView notificationMainview = new NotificationMainView();
            notificationMainview.VM = notificationMainViewModel;
            NotificationMainView.ChangeMainView(notificationMainview, false);
        }

        private void CloseEvent(object state)
        {
            // This runs on a pool thread that ClearEvent queued. Setting cns to null here is what
            // the null checks in BgWorkerDoWork and NetworkUpdated test for.
            if (this.cns != null)
            {
                this.cns.StopNetworkCheck();
                // For a standard event, removing a handler that ClearEvent already removed has no
                // effect, so this second removal does no harm.
                this.cns.NetworkUpdated -= new System.Action(this.NetworkUpdated);
                this.cns = null;
            }
        }
    }
}
