/*
 * Backs the cloud account management screen: loads account state, tracks network availability and
 * runs the upgrade, cancel, renew and reinstate subscription actions against the account
 * management service. The constructor queues background work that fills the shared values refId,
 * serviceTag and key1 and starts network monitoring, and each subscription action returns early
 * until all three are present. Service calls run on pool threads, and their results are marshalled
 * back through Application.Current.Dispatcher before bound properties or views are touched. Each
 * action locks the UI, marks its progress step, calls the service and ends in a RequestDone method
 * that unlocks the UI and shows a result message, and closing that message (CloseMessage) reloads
 * account information and the dashboard. ClearEvent must be called when the view goes away so that
 * the network checker is stopped and released.
 */
namespace WeldeVia.Implementation.Manage.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.XPath;
    using CloudAccountManagementService;
    using DsProtectionIndex;
    using DsProtectionIndex.ProtectionIndexItems;
    using MSHTML;
    using ScreenSettings;
    using STOLIndexManagement;
    using STUIComponents.Upgrade;
    using STUICore.Backup.Cloud;
    using STUICore.Core;
    using STUICore.Logging;
    using STUICore.MonitorNetwork;
    using STUICore.Pipe;
    using STUICore.UpdateService;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
    using STUIViews;
    using STUIViews.Backup.CloudBackup.UserAccount;
    using STUIViews.Manage;
    using STUIViews.Manage.Cloud;
    using TranslateFrmk;
    using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
    using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
    using View = STUIMvvmCommon.View;
    using ViewModel = STUIMvvmCommon.ViewModel;

    /// <summary>
    /// Implementation of <see cref="ViewModelBase"/> for <see cref="CloudMainView"/>
    /// </summary>
    public partial class CloudMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Cache the portal url in a private field for performance purpose
        /// </summary>
        private readonly string portal = string.Empty;

        /// <summary>
        /// Offline payment flag has been selected
        /// </summary>
        private readonly string offlinePaymentFlag;

        /// <summary>
        /// Service client for communication with Cloud Account Management 
        /// </summary>
        private readonly CloudAccountManagementClient cloudAccountManagementClient;

        /// <summary>
        /// System Service tag 
        /// </summary>
        private readonly string serviceTag;

        /// <summary>
        /// Indicates if the offline payment flag has been selected and is used to display message box
        /// The message box will be appear when the popup is close
        /// </summary>
        private bool isOfflinePaymentSelected;

        /// <summary>
        /// Renew Account Enabled
        /// </summary>
        private bool isReinstateAccountEnabled;

        /// <summary>
        /// Cancel account Enabled
        /// </summary>
        private bool isCancelAccountEnabled;

        /// <summary>
        /// Renewal account Enabled
        /// </summary>
        private bool isRenewalEnabled;

        /// <summary>
        /// IsBusy
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// CloudAccountIsBusy
        /// </summary>
        private bool cloudAccountIsBusy;

        /// <summary>
        /// CloudHistoryIsBusy
        /// </summary>
        private bool cloudHistoryIsBusy;

        /// <summary>
        /// Internal Product Id used for account management
        /// </summary>
        private string internalProductId;

        /// <summary>
        /// Reference number of the transaction
        /// </summary>
        private string referenceNumber;

        /// <summary>
        /// Key for API
        /// </summary>
        private string key1;

        /// <summary>
        /// Timer launch to tell when the process should stop
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Popup View model used in the popup object
        /// </summary>
        private readonly CleverbridgePopupViewModel cleverbridgePopupViewModel;

        /// <summary>
        /// Beginning tag of Product id
        /// </summary>
        private const string ProductIdBegin = "<DBRPRODUCTID>";

        /// <summary>
        /// End tag of Product id
        /// </summary>
        private const string ProductIdEnd = "</DBRPRODUCTID>";

        /// <summary>
        /// Beginning tag of internal Product id
        /// </summary>
        private const string InternalProductIdBegin = "<DBRINTERNALPRODUCTID>";

        /// <summary>
        /// End tag of internal Product id
        /// </summary>
        private const string InternalProductIdEnd = "</DBRINTERNALPRODUCTID>";

        /// <summary>
        /// Beginning tag of reference number
        /// </summary>
        private const string ReferenceNumberBegin = "<CLEVERBRIDGE-REFERENCENUMBER>";

        /// <summary>
        /// End tag of reference number
        /// </summary>
        private const string ReferenceNumberEnd = "</CLEVERBRIDGE-REFERENCENUMBER>";

        /// <summary>
        /// The script which should be added to the webpage to handle the script errors.
        /// </summary>
        private const string DisableScriptError = "function noError() { return true; } window.onerror = noError;";

        /// <summary>
        /// Reference id of customer
        /// </summary>
        private string refId;

        /// <summary>
        /// Value of flag cancel
        /// </summary>
        private bool isCancel;


        /// <summary>
        /// define an object to obtain the check network status
        /// </summary>
        private CheckNetworkStatus cns;

        /// <summary>
        /// IsRenewVisible
        /// </summary>
        private bool isRenewVisible;

        /// <summary>
        /// Popup object
        /// </summary>
        private CleverbridgePopup popup;

        /// <summary>
        /// Identifies the CanModifyOnlineSettings dependency property
        /// </summary>
        private static readonly DependencyProperty CanModifyOnlineSettingsProperty = DependencyProperty.Register("CanModifyOnlineSettings", typeof(bool), typeof(CloudMainViewModel));

        /// <summary>
        /// Indicates if the process from cloud cancelation is completely finished.
        /// </summary>
        private bool cancelVisibleProgress;

        /// <summary>
        /// Indicates if the process from cloud renewal is completely finished.
        /// </summary>
        private bool renewVisibleProgress;

        /// <summary>
        /// Indicates if the process from cloud reinstate is completely finished.
        /// </summary>
        private bool reinstateVisibleProgress;

        /// <summary>
        /// Indicates if the process for Cloud Manage is working
        /// </summary>
        private bool cloudManageIsNotWorking;

        /// <summary>
        /// Indicates whether we should force server update of the account info.
        /// </summary>
        private bool forceRefresh;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudMainViewModel"/> class
        /// </summary>
        public CloudMainViewModel()
        {
            // Created ahead of the try block, so the instance exists even when a later step in the
            // constructor throws; BgWorkerDoWork only builds a new one if this field has been
            // nulled by CloseEvent.
            this.cns = new CheckNetworkStatus { Caller = "CloudMainViewModel" };
            try
            {
                // initialize the process
                this.CloudManageIsNotWorking = true;
                // Each operation gets a one-element ProcessInfo list in the Current state; the
                // cancel, renew and reinstate code writes element [0] directly, so these lists
                // must always keep at least one entry.
                this.ReinstateVisibleProgress = false;
                this.ReinstateProcessInfos = new List<ProcessInfo>
                {
                    new ProcessInfo
                    {
                        State = ProcessControlState.Current
                    }
                };

                this.RenewVisibleProgress = false;
                this.RenewalProcessInfos = new List<ProcessInfo>
                {
                    new ProcessInfo
                    {
                        State = ProcessControlState.Current
                    }
                };

                this.CancelVisibleProgress = false;
                this.CancelProcessInfos = new List<ProcessInfo>
                {
                    new ProcessInfo
                    {
                        State = ProcessControlState.Current
                    }
                };

                // Network monitoring is started on a pool thread; from this point
                // CnsNetworkUpdated may be raised on a non-UI thread at any time.
                ThreadPool.QueueUserWorkItem(this.BgWorkerDoWork);

                // Starts visible; GetCloudInfo only ever sets this to true again and never hides
                // it.
                this.IsRenewVisible = true;

                // The client is assigned before GetCloudInfo is queued, because GetCloudInfo ends
                // by queuing PreLoadInfo, which calls this client.
                this.cloudAccountManagementClient = new CloudAccountManagementClient();

                // refId is filled asynchronously by GetCloudInfo; until it arrives the
                // subscription commands and OpenUpgrade return without doing anything.
                ThreadPool.QueueUserWorkItem(this.GetCloudInfo);

                // AppSettings returns null when the key is not present in the configuration.
                this.offlinePaymentFlag = ConfigurationManager.AppSettings["OfflinePaymentFlag"];

                // key1 arrives later through GetKey1Handler, called by UpgradeHandler from this
                // worker; until then every action that needs key1 exits early.
                BackgroundWorker bgwGetKey1 = new BackgroundWorker();
                bgwGetKey1.DoWork += this.BgwGetKey1DoWork;
                bgwGetKey1.RunWorkerAsync();

                // serviceTag is readonly, so this constructor is the only place it is set; it is
                // read synchronously on the constructing thread.
                ComputerDataCollector cdc = new ComputerDataCollector();
                this.serviceTag = cdc.GetServiceTag();

                // When the OnlineBackupPortal setting is missing this is null, and OnCanOpenPortal
                // then keeps the OpenPortal command disabled.
                this.portal = ConfigurationManager.AppSettings["OnlineBackupPortal"];

                // A single popup view model is shared by the upgrade and renewal popups; each flow
                // resets its content and source before showing a new popup.
                this.cleverbridgePopupViewModel = new CleverbridgePopupViewModel(this.GetType());

                // Initialize
                this.WebPortalVisibily = ApplicationEnvironment.GetInstance().IsKineticWebSiteRunning ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception exception)
            {
                // A failure in any step above is only logged; construction continues and the
                // commands below are still created, so fields assigned after the failing step stay
                // at their defaults.
                UILoger.Log(exception.Message + "\r\n" + exception.StackTrace, LogLevelEnum.IFACE);
            }

            // Called outside the try block, so an exception from it is not caught here; its return
            // value is not used, whereas GetCloudInfo uses the same call as its online check.
            CloudProfileManagement.InitContext();

            // Only OpenPortal has a predicate that can return false; the three subscription
            // predicates are static and always return true, so the real guards sit inside the
            // execute methods.
            this.OpenPortalCommand = new DelegateCommand<object>(this.OpenPortal, this.OnCanOpenPortal);
            this.OpenManageFileCommand = new DelegateCommand<object>(this.OpenManageFile);
            this.CancelSubscriptionCommand = new DelegateCommand<object>(this.CancelSubscription, OnCanCancelSubscription);
            this.ReinstateSubscriptionCommand = new DelegateCommand<object>(this.ReinstateSubscription, OnCanReinstateSubscription);
            this.RenewCommand = new DelegateCommand<object>(this.RenewSubscription, OnCanRenewSubscription);
            // The upgrade and refresh commands have no can-execute predicate and are always
            // enabled.
            this.UpgradeStorageCommand = new DelegateCommand<object>(this.OpenUpgrade);
            this.OpenSyncCloudAccountInfoCommand = new DelegateCommand<object>(this.OpenSyncCloudAccountInfo);
            this.OpenSyncCloudHistoryCommand = new DelegateCommand<object>(this.OpenSyncCloudHistory);
        }

        /// <summary>
        /// Gets OpenPortalCommand
        /// </summary>
        public ICommand OpenPortalCommand { get; private set; }

        /// <summary>
        /// Gets OpenManageFileCommand
        /// </summary>
        public ICommand OpenManageFileCommand { get; private set; }

        /// <summary>
        /// Gets CancelSubscriptionCommand
        /// </summary>
        public ICommand CancelSubscriptionCommand { get; private set; }

        /// <summary>
        /// Gets RenewCommand
        /// </summary>
        public ICommand RenewCommand { get; set; }

        /// <summary>
        /// Gets ReinstateSubscriptionCommand
        /// </summary>
        public ICommand ReinstateSubscriptionCommand { get; private set; }

        /// <summary>
        /// Gets UpgradeStorageCommand
        /// </summary>
        public ICommand UpgradeStorageCommand { get; private set; }

        /// <summary>
        /// Gets PrsterDataInfo
        /// </summary>
        public OnlineDataStorageInfo PrsterDataInfo { get; private set; }

        /// <summary>
        /// Gets PrsterBackupHistory
        /// </summary>
        public CollectionOnlineBackupHistory PrsterBackupHistory { get; private set; }

        #region RenewSubscription

        /// <summary>
        /// Gets OpenSyncCloudAccountInfoCommand
        /// </summary>
        public ICommand OpenSyncCloudAccountInfoCommand { get; private set; }

        /// <summary>
        /// Gets OpenSyncCloudHistoryCommand
        /// </summary>
        public ICommand OpenSyncCloudHistoryCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsRenewVisible
        /// </summary>
        public bool IsRenewVisible
        {
            get
            {
                return this.isRenewVisible;
            }

            set
            {
                // Unlike the other properties, this setter raises the change notification even
                // when the value does not change.
                this.isRenewVisible = value;
                this.OnPropertyChanged("IsRenewVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsReinstateAccountEnabled
        /// </summary>
        public bool IsReinstateAccountEnabled
        {
            get
            {
                return this.isReinstateAccountEnabled;
            }

            set
            {
                // The equality check means assigning the current value raises no notification; the
                // same pattern is used by every flag property below.
                if (this.isReinstateAccountEnabled != value)
                {
                    this.isReinstateAccountEnabled = value;
                    this.OnPropertyChanged("IsReinstateAccountEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsCancelAccountEnabled
        /// </summary>
        public bool IsCancelAccountEnabled
        {
            get
            {
                return this.isCancelAccountEnabled;
            }

            set
            {
                if (this.isCancelAccountEnabled != value)
                {
                    this.isCancelAccountEnabled = value;
                    this.OnPropertyChanged("IsCancelAccountEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsRenewalEnabled
        /// </summary>
        public bool IsRenewalEnabled
        {
            get
            {
                return this.isRenewalEnabled;
            }

            set
            {
                if (this.isRenewalEnabled != value)
                {
                    this.isRenewalEnabled = value;
                    this.OnPropertyChanged("IsRenewalEnabled");
                }
            }
        }

        /// <summary>
        /// Gets WebPortalVisibily
        /// </summary>
        public Visibility WebPortalVisibily { get; private set; }
        
        /// <summary>
        /// Gets or sets for ReinstateProgressWindow
        /// </summary>
        public List<ProcessInfo> ReinstateProcessInfos { get; private set; }

        /// <summary>
        /// Gets or sets for RenewalProgressWindow
        /// </summary>
        public List<ProcessInfo> RenewalProcessInfos { get; private set; }

        /// <summary>
        /// Gets or sets for CancelationProgressWindow
        /// </summary>
        public List<ProcessInfo> CancelProcessInfos { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating if CloudAccountIsBusy
        /// </summary>
        public bool CloudAccountIsBusy
        {
            get
            {
                return this.cloudAccountIsBusy;
            }

            set
            {
                // Assigned both from pool threads (PreLoadInfo, UpdateCloudAccountInfo) and from
                // dispatcher callbacks that clear it when a load finishes.
                if (this.cloudAccountIsBusy != value)
                {
                    this.cloudAccountIsBusy = value;
                    this.OnPropertyChanged("CloudAccountIsBusy");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if CloudHistoryIsBusy
        /// </summary>
        public bool CloudHistoryIsBusy
        {
            get
            {
                return this.cloudHistoryIsBusy;
            }

            set
            {
                // Set true by PreLoadInfo, UpdateCloudHistory and CloseMessage, and cleared by
                // UpdateInfoDashboard or UpdateCloudHistory on the UI thread.
                if (this.cloudHistoryIsBusy != value)
                {
                    this.cloudHistoryIsBusy = value;
                    this.OnPropertyChanged("CloudHistoryIsBusy");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if busy
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                // Only UpdateInfoDashboard sets this back to false, so every path that sets it
                // true relies on a dashboard update following it.
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    this.OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether online settings can be changed, backed by a dependency property
        /// registered without metadata, so it reads false until the first network update arrives;
        /// dependency properties are tied to the owning thread, which is why CnsNetworkUpdated
        /// writes it through the dispatcher.
        /// </summary>
        public bool CanModifyOnlineSettings
        {
            get
            {
                // The cast cannot fail because the property is registered with type bool.
                return (bool)this.GetValue(CanModifyOnlineSettingsProperty);
            }

            set
            {
                this.SetValue(CanModifyOnlineSettingsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether CancelVisibleProgress
        /// </summary>
        public bool CancelVisibleProgress
        {
            get
            {
                return this.cancelVisibleProgress;
            }

            set
            {
                if (this.cancelVisibleProgress != value)
                {
                    // Bound to the visibility of the cancellation progress display;
                    // ConfirmCancelation sets it true when the request starts.
                    this.cancelVisibleProgress = value;
                    this.OnPropertyChanged("CancelVisibleProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RenewVisibleProgress
        /// </summary>
        public bool RenewVisibleProgress
        {
            get
            {
                return this.renewVisibleProgress;
            }

            set
            {
                if (this.renewVisibleProgress != value)
                {
                    // Set true by RenewSubscription when a renewal request starts.
                    this.renewVisibleProgress = value;
                    this.OnPropertyChanged("RenewVisibleProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ReinstateVisibleProgress
        /// </summary>
        public bool ReinstateVisibleProgress
        {
            get
            {
                return this.reinstateVisibleProgress;
            }

            set
            {
                if (this.reinstateVisibleProgress != value)
                {
                    // Starts false in the constructor and is not changed by the reinstate flow.
                    this.reinstateVisibleProgress = value;
                    this.OnPropertyChanged("ReinstateVisibleProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether CloudManageIsNotWorking
        /// </summary>
        public bool CloudManageIsNotWorking
        {
            get
            {
                return this.cloudManageIsNotWorking;
            }

            set
            {
                // True when no cancel, renew or reinstate request is running; each action sets it
                // false on start and the RequestDone methods or the renewal popup's Closing
                // handler set it back to true.
                if (this.cloudManageIsNotWorking != value)
                {
                    this.cloudManageIsNotWorking = value;
                    this.OnPropertyChanged("CloudManageIsNotWorking");
                }
            }
        }

        #endregion

        /// <summary>
        /// Clear events to allow the GC
        /// </summary>
        public override void ClearEvent()
        {
            // The handler is detached synchronously so no further network updates reach this
            // instance, and the heavier shutdown in CloseEvent is queued to a pool thread.
            if (this.cns != null)
            {
                this.cns.NetworkUpdated -= CnsNetworkUpdated;
            }

            // CloseEvent detaches the handler again, which has no effect when it is already gone,
            // then stops the checker and the timer.
            ThreadPool.QueueUserWorkItem(this.CloseEvent);
        }

        /// <summary>
        /// Determines if can cancel subscription
        /// </summary>
        /// <param name="o">object of cancel suscription</param>
        /// <returns>determines if can cancel suscription</returns>
        private static bool OnCanCancelSubscription(object o)
        {
            // Always true; CancelSubscription itself returns early when refId, serviceTag or key1
            // is empty.
            return true;
        }

        /// <summary>
        /// Determines if can reinstate subscription
        /// </summary>
        /// <param name="o">object of reinstate suscription</param>
        /// <returns>determines if can reinstate suscription</returns>
        private static bool OnCanReinstateSubscription(object o)
        {
            // Always true; ReinstateSubscription performs its own check of the three identifiers.
            return true;
        }

        /// <summary>
        /// Determines if can renew subscription
        /// </summary>
        /// <param name="o">object of renew suscription</param>
        /// <returns>determines if can renew suscription</returns>
        private static bool OnCanRenewSubscription(object o)
        {
            // Always true; RenewSubscription logs and returns when any identifier is missing.
            return true;
        }

        /// <summary>
        /// Start the network check in a thread
        /// </summary>
        /// <param name="state">Object in parameter to support <see cref="WaitCallback"/></param>
        private void BgWorkerDoWork(object state)
        {
            // cns is null only when CloseEvent has already run; in that case a new checker is
            // created and started.
            if (this.cns == null)
            {
                this.cns = new CheckNetworkStatus { Caller = "CloudMainViewModel" };
            }

            // The handler is attached before StartNetworkCheck so the first status report is not
            // missed.
            this.cns.NetworkUpdated += this.CnsNetworkUpdated;
            this.cns.StartNetworkCheck();
        }

        /// <summary>
        /// Execute action on network activity change
        /// </summary>
        private void CnsNetworkUpdated()
        {
            // aditional null check as the process can be still in progress when the object is destroyed
            if (Application.Current != null)
            {
                // Application.Current can be null while the application is shutting down and a
                // network update is still in flight.
                Application.Current.Dispatcher.BeginInvoke(
                                        (Action)
                                        (() =>
                                        {
                                                // The dependency property must be written on the
                                                // dispatcher thread, so availability is copied
                                                // across here rather than on the calling thread.
                                                this.CanModifyOnlineSettings = this.cns.OnlineNetWorkIsAvaible;
                                                this.OnPropertyChanged("CanModifyOnlineSettings");
                                        }), DispatcherPriority.DataBind);
            }

            // The dashboard is refreshed on every network change, whether the network went up or
            // down.
            ThreadPool.QueueUserWorkItem(this.UpdateInfoDashboard);
            // Account information is reloaded only when the network is available, since it needs a
            // service call.
            if (this.cns.OnlineNetWorkIsAvaible)
            {
                // PreLoadInfo is called directly here, so its service call runs on the thread that
                // raised the network update and blocks it until the call returns.
                this.PreLoadInfo(null);
            }
        }

        /// <summary>
        /// Runs on a pool thread: when the online context is available it loads the current account
        /// without forcing a server refresh, then stores the purchase id as refId on the UI thread
        /// and queues PreLoadInfo; when offline nothing is changed.
        /// </summary>
        private void GetCloudInfo(object state)
        {
            bool isOnline = CloudProfileManagement.InitContext();
            if (isOnline)
            {
                OLAccountManager olAccountManager = new OLAccountManager();
                // Passing false lets the account manager skip forcing a server update; the
                // forceRefresh field is not involved here.
                olAccountManager.RefreshCurrentAccountInfoExtended(false);

                var currentAccount = olAccountManager.CurrentAccount;

                // The account is captured in a local so the dispatcher callback uses the instance
                // read on this thread.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.refId = currentAccount.PurchaseId;

                    // Example: an expiry 20 days ahead gives Days 20, which is within 30, so
                    // renewal is shown; an expiry already past or 45 days ahead leaves the flag
                    // unchanged; 30 days and 23 hours still counts because Days truncates to 30.
                    if (currentAccount.expireTime > DateTime.Now &&
                        currentAccount.expireTime.Subtract(DateTime.Now).Days <= 30)
                    {
                        this.IsRenewVisible = true;
                    }

                    UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "New refId: {0}", currentAccount.PurchaseId);
                    // PreLoadInfo is queued only after refId is set, so its account information
                    // request carries the purchase id.
                    ThreadPool.QueueUserWorkItem(this.PreLoadInfo);
                }));
            }
        }

        /// <summary>
        /// Open the clever bridge popup to upgrade the user storage
        /// </summary>
        /// <param name="o">object to open upgrade</param>
        private void OpenUpgrade(object o)
        {
            // All three identifiers are required for the upgrade link; each missing one is logged
            // separately so the log shows which blocked it, and the user sees no message.
            if (string.IsNullOrEmpty(this.key1) || string.IsNullOrEmpty(this.serviceTag) || string.IsNullOrWhiteSpace(this.refId))
            {
                UILoger.Log("Open Upgrade has failed ! one or more element is empty", LogLevelEnum.WARN);

                if (string.IsNullOrWhiteSpace(this.refId))
                {
                    UILoger.Log("Ref ID is Empty !", LogLevelEnum.WARN);
                }

                if (string.IsNullOrWhiteSpace(this.key1))
                {
                    UILoger.Log("License Information is Empty !", LogLevelEnum.WARN);
                }

                if (string.IsNullOrWhiteSpace(this.serviceTag))
                {
                    UILoger.Log("Service Tag is Empty !", LogLevelEnum.WARN);
                }

                return;
            }

            // The timer is created on the command's thread, ticks every 300 ms on that dispatcher
            // while the popup is open, and is stopped by the popup's Closing handler or by
            // CloseEvent.
            this.dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            this.dispatcherTimer.Tick += this.DispatcherTimerTick;
            this.dispatcherTimer.Start();

            UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "Upgrade Url request: {0}, {1}", this.refId, this.serviceTag);

            // The brand sent to the service depends on a configuration flag equal to "1"; any
            // other value, including a missing key, selects the other brand.
            var brand = ConfigurationManager.AppSettings["alienRespawn"] == "1" ? Brand.CybeRel : Brand.Torritix;

            // Reset before each popup so a selection left over from a previous popup does not
            // trigger the offline payment message.
            this.isOfflinePaymentSelected = false;

            
            // GetUpgradeUri runs synchronously on the thread that executed the command, which is
            // normally the UI thread.
            try
            {
                // use the API to get the link
                CloudAccountManagementService.UpgradeUrlServiceResponse response = this.cloudAccountManagementClient.GetUpgradeUri(
                    this.refId,
                    this.serviceTag,
                    this.key1,
                    brand,
                    GenericTranslateManager.GetInstance().BaseLanguage);

                // A null response is only logged as an error; the user gets no message in that
                // case.
                if (response != null)
                {
                    UILoger.Log("CloudBackupUserAccountViewModel : GetKey1Handler Show the popup " + response.Url, LogLevelEnum.DEBUG);

                    
                        // The popup is built and shown inside a dispatcher callback.
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // The shared popup view model is cleared of earlier content and
                            // pointed at the returned upgrade URL; new Uri throws if the URL is
                            // not an absolute URI.
                            this.cleverbridgePopupViewModel.FrameContent = null;
                            this.cleverbridgePopupViewModel.FrameSource = new Uri(response.Url);

                            this.popup = new CleverbridgePopup { VM = this.cleverbridgePopupViewModel };
                            // On closing, the timer is stopped and, if offline payment was
                            // selected by then, an informational message is shown.
                            this.popup.Closing += (sender, args) =>
                            {
                                if (this.dispatcherTimer != null)
                                {
                                    this.dispatcherTimer.Stop();
                                }

                                if (this.isOfflinePaymentSelected)
                                {
                                    ViewModelFactory.ShowMessageBox.Invoke(
                                          GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_059"),
                                          MessageBoxButton.OK, null);
                                }
                            };


                            // The preferred size is used both as the size and as the minimum size,
                            // so the popup can be enlarged but not shrunk below it.
                            var prefSize = ScreenSettingsHandler.GetPreferedSize(this.popup);
                            this.popup.Height = prefSize.Height;
                            this.popup.Width = prefSize.Width;
                            this.popup.MinHeight = prefSize.Height;
                            this.popup.MinWidth = prefSize.Width;

                            // ShowDialog blocks until the popup closes, so the refresh below runs
                            // only after the user has finished with it.
                            this.popup.ShowDialog();

                            // Makes the next UpdateInfoDashboard call ask for a server update;
                            // that method clears the flag after one use.
                            this.forceRefresh = true;

                            // Update Cloud info !!!
                            ThreadPool.QueueUserWorkItem(this.PreLoadInfo);
                            // PreLoadInfo reloads which actions are enabled, and
                            // UpdateInfoDashboard reloads storage data and history and clears the
                            // busy flags.
                            ThreadPool.QueueUserWorkItem(this.UpdateInfoDashboard);
                        }));
                  
                }
                else
                {
                    UILoger.Log("link object instance FAILED", LogLevelEnum.ERROR);
                }
                
            }
            catch (Exception e)
            {
                // fail
                UILoger.Log(
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "Error while retrieving upgrade link: {0}", 
                        e.Message), 
                    LogLevelEnum.IFACE);

                // The error box is shown from within the catch on the calling thread, with a
                // translated text rather than the exception message.
                ViewModelFactory.ShowMessageBox.Invoke(
                                      GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_058"),
                                      MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Callback function to handle the results of the key1
        /// The backgroundworker will be launch only when opening the dialog
        /// </summary>
        /// <param name="sender">The target object</param>
        /// <param name="e">The value that the BgwGetKey1 work has processed</param>
        private void BgwGetKey1DoWork(object sender, DoWorkEventArgs e)
        {
            UILoger.Log("CloudBackupUserAccountViewModel : BgwGetKey1DoWork", LogLevelEnum.DEBUG);

            // The callback is wired before GetKey1 is called so the handler is in place when the
            // key is reported.
            UpgradeHandler upgradeHandler = new UpgradeHandler { GetKey1Handler = this.GetKey1Handler };

            upgradeHandler.GetKey1();
        }

        /// <summary>
        /// CallBack when the key1 is obtains
        /// The backgroundworker will be launch only when opening the dialog
        /// </summary>
        /// <param name="newKey1">The current Key1</param>
        private void GetKey1Handler(string newKey1)
        {
            // Called from the worker or whatever thread UpgradeHandler reports on; no change
            // notification is raised, because key1 is only read when a command runs.
            this.key1 = newKey1;
        }

        /// <summary>
        /// The Click event of GetStarted button.
        /// </summary>
        /// <returns>True if the popup window is closed successfully</returns>
        private bool GetStartedOnClick()
        {
            // Closing is dispatched asynchronously, so this returns true before the popup has
            // actually closed; when no popup exists nothing happens.
            Application.Current.Dispatcher
               .BeginInvoke(
               (Action)(() =>
               {
                   if (this.popup != null)
                   {
                       this.popup.Close();
                   }
               }));

            return true;
        }

        /// <summary>
        /// DownloadFileCompleted
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">completed arguments</param>
        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            UILoger.Log("Download file completed !");

            // The file name is relative, so it resolves against the process's current directory;
            // without the file the method does nothing.
            if (!File.Exists("tmp.xml"))
            {
                return;
            }

            var cdc = new ComputerDataCollector();

            // Setting XmlResolver to null stops the document from resolving external resources
            // such as DTDs while loading.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            try
            {
                // A load failure is only logged; processing continues with the empty document, so
                // the lookup below finds nothing and the item counts as inactive.
                xmlDocument.Load("tmp.xml");
            }
            catch (Exception ex)
            {
                UILoger.Log(ex.Message, LogLevelEnum.IFACE);
            }

            var xpathNavigator = xmlDocument.CreateNavigator();

            // The name table is needed to build the namespace manager that maps the cbn and cbt
            // prefixes used in the XPath below.
            if (xpathNavigator.NameTable != null)
            {
                var nsmgr = new XmlNamespaceManager(xpathNavigator.NameTable);
                nsmgr.AddNamespace("cbn", "http://xml.cleverbridge.com/2.400/cleverbridgeNotification.xsd");
                nsmgr.AddNamespace("cbt", "http://xml.cleverbridge.com/2.400/cleverbridgeTypes.xsd");

                // Selects the recurring billing status of the purchased item from the
                // notification; if any element along the path is missing the result is null.
                var xpathNavigatorClientItemStatus =
                    xpathNavigator.SelectSingleNode(
                        "/cbn:PaidOrderNotification/cbn:Purchase/cbt:Items/cbt:Item/cbt:RecurringBilling/cbt:ItemStatus",
                        nsmgr);

                var olAccountManager = new OLAccountManager();

                // The comparison is exact and case-sensitive: "Active" gives true, while "active",
                // any other status or a missing node gives false.
                var isClientItemActive = xpathNavigatorClientItemStatus != null && xpathNavigatorClientItemStatus.Value.Equals("Active");

                // The service tag is read again from the machine rather than using the cached
                // field, and the other details (product id, key1, upgrade state, item status) are
                // passed to the account manager.
                bool olSetMachinePlanReturnValue = olAccountManager.SetMachinePlan(cdc.GetServiceTag(), this.internalProductId, this.key1, string.Empty, UpgradeHandler.IsSystemUpgraded(), isClientItemActive);

                // Only the boolean result of SetMachinePlan is logged; it does not change any
                // state here.
                UILoger.LogVar(new { olSetMachinePlanReturnValue });
            }
        }

        /// <summary>
        /// Open system portal
        /// </summary>
        /// <param name="o">object</param>
        private void OpenPortal(object o)
        {
            // new Uri throws for a null or relative string; the command's can-execute check keeps
            // this from running when portal is empty.
            STUICore.Core.Helper.OpenUrl(new Uri(this.portal));
        }

        /// <summary>
        /// Open the manage file
        /// </summary>
        /// <param name="o">object</param>
        private void OpenManageFile(object o)
        {
            // The content view model receives this view model's type, as the popup view model does
            // in the constructor.
            CloudDataManageContentView view = new CloudDataManageContentView { VM = new CloudDataManageContentViewModel(this.GetType()) };
            View.ViewBase.ChangeMainView(view, isHome: false);
        }

        /// <summary>
        /// Reloads which subscription actions are allowed: all action flags are disabled and the
        /// busy flags set before the service call, and the result is applied on the UI thread
        /// through UpdateAccountInformation; the busy flags are cleared only by the dashboard
        /// update methods.
        /// </summary>
        private void PreLoadInfo(object state)
        {
            try
            {
                this.IsBusy = true;
                this.CloudAccountIsBusy = true;
                this.CloudHistoryIsBusy = true;
                this.IsCancelAccountEnabled = false;
                this.IsReinstateAccountEnabled = false;
                this.IsRenewalEnabled = false;

                // Uses refId, serviceTag and key1 as they are at this moment, which may still be
                // empty if the background lookups have not finished.
                AccountInformation accountInformation = this.cloudAccountManagementClient.GetAccountInformation(this.refId, this.serviceTag, this.key1);


                // On an exception the catch below only logs, so the three action flags stay
                // disabled until a later load succeeds.
                Application.Current.Dispatcher.BeginInvoke((Action)(() => UpdateAccountInformation(accountInformation)));
            }
            catch (Exception e)
            {
                // fail
                UILoger.LogErrorStringFormatted("Error while retrieving Account Information: {0} Stack {1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the UI thread and mirrors the server's permission flags onto the command enable
        /// properties.
        /// </summary>
        private void UpdateAccountInformation(AccountInformation accountInformation)
        {
            // No account information disables all three actions rather than keeping the previous
            // state.
            if (accountInformation == null)
            {
                this.IsCancelAccountEnabled = false;
                this.IsReinstateAccountEnabled = false;
                this.IsRenewalEnabled = false;
                return;
            }

            this.IsCancelAccountEnabled = accountInformation.IsCancelEnable;
            this.IsReinstateAccountEnabled = accountInformation.IsReinstateEnable;
            this.IsRenewalEnabled = accountInformation.IsRenewalEnable;
        }

        /// <summary>
        /// Refreshes account data on a pool thread, using and then clearing forceRefresh, copies
        /// storage info and backup history, and publishes them and the portal visibility on the UI
        /// thread at Render priority.
        /// </summary>
        private void UpdateInfoDashboard(object state)
        {
            OLAccountManager olAccountManager = new OLAccountManager();
            // forceRefresh is consumed once: a forced refresh requested by OpenUpgrade or a sync
            // command applies only to this call.
            olAccountManager.RefreshCurrentAccountInfoExtended(this.forceRefresh);
            this.forceRefresh = false;

            if (olAccountManager.CurrentAccount != null)
            {
                // refId is updated only when an account was found; otherwise the earlier value is
                // kept.
                this.refId = olAccountManager.CurrentAccount.PurchaseId;
            }

            // Portal readiness is stored in the shared application environment and read back in
            // the dispatcher callback below to set the portal visibility.
            ApplicationEnvironment.GetInstance().IsKineticWebSiteRunning = olAccountManager.WebPortalIsReadyToUse();

            this.PrsterDataInfo = OnlineDataStorageInfo.CopyTo(olAccountManager.CurrentAccount);
            this.PrsterBackupHistory = CollectionOnlineBackupHistory.CopyTo(olAccountManager.CurrentAccount);

            // The auto-properties have private setters that raise no notifications, so change
            // notifications for them are raised explicitly here once the values are in place.
            Application.Current.Dispatcher.BeginInvoke((Action)(
                () =>
                {
                    // Clears every busy flag set by PreLoadInfo, CloseMessage or the partial sync
                    // methods.
                    this.IsBusy = false;
                    this.CloudAccountIsBusy = false;
                    this.CloudHistoryIsBusy = false;
                    this.WebPortalVisibily = ApplicationEnvironment.GetInstance().IsKineticWebSiteRunning ? Visibility.Visible : Visibility.Collapsed;
                    this.OnPropertyChanged("WebPortalVisibily");
                    this.OnPropertyChanged("PrsterDataInfo");
                    this.OnPropertyChanged("PrsterBackupHistory");
                }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Determines if can open the portal
        /// </summary>
        /// <param name="o">object(s) in params</param>
        /// <returns>a value indicating whether the portal url is defined or not</returns>
        private bool OnCanOpenPortal(object o)
        {
            // An empty or missing portal setting disables the OpenPortal command.
            return !string.IsNullOrEmpty(this.portal);
        }

        /// <summary>
        /// Open Sync for account info
        /// </summary>
        /// <param name="o">object</param>
        private void OpenSyncCloudAccountInfo(object o)
        {
            // Forces a server update for the account info reload that follows.
            this.forceRefresh = true;
            ThreadPool.QueueUserWorkItem(this.UpdateCloudAccountInfo);
        }

        /// <summary>
        /// Open Sync for history
        /// </summary>
        /// <param name="o">object</param>
        private void OpenSyncCloudHistory(object o)
        {
            // Forces a server update for the history reload that follows.
            this.forceRefresh = true;
            ThreadPool.QueueUserWorkItem(this.UpdateCloudHistory);
        }

        /// <summary>
        /// Reloads only the storage data part on a pool thread with the requested refresh mode,
        /// then clears the account busy flag and notifies PrsterDataInfo on the UI thread.
        /// </summary>
        private void UpdateCloudAccountInfo(object o)
        {
            // Set directly on the pool thread, so the busy indicator is raised before the refresh
            // call begins.
            this.CloudAccountIsBusy = true;
            OLAccountManager olAccountManager = new OLAccountManager();
            olAccountManager.RefreshCurrentAccountInfoExtended(this.forceRefresh);
            this.forceRefresh = false;

            if (olAccountManager.CurrentAccount != null)
            {
                this.refId = olAccountManager.CurrentAccount.PurchaseId;
            }

            this.PrsterDataInfo = OnlineDataStorageInfo.CopyTo(olAccountManager.CurrentAccount);

            Application.Current.Dispatcher.BeginInvoke((Action)(
                () =>
                    {
                        this.CloudAccountIsBusy = false;
                        this.OnPropertyChanged("PrsterDataInfo");
                    }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Same pattern as UpdateCloudAccountInfo, but reloads only the backup history and its busy
        /// flag.
        /// </summary>
        private void UpdateCloudHistory(object o)
        {
            this.CloudHistoryIsBusy = true;
            OLAccountManager olAccountManager = new OLAccountManager();
            olAccountManager.RefreshCurrentAccountInfoExtended(this.forceRefresh);
            // Cleared here too, so a forced refresh requested for history is not repeated by the
            // next dashboard update.
            this.forceRefresh = false;

            if (olAccountManager.CurrentAccount != null)
            {
                this.refId = olAccountManager.CurrentAccount.PurchaseId;
            }

            this.PrsterBackupHistory = CollectionOnlineBackupHistory.CopyTo(olAccountManager.CurrentAccount);

            Application.Current.Dispatcher.BeginInvoke((Action)(
                 () =>
                 {
                     this.CloudHistoryIsBusy = false;
                     this.OnPropertyChanged("PrsterBackupHistory");
                 }), DispatcherPriority.Render);
        }

        #region RenewSubscription

        /// <summary>
        /// Cancel the subscription of the user
        /// </summary>
        /// <param name="o">object to cancel suscription</param>
        private void CancelSubscription(object o)
        {
            // Returns without any message when an identifier is missing, so the command appears to
            // do nothing until the background lookups have finished.
            if (string.IsNullOrEmpty(this.refId) || string.IsNullOrEmpty(this.serviceTag) || string.IsNullOrEmpty(this.key1))
            {
                return;
            }

            // The confirmation is shown asynchronously, and the cancellation only continues from
            // ConfirmCancelation when the user answers.
            Application.Current.Dispatcher
                .BeginInvoke(
                (Action)
                (() => ViewModelFactory.ShowMessageBox.Invoke(
                    GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"),
                    MessageBoxButton.YesNo,
                    this.ConfirmCancelation)));
        }

        /// <summary>
        /// Confirm the cancelation of the subscription
        /// </summary>
        /// <param name="message">get the disclaimer result action</param>
        /// <returns>true if the cancelation is started</returns>
        private bool ConfirmCancelation(MessageBoxResult message)
        {
            // Any answer other than Yes, including closing the box, leaves the subscription
            // untouched.
            if (message != MessageBoxResult.Yes)
            {
                return false;
            }

            // The identifiers are checked again at confirmation time, after the user has answered.
            if (string.IsNullOrEmpty(this.refId) || string.IsNullOrEmpty(this.serviceTag) || string.IsNullOrEmpty(this.key1))
            {
                return false;
            }

                // Marks an action as running and shows the cancellation progress step in its
                // cycling state before the request is queued.
                this.CloudManageIsNotWorking = false;
                this.CancelVisibleProgress = true;
                this.CancelProcessInfos[0].State = ProcessControlState.InProgressCycling;
                // The UI is locked through the dispatcher; CancelationRequestDone unlocks it on
                // both success and failure.
                Application.Current.Dispatcher.BeginInvoke((Action)(() => View.ViewBase.LockUI(false)));
                ThreadPool.QueueUserWorkItem(this.BgworkerCancelation, null);
            
            return true;
        }

        /// <summary>
        /// cancel subscription process
        /// </summary>
        /// <param name="state">parameter on the worker process</param>
        private void BgworkerCancelation(object state)
        {
            // Starts as false, so an exception, including one caused by a null response, is
            // reported as a failed cancellation.
            bool isCancelationSucceded = false;
            try
            {
                UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "cancel subscription request : {0} {1}", this.refId, this.serviceTag);

                // The call blocks this pool thread until the service answers.
                ServiceResponse cancelationResponse = this.cloudAccountManagementClient.CancelSubscription(this.refId, this.serviceTag, this.key1);
                isCancelationSucceded = cancelationResponse.IsSuccess;

                UILoger.Log(" cancel subscription response " + isCancelationSucceded, LogLevelEnum.DEBUG);
            }
            catch (Exception e)
            {
                // fail
                UILoger.LogErrorStringFormatted("Error while cancel subscription the account: {0} Stack {1}", e.Message, e.StackTrace);
            }

            // Called on every path so the UI is always unlocked and a result message is always
            // shown.
            this.CancelationRequestDone(isCancelationSucceded);
        }

        /// <summary>
        /// The message alert at the end of cancelation process
        /// </summary>
        /// <param name="isCancelationSucceded">determines if the cancelation is succeded</param>
        private void CancelationRequestDone(bool isCancelationSucceded)
        {
            // Unlocking is queued to the dispatcher while the state below is set on the worker
            // thread.
            Application.Current.Dispatcher.BeginInvoke((Action)(View.ViewBase.UnLockUI));
                this.CloudManageIsNotWorking = true;
                // Success marks the step Finished; failure returns it to Current, the state it had
                // before the attempt.
                this.CancelProcessInfos[0].State = isCancelationSucceded ?
                               ProcessControlState.Finished :
                               ProcessControlState.Current;

            if (isCancelationSucceded)
            {
                // isCancel tells CloseMessage to leave this screen once the user dismisses the
                // result message.
                this.isCancel = true;

                // Refresh the cloud activation protection index item
                DsProtectionIndex.ProtectionIndex.GetInstance().Refresh(typeof(CloudActivationProtectionIndeItem));
                // Notifies another process over the pipe so that it shows the cloud deactivation
                // toaster.
                PipeClient.sendMsg(WCFComm.ToasterMessageEnum.SHOWTOASTER_CLOUDDEACTIVATION.ToString());
            }

            // The message text is chosen here on the worker thread and captured by the dispatcher
            // callback below.
            string message = isCancelationSucceded
                ? GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_052")
                : GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_053");

            // CloseMessage runs when the user dismisses the box and reloads account state.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => ViewModelFactory.ShowMessageBox.Invoke(message, MessageBoxButton.OK, this.CloseMessage)));
        }

        /// <summary>
        /// Renew the subscription of the user
        /// </summary>
        /// <param name="o">parameters from renew subscription</param>
        private void RenewSubscription(object o)
        {
            if (string.IsNullOrEmpty(this.refId) || string.IsNullOrEmpty(this.serviceTag) || string.IsNullOrEmpty(this.key1))
            {
                // Only whether key1 is empty is logged, never its value.
                UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "One parameter is null: Refid: {0}, ServiceTag: {1}, Key1 empty: {2}", this.refId, this.serviceTag, string.IsNullOrEmpty(this.key1));
                return;
            }

            // The UI stays locked until RenewRequestDone or the renewal popup's Closing handler
            // unlocks it.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => View.ViewBase.LockUI(false)));

            this.CloudManageIsNotWorking = false;
            this.RenewVisibleProgress = true;
            // The renewal progress step cycles until the request is resolved.
            this.RenewalProcessInfos[0].State = ProcessControlState.InProgressCycling;

            // The service call runs on a pool thread so the UI thread stays responsive.
            ThreadPool.QueueUserWorkItem(this.BgworkerRenew,  null);
        }

        /// <summary>
        /// subscription renewal process
        /// </summary>
        /// <param name="state">parameter on the worker process</param>
        private void BgworkerRenew(object state)
        {
            try
            {
                UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "renew subscription requested {0} {1}", this.refId, this.serviceTag);

                RenewalServiceResponse renewalResponse = this.cloudAccountManagementClient.RenewSubscription(this.refId, this.serviceTag, this.key1);

                UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "Renew subscription response: {0}", renewalResponse.IsSuccess);

                // A failed response goes straight to RenewRequestDone(false); only a successful
                // one is inspected for how to continue.
                if (renewalResponse.IsSuccess)
                {
                    switch (renewalResponse.ActionType)
                    {
                        // The service completed the renewal itself, so the success message is
                        // shown directly.
                        case ActionType.Api:
                            this.RenewRequestDone(renewalResponse.IsSuccess);
                            break;
                        case ActionType.Url:
                            // A URL action with an empty URL is reported as a completed successful
                            // renewal instead of opening a popup.
                            if (!string.IsNullOrEmpty(renewalResponse.Url))
                            {
                                // The popup is built on the UI thread, reusing the shared popup
                                // view model after clearing its content.
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                            this.cleverbridgePopupViewModel.FrameContent = null;
                                            this.cleverbridgePopupViewModel.FrameSource = new Uri(renewalResponse.Url);

                                            this.popup = new CleverbridgePopup { VM = this.cleverbridgePopupViewModel };
                                            // Closing the renewal popup unlocks the UI and resets
                                            // the step to Current, not Finished, and no result
                                            // message is shown on this path; the offline payment
                                            // message is still shown if that flag is set.
                                            this.popup.Closing += (sender, args) =>
                                            {
                                                     Application.Current.Dispatcher.BeginInvoke((Action)(View.ViewBase.UnLockUI));
                                                     this.CloudManageIsNotWorking = true;
                                                     this.RenewalProcessInfos[0].State = ProcessControlState.Current;

                                                     if (this.dispatcherTimer != null)
                                                    {
                                                        this.dispatcherTimer.Stop();
                                                    }

                                                    if (this.isOfflinePaymentSelected)
                                                    {
                                                        ViewModelFactory.ShowMessageBox.Invoke(
                                                            GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_059"),
                                                            MessageBoxButton.OK,
                                                            null);
                                                    }
                                            };

                                            // As with the upgrade popup, the preferred size is
                                            // also the minimum size.
                                            var prefSize = ScreenSettingsHandler.GetPreferedSize(this.popup);
                                            this.popup.Height = prefSize.Height;
                                            this.popup.Width = prefSize.Width;
                                            this.popup.MinHeight = prefSize.Height;
                                            this.popup.MinWidth = prefSize.Width;
                                            // ShowDialog blocks this dispatcher callback, so the
                                            // refresh requests below are queued only after the
                                            // popup closes.
                                            this.popup.ShowDialog();

                                            // Update Cloud info !!!
                                            ThreadPool.QueueUserWorkItem(this.PreLoadInfo);
                                            // Unlike the upgrade flow, forceRefresh is not set
                                            // here, so the dashboard refresh uses whatever value
                                            // the flag currently has.
                                            ThreadPool.QueueUserWorkItem(this.UpdateInfoDashboard);
                                    }));
                            }
                            else
                            {
                                this.RenewRequestDone(renewalResponse.IsSuccess);
                            }

                            break;
                    }
                }
                else
                {
                    // The response's false value is passed on, giving the failure message.
                    this.RenewRequestDone(renewalResponse.IsSuccess);
                }
            }
            catch (Exception e)
            {
                // fail
                UILoger.LogErrorStringFormatted("Error while renewing the account: {0} Stack {1}", e.Message, e.StackTrace);
                // An exception, including one from a null response, is reported as a failed
                // renewal so the UI is unlocked.
                this.RenewRequestDone(false);
            }
        }

        /// <summary>
        /// The message alert at the end of renewal process
        /// </summary>
        /// <param name="isRenewSucceded">determines if the renew suscription is succeded</param>
        private void RenewRequestDone(bool isRenewSucceded)
        {
            // Unlocking is queued to the dispatcher while the state below is written on the
            // calling thread.
            Application.Current.Dispatcher.BeginInvoke((Action)(View.ViewBase.UnLockUI));
                this.CloudManageIsNotWorking = true;
                // Success marks the renewal step Finished; failure returns it to Current.
                this.RenewalProcessInfos[0].State = isRenewSucceded ?
                ProcessControlState.Finished :
                ProcessControlState.Current;

            string message = isRenewSucceded
                ? GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_056")
                : GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_057");

            // The same CloseMessage callback as the other flows reloads account state when the box
            // is dismissed.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => ViewModelFactory.ShowMessageBox.Invoke(message, MessageBoxButton.OK, this.CloseMessage)));
        }

        #endregion

        #region ReinstateSubscription

        /// <summary>
        /// Reinstate the subscription of the user
        /// </summary>
        /// <param name="o">object to reinstate suscription</param>
        private void ReinstateSubscription(object o)
        {
            // As in the other actions, a missing identifier returns silently.
            if (string.IsNullOrEmpty(this.refId) || string.IsNullOrEmpty(this.serviceTag) || string.IsNullOrEmpty(this.key1))
            {
                return;
            }

            // Locks the UI and marks the reinstate step as cycling before the request is queued.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => View.ViewBase.LockUI(false)));
            this.CloudManageIsNotWorking = false;
            this.ReinstateProcessInfos[0].State = ProcessControlState.InProgressCycling;
            ThreadPool.QueueUserWorkItem(this.BgworkerReinstate, null);
        }

        /// <summary>
        /// subscription reinstate process
        /// </summary>
        /// <param name="state">parameter on the worker process</param>
        private void BgworkerReinstate(object state)
        {
            // Defaults to false so an exception or null response counts as failure.
            bool isReinstateSucceded = false;
            try
            {
                UILoger.LogStringFormatted(LogLevelEnum.DEBUG, "reinstate subscription requested {0} {1}", this.refId, this.serviceTag);

                // Blocks this pool thread until the service answers.
                ServiceResponse reinstateResponse = this.cloudAccountManagementClient.ReinstateSubscription(this.refId, this.serviceTag, this.key1);
                isReinstateSucceded = reinstateResponse.IsSuccess;

                UILoger.Log(" reinstate subscription response " + isReinstateSucceded, LogLevelEnum.DEBUG);
            }
            catch (Exception e)
            {
                // fail
                UILoger.LogErrorStringFormatted("Error while reinstating the account: {0}  Stack {1}", e.Message, e.StackTrace);
            }

            // Always called so the UI is unlocked and the outcome reported.
            this.ReinstateRequestDone(isReinstateSucceded);
        }

        /// <summary>
        /// The message alert at the end of reinstate process
        /// </summary>
        /// <param name="isReinstateSucceded">determines if the reinstate suscription is succeded</param>
        private void ReinstateRequestDone(bool isReinstateSucceded)
        {
            // Unlocking is queued to the dispatcher while the state below is set on the worker
            // thread.
            Application.Current.Dispatcher.BeginInvoke((Action)(View.ViewBase.UnLockUI));
                this.CloudManageIsNotWorking = true;
                // Success marks the reinstate step Finished; failure returns it to Current.
                this.ReinstateProcessInfos[0].State = isReinstateSucceded ?
                               ProcessControlState.Finished :
                               ProcessControlState.Current;

            // On success the cloud activation protection index item is refreshed, mirroring the
            // cancellation path.
            if (isReinstateSucceded)
            {
                DsProtectionIndex.ProtectionIndex.GetInstance().Refresh(typeof(CloudActivationProtectionIndeItem));
                // Notifies another process over the pipe so that it shows the cloud activation
                // toaster.
                PipeClient.sendMsg(WCFComm.ToasterMessageEnum.SHOWTOASTER_CLOUDACTIVATION.ToString());
            }

            string message = isReinstateSucceded
                ? GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_054")
                : GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_055");

            // Dismissing the message runs CloseMessage, which reloads account information and the
            // dashboard.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => ViewModelFactory.ShowMessageBox.Invoke(message, MessageBoxButton.OK, this.CloseMessage)));
        }
        #endregion ReinstateSubscription

        /// <summary>
        /// Close the message box
        /// </summary>
        /// <param name="messageboxResult">message box result</param>
        /// <returns>determines if can close the message</returns>
        private bool CloseMessage(MessageBoxResult messageboxResult)
        {
            // updating account info
            this.IsBusy = true;
            // All actions are disabled and the busy flags raised until fresh account information
            // arrives.
            this.CloudAccountIsBusy = true;
            this.CloudHistoryIsBusy = true;
            this.IsCancelAccountEnabled = false;
            this.IsReinstateAccountEnabled = false;
            this.IsRenewalEnabled = false;

            // The account information fetch and the dashboard update run in order on one pool
            // thread.
            ThreadPool.QueueUserWorkItem(s =>
            {
                try
                {
                    AccountInformation accountInformation = this.cloudAccountManagementClient.GetAccountInformation(this.refId, this.serviceTag, this.key1);

                    Application.Current.Dispatcher.BeginInvoke((Action)(() => UpdateAccountInformation(accountInformation)));
                }
                catch (Exception e)
                {
                    // fail
                    UILoger.LogErrorStringFormatted("Error while retrieving Account Information: {0} Stack {1}", e.Message, e.StackTrace);
                }

                // Runs even when the fetch above failed, so the busy flags set above are always
                // cleared.
                this.UpdateInfoDashboard(null);
            });

            // redirect to the home page if backup is cancel.
            if (this.isCancel)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // After a successful cancellation the user leaves this screen: upgraded
                    // systems go to the manage view, others to the home view.
                    if (UpgradeHandler.IsSystemUpgraded())
                    {
                        ManageMainView view = new ManageMainView();
                        // The view is made the main view before its view model is assigned.
                        View.ViewBase.ChangeMainView(view, isHome: false);
                        view.VM = new ManageMainViewModel(Features.Manage);
                    }
                    else
                    {
                        var home = new Home();
                        home.VM = new HomeViewModel();
                        View.ViewBase.ChangeMainView(home, isHome: true);
                    }
                })); 
            }
           
            // Returns true whatever button was pressed; the result is not inspected.
            return true;
        }

        /// <summary>
        /// Clear event to the allow the GC to destroy the object
        /// </summary>
        /// <param name="state">object parameter</param>
        private void CloseEvent(object state)
        {
            if (this.cns != null)
            {
                // Stops the checker before detaching and releasing it; if BgWorkerDoWork runs
                // after this it will create a new checker.
                this.cns.StopNetworkCheck();
                this.cns.NetworkUpdated -= this.CnsNetworkUpdated;
                this.cns = null;
            }

            // The timer is stopped only while it is running; a timer from an earlier popup that
            // has already stopped is left as it is.
            if (this.dispatcherTimer != null && this.dispatcherTimer.IsEnabled)
            {
                this.dispatcherTimer.Stop();
            }
        }
    }
}
