/*
 * Drives the cloud backup account screen in three modes (login, account creation and account
 * update), switching between them through Context and FormToShow and enabling Save only when
 * ValideForms finds the current form complete and the network online. Validate routes each mode:
 * creation and login end in BgValidateFormdoWork, which creates the account or hands off to
 * DoAccountCredential, while updates go to UpdateAccountSettings. Credentials, machine ids and
 * flags are shared through WorkContext.Instance.ContextSettings, the registry via RegistryHelper
 * and the saved cloud profile, and StoreUserInformation writes them back once an account is
 * usable. Long server calls run on worker threads and return to the UI through the dispatcher,
 * message box callbacks and finally GoBack or Cancel, which pick the next view from the caller
 * that opened the screen.
 */
namespace WeldeVia.Implementation.Backup.CloudBackup.UserAccount
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.ComponentModel;
    using global::System.Globalization;
    using global::System.Linq;
    using global::System.Security;
    using global::System.Text.RegularExpressions;
    using global::System.Threading;
    using global::System.Windows;
    using global::System.Windows.Input;
    using global::System.Windows.Shell;
    using global::System.Windows.Threading;
    using STCommonData.Context;
    using STCommonData.GenericPatterns;
    using STOLIndexManagement;
    using STUICore.Backup.Cloud;
    using STUICore.Core;
    using STUICore.Logging;
    using STUICore.MonitorNetwork;
    using STUICore.Notification;
    using STUICore.Pipe;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.TaskBar;
    using STUIMvvmCommon.UI;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using WeldeVia.Implementation.EULA;
    using WeldeVia.ScreenSettings;
    using STUIViews;
    using STUIViews.Backup.CloudBackup;
    using STUIViews.Backup.CloudBackup.UserAccount;
    using STUIViews.EULA;
    using STUIViews.Restore.DataRestore;
    using STUIComponents.Upgrade;
    using TranslateFrmk;

    using DSProtectionIndexItems = DsProtectionIndex.ProtectionIndexItems;
    using DialogCallbackDelegate = STUIViews.MainWindow.DialogCallbackDelegate;
    using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
    using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
    using STUIComponents.SelectiveRecovery;

    public partial class CloudBackupUserAccountViewModel : ViewModelBase, IDataErrorInfo
    {
        private const string ProductIdBegin = "<DBRPRODUCTID>";

        private const string ProductIdEnd = "</DBRPRODUCTID>";

        private const string InternalProductIdBegin = "<DBRINTERNALPRODUCTID>";

        private const string InternalProductIdEnd = "</DBRINTERNALPRODUCTID>";

        private const string ReferenceNumberBegin = "<CLEVERBRIDGE-REFERENCENUMBER>";

        private const string ReferenceNumberEnd = "</CLEVERBRIDGE-REFERENCENUMBER>";

        /// <summary>
        /// JavaScript that installs a window.onerror handler returning true, which tells the
        /// browser the error is handled so no script error is reported to the user.
        /// </summary>
        private const string DisableScriptError = "function noError(){return true;} window.onerror = noError;";

        /// <summary>
        /// Values for FormToShow: InitComponent starts on LoginForm, ShowCreateAccount and
        /// ShowFinalizeAccountFlow switch to CreateForm, and ShowEditAccountPopup switches to
        /// UpdateForm.
        /// </summary>
        private const int LoginForm = 0;

        private const int CreateForm = 1;

        private const int UpdateForm = 2;

        /// <summary>
        /// Registered as a dependency property, so reads and writes go through GetValue and
        /// SetValue and must happen on the thread that owns this object;
        /// NetworkStatusNetworkUpdated therefore marshals its update to the dispatcher.
        /// </summary>
        private static readonly DependencyProperty CanModifyOnlineSettingsProperty = DependencyProperty.Register("CanModifyOnlineSettings", typeof(bool), typeof(CloudBackupUserAccountViewModel));

        /// <summary>
        /// Read from the OfflinePaymentFlag app setting by the first two constructors; the
        /// constructors that take a caller leave it null.
        /// </summary>
        private readonly string offlinePaymentFlag;

        /// <summary>
        /// Loaded once per instance from CloudProfileManagement; its ServerURL seeds onlineAccount,
        /// and SettingsViewmodel exposes it so login and creation can write the user name and
        /// password into it.
        /// </summary>
        private readonly CloudProfileInfo currentCloudProfileInfo;

        // Handle online profile store locally
        private readonly OLAccount onlineAccount;
        /// <summary>
        /// Starts as a record with every text field empty and autorenew at 1; the bound properties
        /// such as EmailAddress and Country read and write its fields directly, so it is the form's
        /// backing store for creation and update.
        /// </summary>
        private readonly OLAccountSettings onlineAccountSettings;
        /// <summary>
        /// Created by the first two constructors; used for the user-name check, account creation,
        /// account update and fetching account details.
        /// </summary>
        private readonly OLAccountManager onlineAccountManager;

        /// <summary>
        /// The view holds the password values the view model does not: UserInsecurePassword and
        /// UserInsecurePasswordCtrl for creation, UserCredInSecurePassword and UserCredPassword for
        /// login, plus SecurityScore used by ValideForms.
        /// </summary>
        private readonly CloudBackupUserAccountView cloudBackupUserAccountView;

        private readonly FileRestorationProfile fileRestorationProfile;
        /// <summary>
        /// The view model that opened this screen, or null; Cancel and GoBack test whether it is a
        /// DataRestoreSettingsViewModel or DataRestoreMainViewModel to choose the next view, and
        /// CreateAccountVisibility collapses the create button whenever it is set.
        /// </summary>
        private readonly object theCaller;

        private string referenceNumber = string.Empty;

        private string internalProductID = string.Empty;

        /// <summary>
        /// Last user name sent to the server by TestUserName; a repeated request for the same
        /// trimmed name starts no new check.
        /// </summary>
        private string currentUsernameCheck = string.Empty;

        /// <summary>
        /// GetKey1Handler resets this before each popup; when the popup closes, this flag or
        /// confirmationPageAlreadyReceived being true writes FinalizeCloudAccount to the registry.
        /// </summary>
        private bool isOfflinePaymentSelected;

        private bool confirmationPageAlreadyReceived;

        /// <summary>
        /// Created once in InitComponent and reused for every popup; GetKey1Handler clears its
        /// FrameContent and sets a new FrameSource before each show.
        /// </summary>
        private CleverbridgePopupViewModel cleverbridgePopupViewModel;

        private bool onlineEulaChecked;

        private Visibility editAccountVisibility;

        private bool visibleProgress;

        private bool isAccountVisible;

        private bool visibleCreateAccountProgress;

        private Visibility titleVisibility;

        /// <summary>
        /// Holds one of LoginForm, CreateForm or UpdateForm.
        /// </summary>
        private int formToShow;

        /// <summary>
        /// Selects which rules ValideForms applies and which path Validate, Cancel and
        /// BgValidateFormdoWork take; starts as Login.
        /// </summary>
        private AccountContextEnum context = AccountContextEnum.Login;

        private string cancelButtonLabel = string.Empty;

        /// <summary>
        /// Defaults to true, but each constructor overwrites it from the OnlineUserRemember
        /// registry value, and a missing or unparsable value leaves it false.
        /// </summary>
        private bool userRememberMe = true;

        /// <summary>
        /// Last key delivered to GetKey1Handler.
        /// </summary>
        private string key1 = string.Empty;

        /// <summary>
        /// Address used for a new account; BgValidateFormdoWork copies it into
        /// onlineAccountSettings.emailaddress just before the create call, apart from EmailAddress,
        /// which the update form edits.
        /// </summary>
        private string createAccountEmailAddress = string.Empty;

        /// <summary>
        /// Created by ShowCreateAccountPopup with a 300 ms interval and stopped by the popup's
        /// Closing handler.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Used to monitor network connexion
        /// </summary>
        private CheckNetworkStatus networkStatus;

        /// <summary>
        /// the cbridge popup window.
        /// </summary>
        private CleverbridgePopup popup;

        /// <summary>
        /// is account creation or edition allowed
        /// </summary>
        private bool canCreateAccount;

        /// <summary>
        /// is account credential correct
        /// </summary>
        private bool credentialIsOk;

        /// <summary>
        /// Does user need to complete account creation
        /// </summary>
        private bool hasToFinalizeCreation;

        /// <summary>
        /// Sent with a new account as CleverBridgeRefID; ShowEditAccountPopup fills it from the
        /// current account's PurchaseId and ShowFinalizeAccountFlow clears it.
        /// </summary>
        private string cleverbridgeReferenceId;

        private bool autoextend;

        /// <summary>
        /// Initialized by InitComponent from the FinalizeCloudAccount registry flag.
        /// </summary>
        private Visibility finalizeAccountVisibility;

        /// <summary>
        /// Does Protection Index Need to be refresh
        /// </summary>
        private bool doUpdateProtectionIndex;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudBackupUserAccountViewModel"/> class
        /// </summary>
        /// <param name="cloudBackupUserAccountView">
        /// The account view.
        /// </param>
        public CloudBackupUserAccountViewModel(CloudBackupUserAccountView cloudBackupUserAccountView)
        {
            // Each constructor creates the network checker first and queues BgWorkerDoWork on the
            // thread pool, which subscribes to it and starts checking; network state therefore
            // arrives after construction and re-runs ValideForms through
            // NetworkStatusNetworkUpdated.
            networkStatus = new CheckNetworkStatus() { Caller = "CloudBackupUserAccountViewModel" };
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
            // InitComponent sets OnlineEulaChecked to false, so the registry value read below must
            // come after it to take effect.
            this.InitComponent();

            this.offlinePaymentFlag = global::System.Configuration.ConfigurationManager.AppSettings["OfflinePaymentFlag"];
            string eulaChecked = RegistryHelper.ReadInRegistryDataSafe("cloudEULA");
            if (!string.IsNullOrEmpty(eulaChecked))
            {
                // UpdateEulaCheck stores the value as bool.ToString(), e.g. "True"; bool.Parse
                // throws on any other non-empty text.
                this.OnlineEulaChecked = bool.Parse(eulaChecked);
            }

            // Set Cloud parameters
            this.cloudBackupUserAccountView = cloudBackupUserAccountView;

            // Collection of cloud profile settings
            this.currentCloudProfileInfo = CloudProfileManagement.LoadProfileInfo();

            // Initialize Online account info
            this.onlineAccountSettings = new OLAccountSettings()
            {
                accountname = string.Empty,
                address1 = string.Empty,
                address2 = string.Empty,
                autorenew = 1,
                brand = string.Empty,
                businessphone = string.Empty,
                cellphone = string.Empty,
                city = string.Empty,
                country = string.Empty,
                customernumber = string.Empty,
                emailaddress = string.Empty,
                firstname = string.Empty,
                homenumber = string.Empty,
                language = string.Empty,
                lastname = string.Empty,
                licensekey = string.Empty,
                lob = string.Empty,
                mod = string.Empty,
                postal = string.Empty,
                servicetag = string.Empty,
                sku = string.Empty,
                state = string.Empty
            };
            // Login, password, machine id and user id come from the shared WorkContext settings,
            // so an earlier session pre-fills the form; ServerURL comes from the loaded profile.
            this.onlineAccount = new OLAccount() { Login = WorkContext.Instance.ContextSettings["OLLogin"], PassWord = WorkContext.Instance.ContextSettings["OLPassword"], ServerURL = this.currentCloudProfileInfo.ServerURL, CurrentMachineAuth = WorkContext.Instance.ContextSettings["OLMachineID"], MemberAuth = WorkContext.Instance.ContextSettings["OLUserID"] };
            this.onlineAccountManager = new OLAccountManager();
            string rememberMeString = RegistryHelper.ReadInRegistryDataSafe("OnlineUserRemember");
            // Writes the field directly, bypassing the UserRememberMe setter so the registry is
            // not rewritten and RememberID is not deleted; that is why the change notification is
            // raised by hand. A missing or non-boolean value makes TryParse store false.
            bool.TryParse(rememberMeString, out this.userRememberMe);
            this.OnPropertyChanged("UserRememberMe");
            if (this.UserRememberMe)
            {
                // Only a remembered session pre-fills the view's login password with the stored
                // password.
                this.cloudBackupUserAccountView.UserCredInSecurePassword = this.onlineAccount.PassWord;
            }

            this.CanModifyOnlineSettings = true;

            // These constructors use a different cancel label key than the ones that take a
            // caller.
            this.CancelButtonLabel = GenericTranslateManager.Instance.getValueByKey("IDS_DS_004");

            // Set EditAccountButton visible
            // only if a user is logged in
            // * there is machine id
            // * there is a value in the password textbox
            this.EditAccountVisibility = !string.IsNullOrEmpty(this.onlineAccount.CurrentMachineAuth) ?
                Visibility.Visible :
                Visibility.Collapsed;

            // The password check overrides the machine-id check: a machine id present but an empty
            // login password still ends Collapsed.
            if (string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserCredInSecurePassword))
            {
                this.EditAccountVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudBackupUserAccountViewModel"/> class
        /// </summary>
        /// <param name="cloudBackupUserAccountView">
        /// The account view.
        /// </param>
        public CloudBackupUserAccountViewModel(CloudBackupUserAccountView cloudBackupUserAccountView, bool finalizeAccount)
        {
            // Same setup as the single-argument constructor; the extra flag only decides whether
            // the screen opens straight in the finalize flow.
            networkStatus = new CheckNetworkStatus() { Caller = "CloudBackupUserAccountViewModel" };
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
            this.InitComponent();

            this.offlinePaymentFlag = global::System.Configuration.ConfigurationManager.AppSettings["OfflinePaymentFlag"];
            string eulaChecked = RegistryHelper.ReadInRegistryDataSafe("cloudEULA");
            if (!string.IsNullOrEmpty(eulaChecked))
            {
                this.OnlineEulaChecked = bool.Parse(eulaChecked);
            }

            // Set Cloud parameters
            this.cloudBackupUserAccountView = cloudBackupUserAccountView;

            // Collection of cloud profile settings
            this.currentCloudProfileInfo = CloudProfileManagement.LoadProfileInfo();

            // Initialize Online account info
            this.onlineAccountSettings = new OLAccountSettings()
            {
                accountname = string.Empty,
                address1 = string.Empty,
                address2 = string.Empty,
                autorenew = 1u,
                brand = string.Empty,
                businessphone = string.Empty,
                cellphone = string.Empty,
                city = string.Empty,
                country = string.Empty,
                customernumber = string.Empty,
                emailaddress = string.Empty,
                firstname = string.Empty,
                homenumber = string.Empty,
                language = string.Empty,
                lastname = string.Empty,
                licensekey = string.Empty,
                lob = string.Empty,
                mod = string.Empty,
                postal = string.Empty,
                servicetag = string.Empty,
                sku = string.Empty,
                state = string.Empty
            };
            this.onlineAccount = new OLAccount() { Login = WorkContext.Instance.ContextSettings["OLLogin"], PassWord = WorkContext.Instance.ContextSettings["OLPassword"], ServerURL = this.currentCloudProfileInfo.ServerURL, CurrentMachineAuth = WorkContext.Instance.ContextSettings["OLMachineID"], MemberAuth = WorkContext.Instance.ContextSettings["OLUserID"] };
            this.onlineAccountManager = new OLAccountManager();
            string rememberMeString = RegistryHelper.ReadInRegistryDataSafe("OnlineUserRemember");
            bool.TryParse(rememberMeString, out this.userRememberMe);
            this.OnPropertyChanged("UserRememberMe");
            if (this.UserRememberMe)
            {
                this.cloudBackupUserAccountView.UserCredInSecurePassword = this.onlineAccount.PassWord;
            }

            this.CanModifyOnlineSettings = true;

            this.CancelButtonLabel = GenericTranslateManager.Instance.getValueByKey("IDS_DS_004");

            // Set EditAccountButton visible
            // only if a user is logged in
            // * there is machine id
            // * there is a value in the password textbox
            this.EditAccountVisibility = !string.IsNullOrEmpty(this.onlineAccount.CurrentMachineAuth) ?
                Visibility.Visible :
                Visibility.Collapsed;

            if (string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserCredInSecurePassword))
            {
                this.EditAccountVisibility = Visibility.Collapsed;
            }

            if (finalizeAccount)
            {
                // Opens the creation form with canCreateAccount already true and an empty
                // reference id.
                this.ShowFinalizeAccountFlow(null);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudBackupUserAccountViewModel"/> class
        /// </summary>
        /// <param name="cloudBackupUserAccountView">
        /// The account view.
        /// </param>
        /// <param name="theCaller">
        /// the object that launched this view.
        /// </param>
        /// <param name="fileRestorationProfile">
        /// The file restoration profile
        /// </param>
        public CloudBackupUserAccountViewModel(CloudBackupUserAccountView cloudBackupUserAccountView, object theCaller, FileRestorationProfile fileRestorationProfile)
        {
            // Used when another screen opens this one; unlike the first two constructors it does
            // not read the cloudEULA registry value, so OnlineEulaChecked stays as InitComponent
            // set it, and it keeps the caller and restoration profile for navigation.
            networkStatus = new CheckNetworkStatus() { Caller = "CloudBackupUserAccountViewModel" };
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
            this.InitComponent();

            // Set Cloud parameters
            this.cloudBackupUserAccountView = cloudBackupUserAccountView;
            this.theCaller = theCaller;
            // Passed to RestoreIndexedDataProcessViewModel when a login started from the restore
            // settings screen succeeds.
            this.fileRestorationProfile = fileRestorationProfile;

            // Caller-launched instances use a different cancel label key.
            this.CancelButtonLabel = GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_039");

            // Collection of cloud profile settings
            this.currentCloudProfileInfo = CloudProfileManagement.LoadProfileInfo();

            // onlineAccount is built before onlineAccountSettings here; neither reads the other,
            // so the order has no effect.
            this.onlineAccount = new OLAccount() { Login = WorkContext.Instance.ContextSettings["OLLogin"], PassWord = WorkContext.Instance.ContextSettings["OLPassword"], ServerURL = this.currentCloudProfileInfo.ServerURL, CurrentMachineAuth = WorkContext.Instance.ContextSettings["OLMachineID"], MemberAuth = WorkContext.Instance.ContextSettings["OLUserID"] };
            this.onlineAccountSettings = new OLAccountSettings()
            {
                accountname = string.Empty,
                address1 = string.Empty,
                address2 = string.Empty,
                autorenew = 1u,
                brand = string.Empty,
                businessphone = string.Empty,
                cellphone = string.Empty,
                city = string.Empty,
                country = string.Empty,
                customernumber = string.Empty,
                emailaddress = string.Empty,
                firstname = string.Empty,
                homenumber = string.Empty,
                language = string.Empty,
                lastname = string.Empty,
                licensekey = string.Empty,
                lob = string.Empty,
                mod = string.Empty,
                postal = string.Empty,
                servicetag = string.Empty,
                sku = string.Empty,
                state = string.Empty
            };

            string rememberMeString = RegistryHelper.ReadInRegistryDataSafe("OnlineUserRemember");
            bool.TryParse(rememberMeString, out this.userRememberMe);
            this.OnPropertyChanged("UserRememberMe");
            if (this.UserRememberMe)
            {
                this.cloudBackupUserAccountView.UserCredInSecurePassword = this.onlineAccount.PassWord;
            }

            this.CanModifyOnlineSettings = true;

            // Set EditAccountButton visible
            // only if a user is logged in
            // * there is machine id
            // * there is a value in the password textbox
            this.EditAccountVisibility = !string.IsNullOrEmpty(this.onlineAccount.CurrentMachineAuth) ?
                Visibility.Visible :
                Visibility.Collapsed;

            if (string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserCredInSecurePassword))
            {
                this.EditAccountVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudBackupUserAccountViewModel"/> class
        /// </summary>
        /// <param name="cloudBackupUserAccountView">
        /// The account view.
        /// </param>
        /// <param name="theCaller">
        /// the object that launched this view.
        /// </param>
        public CloudBackupUserAccountViewModel(CloudBackupUserAccountView cloudBackupUserAccountView, object theCaller)
        {
            // Same as the caller constructor without a restoration profile, so
            // fileRestorationProfile stays null.
            networkStatus = new CheckNetworkStatus() { Caller = "CloudBackupUserAccountViewModel" };
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
            this.InitComponent();

            // Set Cloud parameters
            this.cloudBackupUserAccountView = cloudBackupUserAccountView;
            this.theCaller = theCaller;

            this.CancelButtonLabel = GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_039");

            // Collection of cloud profile settings
            this.currentCloudProfileInfo = CloudProfileManagement.LoadProfileInfo();

            this.onlineAccount = new OLAccount() { Login = WorkContext.Instance.ContextSettings["OLLogin"], PassWord = WorkContext.Instance.ContextSettings["OLPassword"], ServerURL = this.currentCloudProfileInfo.ServerURL, CurrentMachineAuth = WorkContext.Instance.ContextSettings["OLMachineID"], MemberAuth = WorkContext.Instance.ContextSettings["OLUserID"] };
            this.onlineAccountSettings = new OLAccountSettings()
            {
                accountname = string.Empty,
                address1 = string.Empty,
                address2 = string.Empty,
                autorenew = 1u,
                brand = string.Empty,
                businessphone = string.Empty,
                cellphone = string.Empty,
                city = string.Empty,
                country = string.Empty,
                customernumber = string.Empty,
                emailaddress = string.Empty,
                firstname = string.Empty,
                homenumber = string.Empty,
                language = string.Empty,
                lastname = string.Empty,
                licensekey = string.Empty,
                lob = string.Empty,
                mod = string.Empty,
                postal = string.Empty,
                servicetag = string.Empty,
                sku = string.Empty,
                state = string.Empty
            };

            string rememberMeString = RegistryHelper.ReadInRegistryDataSafe("OnlineUserRemember");
            bool.TryParse(rememberMeString, out this.userRememberMe);
            this.OnPropertyChanged("UserRememberMe");
            if (this.UserRememberMe)
            {
                this.cloudBackupUserAccountView.UserCredInSecurePassword = this.onlineAccount.PassWord;
            }

            this.CanModifyOnlineSettings = true;

            // Set EditAccountButton visible
            // only if a user is logged in
            // * there is machine id
            // * there is a value in the password textbox
            this.EditAccountVisibility = !string.IsNullOrEmpty(this.onlineAccount.CurrentMachineAuth) ?
                Visibility.Visible :
                Visibility.Collapsed;

            if (string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserCredInSecurePassword))
            {
                this.EditAccountVisibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Public commands Declaration

        /// <summary>
        /// Bound to the Save action; Validate branches on Context.
        /// </summary>
        public ICommand ValidateCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Re-runs ValideForms; its CanExecute always returns true.
        /// </summary>
        public ICommand ValideFormsCommand { get; private set; }

        /// <summary>
        /// Opens the forgot-password address from the OnlineBackupPortalForgotPassword app setting.
        /// </summary>
        public ICommand ClickURLCommand { get; private set; }

        /// <summary>
        /// Runs TestUserName, which checks the trimmed name against the server in the background.
        /// </summary>
        public ICommand CheckUserNameCommand { get; private set; }

        /// <summary>
        /// Wired in InitComponent to FinalizeAccountCreation.
        /// </summary>
        [STUICore.Logging.LogUsageAttribute("ShowCreateAccountPopup")]
        public ICommand ShowCreateAccountPopupCommand { get; private set; }

        /// <summary>
        /// Wired in InitComponent to ShowFinalizeAccountFlow.
        /// </summary>
        [STUICore.Logging.LogUsageAttribute("FinalizeAccountAccountCommand")]
        public ICommand FinalizeAccountAccountCommand { get; private set; }

        /// <summary>
        /// Gets CreateAccountCommand
        /// </summary>
        [STUICore.Logging.LogUsageAttribute("CreateAccountCommand")]
        public ICommand CreateAccountCommand { get; private set; }

        /// <summary>
        /// Gets ShowEditAccountPopupCommand
        /// </summary>
        [STUICore.Logging.LogUsageAttribute("EditAccountCommand")]
        public ICommand EditAccountCommand { get; private set; }

        /// <summary>
        /// Opens the online EULA dialog; its result comes back through UpdateEulaCheck.
        /// </summary>
        public ICommand OnlineEulaCommand { get; private set; }

        #endregion

        #region Public properties

        /// <summary>
        ///  Check if Eula is accepted
        /// </summary>
        public bool OnlineEulaChecked
        {
            get { return this.onlineEulaChecked; }

            set
            {
                // Notifies only on change. ValideForms reads the field, so code that changes it
                // must call ValideForms itself, as UpdateEulaCheck does.
                if (this.onlineEulaChecked != value)
                {
                    this.onlineEulaChecked = value;
                    this.OnPropertyChanged("OnlineEulaChecked");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether controls that alter server related settings can be modified
        /// </summary>
        public bool CanModifyOnlineSettings
        {
            // Reads false until a constructor sets it, because the property is registered without
            // metadata and so defaults to false.
            get { return (bool)this.GetValue(CanModifyOnlineSettingsProperty); }
            set { this.SetValue(CanModifyOnlineSettingsProperty, value); }
        }

        public SecureString Password { get; set; }

        public SecureString ConfirmPassword { get; set; }

        public string UserName
        {
            // Backed by onlineAccount.Login, so the typed name is what login and account creation
            // send.
            get { return this.onlineAccount.Login; }
            set
            {
                if (this.onlineAccount.Login != value)
                {
                    this.onlineAccount.Login = value;
                    this.OnPropertyChanged("UserName");
                }
            }
        }

        public string EmailAddress
        {
            // Backed by onlineAccountSettings.emailaddress; the update form edits this, while
            // account creation uses CreateAccountEmailAddress.
            get { return this.onlineAccountSettings.emailaddress; }
            set
            {
                if (this.onlineAccountSettings.emailaddress != value)
                {
                    this.onlineAccountSettings.emailaddress = value;
                    this.OnPropertyChanged("EmailAddress");
                }
            }
        }

        public string Country
        {
            get { return this.onlineAccountSettings.country; }
            set
            {
                if (this.onlineAccountSettings.country != value)
                {
                    this.onlineAccountSettings.country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        public bool? Autorenew
        {
            // Maps the unsigned flag to a checkbox value: 1 reads as true and any other number as
            // false. The setter stores 1 for true and 0 for false or null, and raises a change
            // even when nothing changed.
            get { return this.onlineAccountSettings.autorenew == 1; }
            set
            {
                this.onlineAccountSettings.autorenew = value == true ? 1u : 0u;
                this.OnPropertyChanged("Autorenew");
            }
        }

        public string FirstName
        {
            get { return this.onlineAccountSettings.firstname; }
            set
            {
                if (this.onlineAccountSettings.firstname != value)
                {
                    this.onlineAccountSettings.firstname = value;
                    this.OnPropertyChanged("FirstName");
                }
            }
        }

        public string LastName
        {
            get { return this.onlineAccountSettings.lastname; }
            set
            {
                if (this.onlineAccountSettings.lastname != value)
                {
                    this.onlineAccountSettings.lastname = value;
                    this.OnPropertyChanged("LastName");
                }
            }
        }

        public string HomeNumber
        {
            get { return this.onlineAccountSettings.homenumber; }
            set
            {
                if (this.onlineAccountSettings.homenumber != value)
                {
                    this.onlineAccountSettings.homenumber = value;
                    this.OnPropertyChanged("HomeNumber");
                }
            }
        }

        public string BusinessPhone
        {
            get { return this.onlineAccountSettings.businessphone; }
            set
            {
                if (this.onlineAccountSettings.businessphone != value)
                {
                    this.onlineAccountSettings.businessphone = value;
                    this.OnPropertyChanged("BusinessPhone");
                }
            }
        }

        public string CellPhone
        {
            get { return this.onlineAccountSettings.cellphone; }
            set
            {
                if (this.onlineAccountSettings.cellphone != value)
                {
                    this.onlineAccountSettings.cellphone = value;
                    this.OnPropertyChanged("CellPhone");
                }
            }
        }

        public string Address1
        {
            get { return this.onlineAccountSettings.address1; }
            set
            {
                if (this.onlineAccountSettings.address1 != value)
                {
                    this.onlineAccountSettings.address1 = value;
                    this.OnPropertyChanged("Address1");
                }
            }
        }

        public string Address2
        {
            get { return this.onlineAccountSettings.address2; }
            set
            {
                if (this.onlineAccountSettings.address2 != value)
                {
                    this.onlineAccountSettings.address2 = value;
                    this.OnPropertyChanged("Address2");
                }
            }
        }

        public string Postal
        {
            get { return this.onlineAccountSettings.postal; }
            set
            {
                if (this.onlineAccountSettings.postal != value)
                {
                    this.onlineAccountSettings.postal = value;
                    this.OnPropertyChanged("Postal");
                }
            }
        }

        public string State
        {
            get { return this.onlineAccountSettings.state; }
            set
            {
                if (this.onlineAccountSettings.state != value)
                {
                    this.onlineAccountSettings.state = value;
                    this.OnPropertyChanged("State");
                }
            }
        }

        public string City
        {
            get { return this.onlineAccountSettings.city; }
            set
            {
                if (this.onlineAccountSettings.city != value)
                {
                    this.onlineAccountSettings.city = value;
                    this.OnPropertyChanged("City");
                }
            }
        }

        public string CompanyName
        {
            // Always returns the same fixed text, and the setter discards any value.
            get { return "_CompanyName"; }
            set { }
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        public AccountContextEnum Context
        {
            get
            {
                return this.context;
            }

            set
            {
                // Assigns without an equality check or change notification, then re-runs
                // ValideForms so SaveIsAllowed follows the rules of the new context.
                this.context = value;
                this.ValideForms(null);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating label of the cancel button
        /// </summary>
        public string CancelButtonLabel
        {
            get
            {
                return this.cancelButtonLabel;
            }

            set
            {
                if (this.cancelButtonLabel != value)
                {
                    this.cancelButtonLabel = value;
                    this.OnPropertyChanged("CancelButtonLabel");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether account has to be remembered
        /// </summary>
        public bool UserRememberMe
        {
            get
            {
                return this.userRememberMe;
            }

            set
            {
                // Each real change persists the choice as "True" or "False" under
                // OnlineUserRemember and deletes any stored RememberID credentials; only
                // StoreUserInformation writes them again.
                if (this.userRememberMe != value)
                {
                    this.userRememberMe = value;
                    RegistryHelper.WriteInRegistryDataSafe("OnlineUserRemember", this.userRememberMe.ToString());
                    RegistryHelper.DeleteInRegistryDataSafe("RememberID");
                    this.OnPropertyChanged("UserRememberMe");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use EditAccountVisibility
        /// </summary>
        public Visibility EditAccountVisibility
        {
            get
            {
                return this.editAccountVisibility;
            }

            set
            {
                if (this.editAccountVisibility != value)
                {
                    this.editAccountVisibility = value;
                    this.OnPropertyChanged("EditAccountVisibility");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether to show the create account button
        /// </summary>
        public Visibility CreateAccountVisibility
        {
            get
            {
                // Computed on every read with no change notification: Visible only when no caller
                // opened the screen and WorkContext holds no machine id, otherwise Collapsed.
                if (this.theCaller == null)
                {
                    if (string.IsNullOrEmpty(WorkContext.Instance.ContextSettings["OLMachineID"]))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether save is allowed
        /// </summary>
        public bool SaveIsAllowed { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether Cancel is allowed
        /// </summary>
        public bool CancelIsAllowed { get; private set; }

        /// <summary>
        /// Gets the progress info data source.
        /// </summary>
        /// <value>The info data source.</value>
        public ObservableCollection<ProcessInfo> ProcessInfos { get; private set; }

        /// <summary>
        /// Gets the progress info data source.
        /// </summary>
        /// <value>The info data source.</value>
        public ObservableCollection<ProcessInfo> ProcessCreationAccountInfos { get; private set; }

        /// <summary>Gets or sets a value indicating whether the username check is in progress.</summary>
        public bool VisibleProgress
        {
            get { return this.visibleProgress; }
            set
            {
                if (this.visibleProgress != value)
                {
                    this.visibleProgress = value;
                    this.OnPropertyChanged("VisibleProgress");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the username is valid.</summary>
        public bool IsAccountVisible
        {
            get { return this.isAccountVisible; }
            set
            {
                if (this.isAccountVisible != value)
                {
                    this.isAccountVisible = value;
                    this.OnPropertyChanged("IsAccountVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CreateAccountProgress is in progress.
        /// </summary>
        public bool VisibleCreateAccountProgress
        {
            get { return this.visibleCreateAccountProgress; }
            set
            {
                if (this.visibleCreateAccountProgress != value)
                {
                    this.visibleCreateAccountProgress = value;
                    this.OnPropertyChanged("VisibleCreateAccountProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the title
        /// </summary>
        public Visibility TitleVisibility
        {
            get
            {
                return this.titleVisibility;
            }

            set
            {
                if (this.titleVisibility != value)
                {
                    this.titleVisibility = value;
                    this.OnPropertyChanged("TitleVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the form to show
        /// </summary>
        public int FormToShow
        {
            get
            {
                return this.formToShow;
            }

            set
            {
                if (this.formToShow != value)
                {
                    this.formToShow = value;
                    this.OnPropertyChanged("FormToShow");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether account has to be finalized
        /// </summary>
        public bool HasToFinalizeCreation
        {
            get
            {
                return this.hasToFinalizeCreation;
            }

            set
            {
                if (this.hasToFinalizeCreation != value)
                {
                    this.hasToFinalizeCreation = value;
                    this.OnPropertyChanged("HasToFinalizeCreation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the cleverbridge reference id
        /// </summary>
        public string CleverbridgeReferenceId
        {
            get
            {
                return this.cleverbridgeReferenceId;
            }

            set
            {
                // Raises a change even when the value is unchanged.
                this.cleverbridgeReferenceId = value;
                this.OnPropertyChanged("CleverbridgeReferenceId");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the finalize account button
        /// </summary>
        public Visibility FinalizeAccountVisibility
        {
            get
            {
                return this.finalizeAccountVisibility;
            }

            set
            {
                if (this.finalizeAccountVisibility != value)
                {
                    this.finalizeAccountVisibility = value;
                    this.OnPropertyChanged("FinalizeAccountVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the email address to use for creation
        /// </summary>
        public string CreateAccountEmailAddress
        {
            get
            {
                return this.createAccountEmailAddress;
            }

            set
            {
                if (this.createAccountEmailAddress != value)
                {
                    this.createAccountEmailAddress = value;
                    this.OnPropertyChanged("CreateAccountEmailAddress");
                }
            }
        }

        /// <summary>
        /// Gets the error of the whole object
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the validation error of a field
        /// </summary>
        /// <param name="columnName">
        /// The field name.
        /// </param>
        /// <returns>
        /// The error message, empty if the field is valid
        /// </returns>
        public string this[string columnName]
        {
            get
            {
                // WPF calls this through IDataErrorInfo for each validated binding; names not
                // listed return no error.
                string result = string.Empty;
                switch (columnName)
                {
                    case "CreateAccountEmailAddress":
                        // MailIsValid returns false for an empty address, so an empty field shows
                        // the same message as a malformed one.
                        if (!MailIsValid(this.CreateAccountEmailAddress))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_101");
                        }

                        break;

                    case "EmailAddress":
                        if (!MailIsValid(this.EmailAddress))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_101");
                        }

                        break;

                    case "UserName":
                        if (string.IsNullOrEmpty(this.UserName))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_102");
                        }

                        break;

                    case "FirstName":
                        if (string.IsNullOrEmpty(this.FirstName))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_103");
                        }

                        break;

                    case "LastName":
                        if (string.IsNullOrEmpty(this.LastName))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_104");
                        }

                        break;

                    case "Country":
                        if (string.IsNullOrEmpty(this.Country))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_105");
                        }

                        break;

                    case "Address1":
                        if (string.IsNullOrEmpty(this.Address1))
                        {
                            result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_107");
                        }

                        break;
                }

                // Every validation lookup also re-runs ValideForms, so SaveIsAllowed is recomputed
                // and announced whenever the view re-validates any field.
                this.ValideForms(null);
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Gets the cloud profile settings
        /// </summary>
        private CloudProfileInfo SettingsViewmodel
        {
            // Used by the login and creation paths to write the user name and password into the
            // shared profile object.
            get { return this.currentCloudProfileInfo; }
        }

        #region Public Methods

        /// <summary>
        /// Method called to go to the edit page all account info are sent in the backgound because they are on the net
        /// </summary>
        public void GoToEditPage()
        {
            // Queues another network subscription on the thread pool, then switches to the update
            // form, which loads account details through the dispatcher.
            ThreadPool.QueueUserWorkItem(this.BgWorkerDoWork);
            this.ShowEditAccountPopup(null);
        }

        public override void ClearEvent()
        {
            // Unsubscribes at once so no further network updates reach this instance, then lets
            // Close stop the checker on a pool thread.
            if (this.networkStatus != null)
            {
                this.networkStatus.NetworkUpdated -= this.NetworkStatusNetworkUpdated;
            }

            ThreadPool.QueueUserWorkItem(this.Close);
        }

        private static void ClickURL(object o)
        {
            // Opens the address from the OnlineBackupPortalForgotPassword app setting through
            // Helper.OpenUrl.
            string uri = string.Format(global::System.Configuration.ConfigurationManager.AppSettings["OnlineBackupPortalForgotPassword"]);
            STUICore.Core.Helper.OpenUrl(new Uri(uri));
        }

        private static bool MailIsValid(string mailToTest)
        {
            bool bRet;

            if (!string.IsNullOrEmpty(mailToTest))
            {
                Regex theMailValidator = new Regex(@"[a-zA-Z0-9_.-]{1,30}@{1}[a-zA-Z\d.-]{1,63}\.{1}[a-zA-Z]{2,4}");
                try
                {
                    // bRet has the opposite sense (true means invalid) and is negated on return;
                    // an exception from the match also counts as invalid.
                    bRet = !theMailValidator.IsMatch(mailToTest);
                }
                catch
                {
                    bRet = true;
                }
            }
            else
            {
                bRet = true;
            }

            return !bRet;
        }

        /// <summary>
        /// Stores the current WorkContext login and password in the registry under RememberID as
        /// one string, with fixed marker text before, between and after them, copied character by
        /// character into a SecureString for WriteSecureInRegistryDataSafe.
        /// </summary>
        private static void RememberMe(bool docontinue)
        {
            string creds = "%$!>Torrotix<%$!" + WorkContext.Instance.ContextSettings["OLLogin"] + "%$!%" + WorkContext.Instance.ContextSettings["OLPassword"] + "%$!>Torrotix<%$!";
            using (SecureString theSecureCreds = new SecureString())
            {
                try
                {
                    foreach (char c in creds)
                    {
                        theSecureCreds.AppendChar(c);
                    }

                    RegistryHelper.WriteSecureInRegistryDataSafe("RememberID", theSecureCreds);
                }
                finally
                {
                    if (theSecureCreds != null)
                    {
                        theSecureCreds.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Makes a finished login, creation or migration persistent: saves credentials through
        /// RememberMe, settles the machine id, writes user name and machine id into the cloud
        /// profile and WorkContext, then notifies the UI over the pipe.
        /// </summary>
        private static void StoreUserInformation(bool docontinue)
        {
            RememberMe(docontinue);

            // Handle MachineId
            bool isToBeSet = false;
            string machineAuth = WorkContext.Instance.ContextSettings["OLMachineID"];
            string existingMachineId = RegistryHelper.ReadInRegistryDataSafe("MachineID");
            // Cases: WorkContext and registry both empty means a new machine auth is requested
            // from the service tag; WorkContext empty with the registry set requests nothing and
            // machineAuth stays empty; WorkContext set and different from the registry copies the
            // WorkContext value into the registry.
            if (string.IsNullOrEmpty(machineAuth))
            {
                if (string.IsNullOrEmpty(existingMachineId))
                {
                    isToBeSet = true;
                }
            }
            else
            {
                if (string.Compare(machineAuth, existingMachineId) != 0)
                {
                    RegistryHelper.WriteInRegistryDataSafe("MachineID", machineAuth);
                }
            }

            if (isToBeSet)
            {
                // create machine id
                var computerDataCollector = new ComputerDataCollector();
                var olam = new OLAccountManager();
                // machineAuth is passed by reference and receives the server's value; it is
                // written to the registry only when the call succeeds and the value is non-empty.
                if (olam.CreateMachineAuth(computerDataCollector.GetServiceTag(), ref machineAuth))
                {
                    if (!string.IsNullOrEmpty(machineAuth))
                    {
                        RegistryHelper.WriteInRegistryDataSafe("MachineID", machineAuth);
                    }
                }
            }

            // Handle Cloud Profile configuration
            CloudProfileInfo tmpProfileInfo = CloudProfileManagement.LoadProfileInfo();
            // Without a loadable profile, neither the profile nor WorkContext receives the machine
            // id settled above.
            if (tmpProfileInfo != null)
            {
                tmpProfileInfo.UserName = WorkContext.Instance.ContextSettings["OLLogin"];
                tmpProfileInfo.MachineAuth = machineAuth;

                WorkContext.Instance.ContextSettings["OLMachineID"] = machineAuth;
                CloudProfileManagement.SaveProfileInfo(tmpProfileInfo);
            }

            // Notify Clean UI wit the current context
            STUICore.Logging.UILoger.Log(("Sending Protection Index Change Notification"), LogLevelEnum.Info);
            // Invoke runs the send on the UI thread and blocks a worker-thread caller until it
            // finishes; called from the UI thread it runs inline.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                PipeClient.sendMsg(WCFComm.ToasterMessageEnum.toasterOLTabSendCommand.ToString());
            }));
        }

        /// <summary>
        /// CanExecute handlers that always allow execution; enabling is expressed through
        /// SaveIsAllowed and CancelIsAllowed instead.
        /// </summary>
        private static bool OnCanValideForms(object o)
        {
            return true;
        }

        private static bool OnCanCancel(object o)
        {
            return true;
        }

        private static bool OnCanValidate(object o)
        {
            return true;
        }

        #endregion

        #region private  commands and methods declaration

        /// <summary>
        /// Called first by every constructor: sets the starting login state, creates all commands
        /// and the two single-entry progress collections, and reads whether the finalize button
        /// should show.
        /// </summary>
        private void InitComponent()
        {
            // Hide title to prevent from displaying both set up and online account
            this.titleVisibility = Visibility.Visible;

            // Show Login Form
            this.FormToShow = LoginForm;

            // Allow Cancel button
            this.CancelIsAllowed = true;

            // Refuse Save button
            this.SaveIsAllowed = false;

            // Disable Eula accept when home page page is loaded
            this.OnlineEulaChecked = false;

            // There is no pending Protection Index Refresh Operation
            this.doUpdateProtectionIndex = false;

            // On online Eula is asked
            this.OnlineEulaCommand = new DelegateCommand<object>(this.OnlineEula);

            // Command called when the create account button is clicked
            this.CreateAccountCommand = new DelegateCommand<object>(this.ShowCreateAccountPopup);

            // Command called when the save button is clicked
            this.ValidateCommand = new DelegateCommand<object>(this.Validate, OnCanValidate);

            // Command called when the cancel button is clicked
            this.CancelCommand = new DelegateCommand<object>(this.Cancel, OnCanCancel);

            // Command called to check if all fields are correctly set
            this.ValideFormsCommand = new DelegateCommand<object>(this.ValideForms, OnCanValideForms);

            // Command handler for click URL
            this.ClickURLCommand = new DelegateCommand<object>(CloudBackupUserAccountViewModel.ClickURL);

            // Command called to test username existence
            this.CheckUserNameCommand = new DelegateCommand<object>(this.TestUserName);

            // Instanciate CleverbridgePopupViewModel
            this.cleverbridgePopupViewModel = new CleverbridgePopupViewModel(this.GetType());

            // Command called when validation for username has been submitted
            this.ShowCreateAccountPopupCommand = new DelegateCommand<object>(this.FinalizeAccountCreation);
            this.EditAccountCommand = new DelegateCommand<object>(this.ShowEditAccountPopup);
            this.FinalizeAccountAccountCommand = new DelegateCommand<object>(this.ShowFinalizeAccountFlow);

            // Each collection holds exactly one entry, which the rest of the class addresses as
            // index 0: ProcessInfos for the user-name check, ProcessCreationAccountInfos for
            // login, creation and migration.
            this.ProcessInfos = new ObservableCollection<ProcessInfo>() 
            { 
                new ProcessInfo    { 
                    Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_042"),  // Ready to start
                    State = ProcessControlState.Ready 
                } 
            };

            this.ProcessCreationAccountInfos = new ObservableCollection<ProcessInfo>() 
            { 
                new ProcessInfo    { 
                    Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_042"),  // Ready to start
                    State = ProcessControlState.Ready 
                } 
            };

            bool showFinalizeAccountButton = false;
            string flagFinalize = RegistryHelper.ReadInRegistryDataSafe("FinalizeCloudAccount");
            // A missing or non-boolean value leaves the flag false and the button collapsed;
            // Cancel during creation and the popup's Closing handler write "True", and a
            // successful creation deletes it.
            bool.TryParse(flagFinalize, out showFinalizeAccountButton);
            this.FinalizeAccountVisibility = showFinalizeAccountButton ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Fetches the server's copy of the account with the typed login and the view's login
        /// password, then copies it through the property setters so the update form refreshes.
        /// ShowEditAccountPopup queues it on the dispatcher, so the server call runs on the UI
        /// thread.
        /// </summary>
        private void GetAccountInfos()
        {
            var tmpaccount = new OLAccount()
            {
                Login = this.onlineAccount.Login,
                PassWord = this.cloudBackupUserAccountView.UserCredInSecurePassword
            };

            var tmpsettings = new OLAccountSettings();
            bool getall = this.onlineAccountManager.GetAllUserInformation(ref tmpaccount, ref tmpsettings);

            if (!getall)
            {
                // On failure the screen falls back to the login form and shows message
                // IDS_OCDP_73; the Context setter re-runs ValideForms under the login rules.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Context = AccountContextEnum.Login;
                        this.FormToShow = LoginForm;

                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_73"), MessageBoxButton.OK, null);
                    }));
            }
            else
            {
                this.EmailAddress = tmpsettings.emailaddress;
                this.Country = tmpsettings.country;
                this.FirstName = tmpsettings.firstname;
                this.LastName = tmpsettings.lastname;
                this.Address1 = tmpsettings.address1;
                this.Address2 = tmpsettings.address2;
                this.Postal = tmpsettings.postal;
                this.City = tmpsettings.city;
                this.State = tmpsettings.state;
            }
        }

        /// <summary>
        /// Runs the whole creation on the calling thread, then queues an unlock of the UI; reached
        /// through Validate or the bound command, that calling thread is the UI thread.
        /// </summary>
        private void FinalizeAccountCreation(object obj)
        {
            BgValidateFormdoWork(null);
            base.MainDispatcher.BeginInvoke(new Action(ViewBase.UnLockUI));
        }

        /// <summary>
        /// Queues a UI lock, switches to the creation form and starts the user-name check.
        /// </summary>
        private void ShowCreateAccount(object obj)
        {
            base.MainDispatcher.BeginInvoke(new Action(() =>
            {
                ViewBase.LockUI(false);
            }));

            this.FormToShow = CreateForm;
            this.Context = AccountContextEnum.CreateAccount;
            this.TestUserName(null);
        }

        /// <summary>
        /// Shows the EULA page modally, sized by ScreenSettingsHandler; its address is the
        /// OnlineEulaUrl app setting formatted with the UI base language, and the dialog reports
        /// changes through UpdateEulaCheck.
        /// </summary>
        private void OnlineEula(object obj)
        {
            OnlineEULAView onlineeula = new OnlineEULAView();
            OnlineEULAViewModel theOnlineEulaViewModel = new OnlineEULAViewModel() { CheckChanged = this.UpdateEulaCheck, FrameSource = new Uri(string.Format(global::System.Configuration.ConfigurationManager.AppSettings["OnlineEulaUrl"], GenericTranslateManager.GetInstance().BaseLanguage)), IsDscSize = true };
            onlineeula.VM = theOnlineEulaViewModel;
            Window theView = onlineeula;
            ScreenSettingsHandler.GetPreferedSize(theView);
            IMainWindowViewModel mainWindowViewModel = theOnlineEulaViewModel;
            mainWindowViewModel.MainWindow = theView;
            ScreenSettingsHandler.UpdateSizeScreen(ref theView, mainWindowViewModel);
            theView.ShowDialog();
        }

        /// <summary>
        /// Get checked value of eula
        /// </summary>
        /// <param name="checkchange">
        /// The checkchange.
        /// </param>
        private void UpdateEulaCheck(bool checkchange)
        {
            // Sets the flag before validating so the creation rule sees the new value, then
            // persists it under cloudEULA, where the first two constructors read it back.
            this.OnlineEulaChecked = checkchange;
            this.ValideForms(null);

            // Store eula checked
            RegistryHelper.WriteInRegistryDataSafe("cloudEULA", checkchange.ToString());
        }

        /// <summary>
        /// Refuses to start when the service tag is blank or equals "N/A" after trimming. Otherwise
        /// fetches key1 on a BackgroundWorker, which leads to GetKey1Handler showing the popup,
        /// while a 300 ms timer starts raising DispatcherTimerTick.
        /// </summary>
        private void ShowCreateAccountPopup(object obj)
        {
            // Check if the user can create an account :
            // if the service tag is valid
            var computerDataCollector = new ComputerDataCollector();
            string tmpserviceTag = computerDataCollector.GetServiceTag();

            if (string.IsNullOrWhiteSpace(tmpserviceTag) || string.Compare(tmpserviceTag.Trim(), "N/A", StringComparison.Ordinal) == 0)
            {
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_DS_021"), MessageBoxButton.OK, null);
                return;
            }

            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += this.BgwGetKey1DoWork;
            bgw.RunWorkerAsync(null);

            this.dispatcherTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(300)
            };
            this.dispatcherTimer.Tick += this.DispatcherTimerTick;
            this.dispatcherTimer.Start();
        }

        /// <summary>
        /// Switches to the update form, takes the reference id from the manager's current account,
        /// and queues GetAccountInfos on the dispatcher so it runs after this handler returns.
        /// </summary>
        private void ShowEditAccountPopup(object obj)
        {
            this.FormToShow = UpdateForm;
            this.Context = AccountContextEnum.UpdateAccount;

            this.CleverbridgeReferenceId = this.onlineAccountManager.CurrentAccount.PurchaseId;

            Application.Current.Dispatcher.BeginInvoke(new Action(this.GetAccountInfos));
        }

        /// <summary>
        /// Opens the creation form with canCreateAccount already true, so ValideForms does not wait
        /// for a user-name check, and with an empty reference id.
        /// </summary>
        private void ShowFinalizeAccountFlow(object obj)
        {
            this.canCreateAccount = true;
            this.FormToShow = CreateForm;
            this.Context = AccountContextEnum.CreateAccount;
            this.CleverbridgeReferenceId = string.Empty;
        }

        /// <summary>
        /// Get Started button action
        /// </summary>
        /// <returns>
        /// TRUE if no error, FALSE otherwise
        /// </returns>
        private bool GetStartedOnClick()
        {
            // Close the popup
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Checked inside the queued action, so it closes whichever popup exists when the
                // dispatcher runs it.
                if (this.popup != null)
                {
                    this.popup.Close();
                }
            }));

            // Returns true without waiting for the queued close.
            return true;
        }

        /// <summary>
        /// Sends the edited profile to the server on the calling thread (the UI thread when reached
        /// from Validate) and reports the result in a message box whose callback leads either to
        /// GoToHomePage or to CallResetState.
        /// </summary>
        private void UpdateAccountSettings()
        {
            // Invoke from the UI thread runs inline, so the UI is locked before the server call
            // starts.
            base.MainDispatcher.Invoke(new Action(() =>
            {
                ViewBase.LockUI(false);
            }));

            // Starts as the error key and becomes the success key only when the update returns
            // true, so both a false return and an exception show the error text.
            string errorMsg = "IDS_ERR_003"; // An error occurred while updating your information. Please try again later.

            bool res = true;
            this.onlineAccountSettings.emailaddress = this.EmailAddress;
            this.onlineAccountSettings.country = this.Country;
            this.onlineAccountSettings.firstname = this.FirstName;
            this.onlineAccountSettings.lastname = this.LastName;
            this.onlineAccountSettings.address1 = this.Address1;
            this.onlineAccountSettings.address2 = this.Address2;
            this.onlineAccountSettings.state = this.State;
            this.onlineAccountSettings.postal = this.Postal;
            this.onlineAccountSettings.city = this.City;

            // Fixed values sent with every update; BgValidateFormdoWork sends the same set when
            // creating an account.
            this.onlineAccountSettings.sku = "000001";
            this.onlineAccountSettings.mod = "000001";
            this.onlineAccountSettings.customernumber = "000001";
            var computerDataCollector = new ComputerDataCollector();
            this.onlineAccountSettings.servicetag = computerDataCollector.GetServiceTag();
            this.onlineAccountSettings.brand = "vendorbrand";
            this.onlineAccountSettings.appid = 9400;

            try
            {
                // A value of "1" in the alienRespawn app setting swaps brand and appid for
                // alternate values; a failing configuration lookup is logged and the defaults
                // stay.
                if (global::System.Configuration.ConfigurationManager.AppSettings["alienRespawn"] == "1")
                {
                    this.onlineAccountSettings.brand = "alien";
                    this.onlineAccountSettings.appid = 9401;
                }
            }
            catch (Exception ex)
            {
                UILoger.Log(ex.Message, LogLevelEnum.Error);
                // System.Configuration.ConfigurationManager not configured corretly
            }

            // The LOB registry value replaces the default when present.
            this.onlineAccountSettings.lob = "CSMB";
            string existingLOB = RegistryHelper.ReadInRegistryDataSafe("LOB");
            if (!string.IsNullOrEmpty(existingLOB))
            {
                this.onlineAccountSettings.lob = existingLOB;
            }

            string setupKey = RegistryHelper.ReadInRegistryDataSafe("key");
            // With no stored key, a fixed placeholder key is sent.
            if (string.IsNullOrEmpty(setupKey))
            {
                setupKey = "00000-00000-00000-00000-00000";
            }

            this.onlineAccountSettings.licensekey = setupKey;
            // The current UI culture name, e.g. "en-US".
            this.onlineAccountSettings.language = global::System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            // First and last name joined with no separator, e.g. "Ann" and "Lee" give "AnnLee".
            this.onlineAccountSettings.accountname = this.onlineAccountSettings.firstname + this.onlineAccountSettings.lastname;

            try
            {
                res = this.onlineAccountManager.UpdateAllUserInformation(this.onlineAccount, this.onlineAccountSettings);
                if (res)
                {
                    errorMsg = "IDS_UPDT_006";
                }
            }
            catch (CreateAccountFailedException ex)
            {
                res = false;
                ulong reason;
                // Reason is parsed twice: as a number for the log, and by Enum.TryParse, which
                // also accepts a numeric string and maps it to the enum value, so an unlisted code
                // reaches default and keeps the error key. A non-numeric Reason skips both mapping
                // and logging.
                if (ulong.TryParse(ex.Data["Reason"].ToString(), out reason))
                {
                    CreationReasonCodeError reasonType = CreationReasonCodeError.None;

                    if (Enum.TryParse(ex.Data["Reason"].ToString(), out reasonType))
                    {
                        switch (reasonType)
                        {
                            case CreationReasonCodeError.StatusError:
                                errorMsg = "IDS_ERR_003";
                                break;

                            default:
                                break;
                        }
                    }

                    UILoger.LogStringFormatted(LogLevelEnum.Error, "Update Account Settings Account Fail Reason Code : {0} ReasonType : {1}", reason, reasonType);
                }
            }

            // Save stays disabled after a failed update; Cancel is re-enabled either way.
            if (res)
            {
                this.SaveIsAllowed = true;
                base.OnPropertyChanged("SaveIsAllowed");
            }

            this.CancelIsAllowed = true;
            base.OnPropertyChanged("CancelIsAllowed");

            // Show result message
            base.MainDispatcher.Invoke(new Action(res ? (Action)delegate
            {
                // After a successful update, dismissing the message runs GoToHomePage and leaves
                // the screen.
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey(errorMsg), MessageBoxButton.OK, new DialogCallbackDelegate(this.GoToHomePage));
            } : (Action)delegate
            {
                // After a failure, dismissing runs CallResetState, which unlocks the UI and keeps
                // the update form open.
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey(errorMsg), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState));
            }));
        }

        /// <summary>
        /// background worker for key1 that will lauch the worker for the web page
        /// because it take some times
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void BgwGetKey1DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker thread; UpgradeHandler.GetKey1 delivers the key to
            // GetKey1Handler.
            STUICore.Logging.UILoger.Log("CloudBackupUserAccountViewModel : BgwGetKey1DoWork", LogLevelEnum.Info);
            UpgradeHandler upgradeHandler = new UpgradeHandler() { GetKey1Handler = this.GetKey1Handler };
            upgradeHandler.GetKey1();
        }

        /// <summary>
        /// handler that will lauch the cbridge webview
        /// </summary>
        /// <param name="key1">the key1</param>
        private void GetKey1Handler(string key1)
        {
            var computerDataCollector = new ComputerDataCollector();
            string serviceTag = computerDataCollector.GetServiceTag();
            string tmpBaseLanguage = GenericTranslateManager.GetInstance().BaseLanguage;
            string va = STUICore.Core.Helper.GetVersion();

            // The INAPCloudLicenseKeyDBR app setting is a format string filled, with invariant
            // culture, from key1, the service tag, the UI base language and the application
            // version as arguments 0 to 3.
            string link = string.Format(CultureInfo.InvariantCulture, global::System.Configuration.ConfigurationManager.AppSettings["INAPCloudLicenseKeyDBR"], key1, serviceTag, tmpBaseLanguage, va);
            STUICore.Logging.UILoger.Log("CloudBackupUserAccountViewModel : GetKey1Handler Show the popup", LogLevelEnum.Info);

            this.key1 = key1;
            // Reset before each popup so an earlier offline-payment choice does not carry over.
            this.isOfflinePaymentSelected = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The popup view model is shared between shows, so its old content is cleared
                // before the new address is set.
                this.cleverbridgePopupViewModel.FrameContent = null;
                this.cleverbridgePopupViewModel.FrameSource = new Uri(link);
                this.popup = new CleverbridgePopup { VM = this.cleverbridgePopupViewModel };
                this.popup.Closing += (sender, args) =>
                {
                    // Stops the timer that ShowCreateAccountPopup started, so its ticks end with
                    // the popup.
                    if (this.dispatcherTimer != null)
                    {
                        this.dispatcherTimer.Stop();
                    }

                    // Writing FinalizeCloudAccount makes InitComponent show the finalize button
                    // the next time this screen is built.
                    if (this.confirmationPageAlreadyReceived || this.isOfflinePaymentSelected)
                    {
                        RegistryHelper.WriteInRegistryDataSafe("FinalizeCloudAccount", "True");
                    }

                    if (this.isOfflinePaymentSelected)
                    {
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_059"), MessageBoxButton.OK, null);
                    }
                };

                // Minimum size equals the preferred size, so the popup can grow but not shrink
                // below it.
                var windowSize = ScreenSettingsHandler.GetPreferedSize(this.popup);
                this.popup.Height = windowSize.Height;
                this.popup.Width = windowSize.Width;
                this.popup.MinHeight = windowSize.Height;
                this.popup.MinWidth = windowSize.Width;

                // Invoke your window
                this.popup.ShowDialog();
            }));
        }

        /// <summary>
        /// Runs on a pool thread; creates a checker only if Close has cleared it, subscribes
        /// NetworkStatusNetworkUpdated and starts the checks. Each call adds one more subscription.
        /// </summary>
        private void BgWorkerDoWork(object state)
        {
            /*
             * Monitor network state
             */
            if (this.networkStatus == null)
            {
                this.networkStatus = new CheckNetworkStatus() { Caller = "CloudBackupUserAccountViewModel" };
            }

            this.networkStatus.NetworkUpdated += this.NetworkStatusNetworkUpdated;
            this.networkStatus.StartNetworkCheck();
        }

        /// <summary>
        /// update online profile settings depending on network states
        /// </summary>
        private void NetworkStatusNetworkUpdated()
        {
            // Network events may arrive off the UI thread and CanModifyOnlineSettings is a
            // dependency property, so the update is queued on the dispatcher at Render priority. A
            // cleared checker counts as offline, which also makes ValideForms refuse Save.
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.CanModifyOnlineSettings = this.networkStatus != null && this.networkStatus.OnlineNetWorkIsAvaible;
                    this.ValideForms(null);
                    this.OnPropertyChanged("CanModifyOnlineSettings");
                }),
                DispatcherPriority.Render);
        }

        /// <summary>
        /// Test username existence
        /// </summary>
        /// <param name="o">
        /// The parameter.
        /// </param>
        private void TestUserName(object o)
        {
            // An empty name starts no check; otherwise the name is trimmed in place, e.g. " bob "
            // becomes "bob", and a check runs only when online and the trimmed name differs from
            // the last one sent.
            if (!string.IsNullOrEmpty(this.UserName))
            {
                this.UserName = this.UserName.Trim();
                this.OnPropertyChanged("UserName");

                if (this.networkStatus.OnlineNetWorkIsAvaible && this.currentUsernameCheck != this.UserName)
                {
                    this.currentUsernameCheck = this.UserName;
                    // RunWorkerCompleted is raised on the thread that started the worker when that
                    // thread has a synchronization context, so the completion handler can update
                    // the progress entry and run ValideForms there.
                    BackgroundWorker bwGetUserName = new BackgroundWorker { WorkerSupportsCancellation = true };
                    bwGetUserName.DoWork += this.BgTestUserNameDoWork;
                    bwGetUserName.RunWorkerCompleted += this.BgTestUserNameRunWorkerCompleted;
                    bwGetUserName.RunWorkerAsync(o);
                    this.VisibleProgress = true;

                    // Set process status to running
                    this.ProcessInfos[0].State = ProcessControlState.Running;
                }
            }
        }

        private void BgTestUserNameDoWork(object sender, DoWorkEventArgs e)
        {
            // The server's answer on whether this name can be created; the completion handler
            // treats true as a free name.
            e.Result = this.onlineAccountManager.CanCreateUser(this.UserName);
        }

        private void BgTestUserNameRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stop spyglass animation
            if (e.Error != null)
            {
                // A failed check marks the name unusable with a fixed English message rather than
                // a translated one.
                this.ProcessInfos[0].State = ProcessControlState.Ready;
                this.ProcessInfos[0].Description = "An error occured";
                this.canCreateAccount = false;
            }
            else if (e.Result != null && e.Result is bool)
            {
                if ((bool)e.Result)
                {
                    this.ProcessInfos[0].State = ProcessControlState.Finished;
                    this.ProcessInfos[0].Description = string.Empty; /* Username is valid */
                    this.canCreateAccount = true;
                }
                else
                {
                    this.ProcessInfos[0].State = ProcessControlState.Ready;
                    this.ProcessInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_118"); /* Username already exists */
                    this.canCreateAccount = false;
                }
            }

            // Validation re-runs after every outcome, so Save reflects the new canCreateAccount.
            this.ValideForms(null);
        }

        /// <summary>
        /// Unlock save button if all fields are correctly set
        /// </summary>
        /// <param name="o">
        /// The Cancel parameter.
        /// </param>
        private void ValideForms(object o)
        {
            // Starts from Save disabled and enables it only when online and the rules of the
            // current context pass; the change is announced at the end in every case, including
            // offline.
            this.SaveIsAllowed = false;

            if (this.networkStatus != null && this.networkStatus.OnlineNetWorkIsAvaible)
            {
                if (this.Context == AccountContextEnum.CreateAccount)
                {
                    // Creation needs a valid creation email, a user name, a non-empty password
                    // equal to its confirmation, a passed or bypassed user-name check, a password
                    // score above -1 and the accepted EULA; e.g. matching passwords with the EULA
                    // unchecked keep Save disabled.
                    if (!string.IsNullOrEmpty(this.createAccountEmailAddress) && MailIsValid(this.createAccountEmailAddress) &&

                        !string.IsNullOrEmpty(this.UserName) &&
                        !string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserInsecurePassword) &&
                        this.cloudBackupUserAccountView.UserInsecurePassword == this.cloudBackupUserAccountView.UserInsecurePasswordCtrl && this.canCreateAccount &&
                        this.cloudBackupUserAccountView.SecurityScore() > -1 &&
                        this.onlineEulaChecked)
                    {
                        // When the creation form is complete, the account name is also rebuilt
                        // from first and last name.
                        this.onlineAccountSettings.accountname = this.onlineAccountSettings.firstname + this.onlineAccountSettings.lastname;
                        this.SaveIsAllowed = true;
                    }
                }
                else if (this.Context == AccountContextEnum.Login)
                {
                    // Login needs only a user name and the view's login password; the edit button
                    // then follows the constructors' rule and also needs a machine id.
                    if (!string.IsNullOrEmpty(this.UserName) &&
                        !string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserCredInSecurePassword))
                    {
                        this.SaveIsAllowed = true;
                        this.EditAccountVisibility = !string.IsNullOrEmpty(this.onlineAccount.CurrentMachineAuth) ?
                            Visibility.Visible :
                            Visibility.Collapsed;
                    }
                    else
                    {
                        this.EditAccountVisibility = Visibility.Collapsed;
                    }
                }
                else if (this.Context == AccountContextEnum.UpdateAccount)
                {
                    // Invoked by EditPage
                    if (!string.IsNullOrEmpty(this.onlineAccountSettings.firstname)
                        && !string.IsNullOrEmpty(this.onlineAccountSettings.lastname)
                        && !string.IsNullOrEmpty(this.onlineAccountSettings.country)
                        && !string.IsNullOrEmpty(this.onlineAccountSettings.emailaddress) && MailIsValid(this.onlineAccountSettings.emailaddress))
                    {
                        // Update needs first name, last name, country and a valid email; address
                        // fields do not block Save here, although the indexer reports an empty
                        // Address1.
                        this.SaveIsAllowed = true;
                    }
                }
            }

            this.OnPropertyChanged("SaveIsAllowed");
        }

        /// <summary>
        /// Cancel current operation
        /// </summary>
        /// <param name="o">
        /// The Cancel parameter.
        /// </param>
        private void Cancel(object o)
        {
            // Unlocks the UI synchronously before choosing where to go. Login with a caller
            // returns to the restore flow, update drops back to Login and then shows the main
            // cloud view, and creation or any other context records that the account still needs
            // finalizing.
            Application.Current.Dispatcher.Invoke(new Action(ViewBase.UnLockUI));

            bool goToMainPage = true;
            if (this.Context == AccountContextEnum.Login)
            {
                if (this.theCaller != null)
                {
                    if (this.theCaller is WeldeVia.Implementation.Restore.Data.DataRestoreSettingsViewModel)
                    {
                        // After a successful login from restore settings, restoring continues with
                        // the stored restoration profile; otherwise the caller's settings view is
                        // shown again.
                        if (this.credentialIsOk)
                        {
                            goToMainPage = false;
                            ProcessView settingsView = new ProcessView();
                            settingsView.VM = new WeldeVia.Implementation.Restore.Data.RestoreIndexedDataProcessViewModel(this.fileRestorationProfile);
                            ViewBase.ChangeMainView(settingsView, true);
                        }
                        else
                        {
                            goToMainPage = false;
                            var settingsView = new DataRestoreSettings();
                            settingsView.VM = this.theCaller as WeldeVia.Implementation.Restore.Data.DataRestoreSettingsViewModel;
                            ViewBase.ChangeMainView(settingsView, true);
                        }
                    }
                    else if (this.theCaller is WeldeVia.Implementation.Restore.Data.DataRestoreMainViewModel)
                    {
                        goToMainPage = false;
                        // Leaving the restore main flow clears the WorkContext login and password,
                        // then calls AddFiles(null) on the RestoreIndexedDataSummary singleton.
                        WorkContext.Instance.ContextSettings["OLLogin"] = string.Empty;
                        WorkContext.Instance.ContextSettings["OLPassword"] = string.Empty;

                        WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary restoreInstance = STCommonData.GenericPatterns.Singleton<WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary>.Instance as WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary;
                        restoreInstance.AddFiles(null);
                    }
                }
            }
            else if (this.Context == AccountContextEnum.UpdateAccount)
            {
                // goToMainPage stays true here, so after the context switch the main cloud view is
                // shown.
                this.Context = AccountContextEnum.Login;
            }
            else
            {
                // Abandoning creation writes FinalizeCloudAccount so the finalize button appears
                // the next time this screen is built.
                RegistryHelper.WriteInRegistryDataSafe("FinalizeCloudAccount", "True");
                if (this.theCaller != null && this.theCaller is WeldeVia.Implementation.Restore.Data.DataRestoreMainViewModel)
                {
                    goToMainPage = false;
                    WorkContext.Instance.ContextSettings["OLLogin"] = string.Empty;
                    WorkContext.Instance.ContextSettings["OLPassword"] = string.Empty;

                    WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary restoreInstance = STCommonData.GenericPatterns.Singleton<WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary>.Instance as WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary;
                    restoreInstance.AddFiles(null);
                }
            }

            if (goToMainPage)
            {
                CloudBackupMainView theview = new CloudBackupMainView();
                theview.VM = new CloudBackupMainViewModel();
                ViewBase.ChangeSubView(theview, true);
            }
        }

        /// <summary>
        /// Save modifications
        /// </summary>
        /// <param name="o">
        /// The Cancel parameter.
        /// </param>
        private void Validate(object o)
        {
            // Reset so Cancel and GoBack only see a login that succeeded in this attempt.
            this.credentialIsOk = false;
            if (this.Context == AccountContextEnum.CreateAccount)
            {
                // Creation runs synchronously on the UI thread through FinalizeAccountCreation,
                // not on the dedicated thread used for login.
                this.FinalizeAccountCreation(o);
                return;
            }
            else if (this.Context == AccountContextEnum.UpdateAccount)
            {
                this.UpdateAccountSettings();
                return;
            }

            // Started Creating account
            this.VisibleCreateAccountProgress = true;

            // Both buttons are disabled while the login runs; EnableSaveButton and the message
            // callbacks re-enable them.
            this.SaveIsAllowed = false;
            this.CancelIsAllowed = false;

            this.OnPropertyChanged("SaveIsAllowed");
            this.OnPropertyChanged("CancelIsAllowed");

            // Set process status to running
            this.ProcessCreationAccountInfos[0].State = ProcessControlState.Running;

            // Login runs BgValidateFormdoWork on a dedicated thread; TrySetApartmentState requests
            // a single-threaded apartment before Start and returns false instead of throwing if it
            // cannot be set.
            Thread thread = new Thread(new ParameterizedThreadStart(this.BgValidateFormdoWork));

            thread.TrySetApartmentState(ApartmentState.STA);
            thread.Start(null);
        }

        /// <summary>
        /// For creation it checks the passwords, asks the server whether the name is free, fills
        /// the fixed settings and creates the account; for login it goes straight to the credential
        /// step. Creation success stores everything and shows a final message, while login either
        /// calls DoAccountCredential or asks about migrating when a different login is already
        /// active.
        /// </summary>
        private void BgValidateFormdoWork(object state)
        {
            bool canSaveForm = false;

            // create account
            if (this.Context == AccountContextEnum.CreateAccount)
            {
                // Password and Confim password identical
                if (this.cloudBackupUserAccountView.UserInsecurePasswordCtrl != this.cloudBackupUserAccountView.UserInsecurePassword)
                {
                    // Mismatched password and confirmation stop creation with message
                    // IDS_OCDP_068; dismissing it runs CallResetState.
                    base.MainDispatcher.Invoke(new Action(() =>
                                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_068"), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState))));
                }
                else if (this.onlineAccountManager.CanCreateUser(this.UserName))
                {
                    // Same fixed values, brand switch, LOB and key fallback as
                    // UpdateAccountSettings, plus the reference id, the UI culture and the
                    // creation email.
                    this.onlineAccountSettings.sku = "000001";
                    this.onlineAccountSettings.mod = "000001";
                    this.onlineAccountSettings.customernumber = "000001";
                    var computerDataCollector = new ComputerDataCollector();
                    this.onlineAccountSettings.servicetag = computerDataCollector.GetServiceTag();
                    this.onlineAccountSettings.brand = "vendorbrand";
                    this.onlineAccountSettings.appid = 9400;

                    try
                    {
                        if (global::System.Configuration.ConfigurationManager.AppSettings["alienRespawn"] == "1")
                        {
                            this.onlineAccountSettings.brand = "alien";
                            this.onlineAccountSettings.appid = 9401;
                        }
                    }
                    catch (Exception e)
                    {
                        UILoger.Log(e.Message);
                        // System.Configuration.ConfigurationManager not configured corretly
                    }

                    this.onlineAccountSettings.lob = "CSMB";
                    string existingLOB = RegistryHelper.ReadInRegistryDataSafe("LOB");
                    if (!string.IsNullOrEmpty(existingLOB))
                    {
                        this.onlineAccountSettings.lob = existingLOB;
                    }

                    string setupKey = RegistryHelper.ReadInRegistryDataSafe("key");
                    if (string.IsNullOrEmpty(setupKey))
                    {
                        setupKey = "00000-00000-00000-00000-00000";
                    }

                    this.onlineAccountSettings.licensekey = setupKey;
                    this.onlineAccountSettings.CleverBridgeRefID = this.CleverbridgeReferenceId;
                    this.onlineAccountSettings.language = global::System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

                    // The creation form's own email field replaces whatever EmailAddress held.
                    this.onlineAccountSettings.emailaddress = this.createAccountEmailAddress;

                    bool credsAreOk = true;
                    // Repeats the empty checks because this path can run without ValideForms
                    // having allowed Save, e.g. through the command wired to
                    // FinalizeAccountCreation.
                    if (string.IsNullOrEmpty(this.UserName) || string.IsNullOrEmpty(this.cloudBackupUserAccountView.UserInsecurePassword))
                    {
                        credsAreOk = false;
                    }

                    if (credsAreOk)
                    {
                        string errorMsg = "IDS_OCDP_065"; // An error occurred while creating your secure Vault. Please try again later.
                        try
                        {
                            this.onlineAccount.PassWord = this.cloudBackupUserAccountView.UserInsecurePassword;
                            this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_111");    //// Creating Account
                            // UpdateAccount creates the account here, and only its true result
                            // makes canSaveForm true.
                            canSaveForm = this.onlineAccountManager.UpdateAccount(this.onlineAccount, this.onlineAccountSettings);

                            // Copies the machine auth from onlineAccount into WorkContext whenever
                            // the call returns without an exception, whether it returned true or
                            // false.
                            WorkContext.Instance.ContextSettings["OLMachineID"] = this.onlineAccount.CurrentMachineAuth;
                        }
                        catch (CreateAccountFailedException ex)
                        {
                            ulong reason;
                            // Reason codes map to message keys through the same numeric parsing as
                            // in UpdateAccountSettings; e.g. err300 selects IDS_OCDP_099 and an
                            // unlisted code keeps IDS_OCDP_065. Each numeric reason is logged with
                            // its code and the exception message.
                            if (ulong.TryParse(ex.Data["Reason"].ToString(), out reason))
                            {
                                CreationReasonCodeError reasonType = CreationReasonCodeError.None;

                                if (Enum.TryParse(ex.Data["Reason"].ToString(), out reasonType))
                                {
                                    switch (reasonType)
                                    {
                                        case CreationReasonCodeError.err101:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.StatusError:
                                            errorMsg = "IDS_OCDP_065";
                                            break;

                                        case CreationReasonCodeError.err103:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.err202:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.err300:
                                            errorMsg = "IDS_OCDP_099";
                                            break;

                                        case CreationReasonCodeError.err302:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.err303:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.err304:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.err305:
                                            errorMsg = "IDS_OCDP_096";
                                            break;

                                        case CreationReasonCodeError.err306:
                                            errorMsg = "IDS_OCDP_065";
                                            break;

                                        case CreationReasonCodeError.err800:
                                            errorMsg = "IDS_OCDP_100";
                                            break;

                                        case CreationReasonCodeError.err979:
                                            errorMsg = "IDS_OCDP_098";
                                            break;

                                        case CreationReasonCodeError.err9999:
                                            errorMsg = "IDS_OCDP_097";
                                            break;

                                        default:
                                            break;
                                    }
                                }

                                UILoger.LogStringFormatted(LogLevelEnum.Error, "Creation Account Fail Reason Code : {0} ReasonType : {1}", reason, reasonType);
                                UILoger.Log("Creation Account Fail Message : " + ex.Message, LogLevelEnum.Error);
                            }
                        }

                        if (canSaveForm)
                        {
                            // A created account no longer needs finalizing, so the flag is removed
                            // and the user and machine ids from onlineAccount are saved to the
                            // registry.
                            RegistryHelper.DeleteInRegistryDataSafe("FinalizeCloudAccount");

                            RegistryHelper.WriteInRegistryDataSafe("UserID", this.onlineAccount.MemberAuth);
                            RegistryHelper.WriteInRegistryDataSafe("MachineID", this.onlineAccount.CurrentMachineAuth);
                            var tmpProfileInfo2 = CloudProfileManagement.LoadProfileInfo();
                            if (tmpProfileInfo2 != null)
                            {
                                tmpProfileInfo2.MachineAuth = this.onlineAccount.CurrentMachineAuth;
                                CloudProfileManagement.SaveProfileInfo(tmpProfileInfo2);
                                // The profile update and CreateCMID run only when a profile loads.
                                CloudProfileManagement.CreateCMID();
                            }
                        }
                        else
                        {
                            base.MainDispatcher.Invoke(new Action(() =>
                            {
                                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey(errorMsg), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState));
                            }));
                        }
                    }
                    else
                    {
                        base.MainDispatcher.Invoke(new Action(() =>
                        {
                            ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_066"), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState));
                        }));
                    }
                }
                else
                {
                    // The server refused the name, so creation stops with message IDS_OCDP_067.
                    base.MainDispatcher.Invoke(new Action(() =>
                    {
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_067"), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState));
                    }));
                }
            }

            // login
            else
            {
                // Login has no form check at this point; the credential work happens below.
                canSaveForm = true;
            }

            // only if account got created
            if (canSaveForm)
            {
                bool docontinue = true;
                if (this.Context == AccountContextEnum.CreateAccount)
                {
                    // Publishes the new credentials to the profile object and WorkContext before
                    // StoreUserInformation, which reads the login and password back from
                    // WorkContext.
                    this.SettingsViewmodel.UserName = this.UserName;
                    WorkContext.Instance.ContextSettings["OLLogin"] = this.UserName;
                    this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_110"); // Retreiving Account Credentials
                    this.SettingsViewmodel.Pwd = this.cloudBackupUserAccountView.UserPassword;
                    WorkContext.Instance.ContextSettings["OLPassword"] = this.cloudBackupUserAccountView.UserInsecurePassword;

                    StoreUserInformation(docontinue);
                    // Makes GoBack refresh the protection index once the message is dismissed.
                    this.doUpdateProtectionIndex = true;

                    base.MainDispatcher.Invoke(new Action(() =>
                    {
                        STUICore.Notification.NotificationManager.Instance.AddNotif(NotificationType.CloudProtectionAvailable);
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_069"), MessageBoxButton.OK, new DialogCallbackDelegate(this.GoToHomePage));
                        this.CancelIsAllowed = true;
                        this.OnPropertyChanged("CancelIsAllowed");
                    }));

                    // Re-enables Save while the message box may still be open; dismissing it runs
                    // GoToHomePage, which leaves the screen.
                    this.EnableSaveButton();
                    return;
                }

                // try to login
                else
                {
                    if (this.Context == AccountContextEnum.Login)
                    {
                        // Proceeds when no login is active yet or the active one equals the typed
                        // name ignoring case; e.g. stored "Bob" and typed "bob" continue, while a
                        // different name asks whether to migrate.
                        if (string.IsNullOrEmpty(WorkContext.Instance.ContextSettings["OLLogin"]) || (string.Compare(WorkContext.Instance.ContextSettings["OLLogin"], this.onlineAccount.Login, true) == 0))
                        {
                            this.DoAccountCredential();

                            this.EnableSaveButton();
                            return;
                        }
                        else
                        {
                            base.MainDispatcher.Invoke(new Action(() =>
                                ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_MIGRATE_ALREADY_ENABLED"), MessageBoxButton.YesNo, new DialogCallbackDelegate(this.ConfirmeMigration))));
                            // Save stays disabled here; ConfirmeMigration re-enables it if the
                            // user declines.
                            return;
                        }
                    }
                }
            }
            else
            {
                if (this.Context == AccountContextEnum.CreateAccount)
                {
                    // A failed creation updates the progress text and re-enables Save.
                    this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_112"); // Ready to Setup Dashboard
                }

                this.EnableSaveButton();
            }
        }

        /// <summary>
        /// Resets the creation progress entry to Ready and re-enables Save with a notification;
        /// called at the end of login and creation attempts and after a declined migration.
        /// </summary>
        private void EnableSaveButton()
        {
            this.ProcessCreationAccountInfos[0].State = ProcessControlState.Ready;
            this.SaveIsAllowed = true;
            base.OnPropertyChanged("SaveIsAllowed");
        }

        /// <summary>
        /// Publishes the typed credentials, opens a channel to check membership, reconciles this
        /// machine with the account's machine list, then either finishes the login
        /// (StoreUserInformation, SetActiveMachine, GoBack) or offers a migration. Save is
        /// re-enabled at the end in every branch.
        /// </summary>
        private void DoAccountCredential()
        {
            bool canSaveForm = true;

            this.SettingsViewmodel.UserName = this.UserName;
            WorkContext.Instance.ContextSettings["OLLogin"] = this.UserName;
            this.SettingsViewmodel.Pwd = this.cloudBackupUserAccountView.UserCredPassword;
            WorkContext.Instance.ContextSettings["OLPassword"] = this.cloudBackupUserAccountView.UserCredInSecurePassword;
            bool existingMachine = false;

            // Create account
            OLAccount account = new OLAccount() { ServerURL = WorkContext.Instance.ContextSettings["OLServerURL"], Login = WorkContext.Instance.ContextSettings["OLLogin"], PassWord = WorkContext.Instance.ContextSettings["OLPassword"] };
            OLCoreMapper cmap = new OLCoreMapper();
            UserStatusEnum userstatus = UserStatusEnum.None;

            cmap.InitializeChannel(account, ref userstatus);

            // userstatus is a flag set and only the Member bit is tested; e.g. Member combined
            // with other bits passes.
            if ((userstatus & UserStatusEnum.Member) != UserStatusEnum.Member)
            {
                this.credentialIsOk = false;
                this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_109"); // Bad credential
                canSaveForm = false;

                // On failure the message callback CallResetState unlocks the UI; the method still
                // reaches EnableSaveButton.
                base.MainDispatcher.Invoke(new Action(() =>
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_73"), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState))));
            }
            else
            {
                // Check if user machine is known by the online service
                // Get current serviceTag and check if a machine already exists with this value in the online service

                var computerDataCollector = new ComputerDataCollector();
                string licencekey = computerDataCollector.GetKey1();
                string serviceTag = computerDataCollector.GetServiceTag();
                string machineAuth;
                // existingMachine and machineAuth come from the server's license check for this
                // service tag; if the check fails, the machine list is not read and
                // existingMachine is used as returned.
                bool checkStatus = cmap.CheckMemberMachineLicense(serviceTag, out existingMachine, out machineAuth);
                if (checkStatus)
                {
                    // read all machines
                    List<OLMachine> list = cmap.GetMachinesEx();
                    if (!existingMachine)
                    {
                        STUICore.Logging.UILoger.Log("Machine not found", LogLevelEnum.Warning);
                        if (list.Count > 0)
                        {
                            // cleanup non arechived machines with the same license key
                            List<OLMachine> findmachines = (from x in list
                                                            where x.Archive == (int)OlArchiveEnum.OLArchiveFlag_no
                                                            select x).ToList();
                            // Among non-archived machines, existingMachine becomes false when any
                            // license code equals key1 ignoring case, and then the first
                            // non-archived machine's auth goes into WorkContext. First is reached
                            // only after a match, so the filtered list cannot be empty there.
                            existingMachine = !findmachines.Any(x => string.Compare(x.LicenseCode.ToLower(), licencekey.ToLower(), true) == 0);
                            if (!existingMachine)
                            {
                                string machineauth = findmachines.First().MachineAuth;
                                if (!string.IsNullOrEmpty(machineauth))
                                {
                                    STUICore.Logging.UILoger.Log("keep the current machine auth", LogLevelEnum.Info);
                                    WorkContext.Instance.ContextSettings["OLMachineID"] = machineauth;
                                }
                            }
                        }
                    }
                    else
                    {
                        STUICore.Logging.UILoger.Log("Machine found", LogLevelEnum.Warning);
                        if (list.Count > 0)
                        {
                            // cleanup non arechived machines with the same license key
                            List<OLMachine> findmachines = (from x in list
                                                            where x.Archive == (int)OlArchiveEnum.OLArchiveFlag_no
                                                            select x).ToList();
                            // Here the match is on machine auth: if any non-archived machine
                            // carries the auth returned by the license check, existingMachine
                            // becomes false and that auth goes into WorkContext when the first
                            // non-archived entry has a non-empty auth.
                            existingMachine = !findmachines.Any(x => string.Compare(x.MachineAuth.ToLower(), machineAuth.ToLower(), true) == 0);
                            if (!existingMachine)
                            {
                                STUICore.Logging.UILoger.Log("Machine is not archive", LogLevelEnum.Info);
                                string foundmachinenauth = findmachines.First().MachineAuth;
                                if (!string.IsNullOrEmpty(foundmachinenauth))
                                {
                                    STUICore.Logging.UILoger.Log("keep the machine auth", LogLevelEnum.Info);
                                    WorkContext.Instance.ContextSettings["OLMachineID"] = machineAuth;
                                }
                            }
                        }

                        // Update license key
                        STUICore.Logging.UILoger.Log("Updating License Key ", LogLevelEnum.Info);
                        // The license key update runs whenever the license check reported the
                        // machine as found, and its failure is only logged.
                        checkStatus = cmap.UpdateLicenseKey(new OLAccountSettings() { servicetag = serviceTag, licensekey = licencekey });
                        if (!checkStatus)
                        {
                            STUICore.Logging.UILoger.Log("Update License Key has failed ! ", LogLevelEnum.Info);
                        }
                    }
                }

                // Passing the membership check alone sets credentialIsOk, whichever branch
                // follows.
                this.credentialIsOk = true;
                // existingMachine false finishes the login now; true ends with an OK/Cancel prompt
                // whose OK runs LaunchMigration.
                if (!existingMachine)
                {
                    StoreUserInformation(canSaveForm);

                    this.doUpdateProtectionIndex = true;

                    // Activates the machine id that StoreUserInformation just wrote into
                    // WorkContext, then closes the channel.
                    cmap.SetActiveMachine(WorkContext.Instance.ContextSettings["OLMachineID"]);
                    cmap.CloseChannel();

                    this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_108");    // Successfully logged on your account
                    // GoBack runs on the UI thread while this thread waits for it to finish.
                    base.MainDispatcher.Invoke(new Action(this.GoBack));
                }
                else
                {
                    cmap.CloseChannel();
                    this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_108");    // Successfully logged on your account

                    base.MainDispatcher.Invoke(new Action(() =>
                               ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_115"), MessageBoxButton.OKCancel, new DialogCallbackDelegate(this.CallMigration))));
                }
            }

            this.EnableSaveButton();
        }

        /// <summary>
        /// Runs on the UI thread: unlocks it, refreshes the protection index when a login, creation
        /// or migration set doUpdateProtectionIndex, and picks the next view with the same
        /// restore-caller rules as Cancel. Outside login, a restore-main caller continues the
        /// restore without its credentials being cleared.
        /// </summary>
        private void GoBack()
        {
            this.CancelIsAllowed = true;
            this.OnPropertyChanged("CancelIsAllowed");

            ViewBase.UnLockUI();
            if (this.doUpdateProtectionIndex)
            {
                try
                {
                    // Errors from the refresh or the pipe message are logged and do not stop
                    // navigation.
                    DsProtectionIndex.ProtectionIndex.GetInstance().Refresh(typeof(DSProtectionIndexItems.CloudActivationProtectionIndeItem));

                    PipeClient.sendMsg(WCFComm.ToasterMessageEnum.toasterLaunchProtectionListView.ToString());
                }
                catch (Exception ex)
                {
                    UILoger.Log(string.Format("Error while sending Cloud Account Creation Notification: {0}", ex.Message));
                }
            }

            bool goToMainPage = true;
            if (this.Context == AccountContextEnum.Login)
            {
                if (this.theCaller != null)
                {
                    if (this.theCaller is WeldeVia.Implementation.Restore.Data.DataRestoreSettingsViewModel)
                    {
                        if (this.credentialIsOk)
                        {
                            goToMainPage = false;
                            ProcessView settingsView = new ProcessView();
                            settingsView.VM = new WeldeVia.Implementation.Restore.Data.RestoreIndexedDataProcessViewModel(this.fileRestorationProfile);
                            ViewBase.ChangeMainView(settingsView, true);
                        }
                        else
                        {
                            goToMainPage = false;
                            var settingsView = new DataRestoreSettings();
                            settingsView.VM = this.theCaller as WeldeVia.Implementation.Restore.Data.DataRestoreSettingsViewModel;
                            ViewBase.ChangeMainView(settingsView, true);
                        }
                    }
                    else if (this.theCaller is WeldeVia.Implementation.Restore.Data.DataRestoreMainViewModel)
                    {
                        goToMainPage = false;
                        WorkContext.Instance.ContextSettings["OLLogin"] = string.Empty;
                        WorkContext.Instance.ContextSettings["OLPassword"] = string.Empty;

                        WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary restoreInstance = STCommonData.GenericPatterns.Singleton<WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary>.Instance as WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary;
                        restoreInstance.AddFiles(null);
                    }
                }
            }
            else if (this.theCaller != null && this.theCaller is WeldeVia.Implementation.Restore.Data.DataRestoreMainViewModel)
            {
                goToMainPage = false;
                WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary restoreInstance = STCommonData.GenericPatterns.Singleton<WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary>.Instance as WeldeVia.Implementation.Restore.Data.RestoreIndexedDataSummary;
                restoreInstance.AddFiles(null);
            }

            if (goToMainPage)
            {
                CloudBackupMainView theview = new CloudBackupMainView();
                theview.VM = new CloudBackupMainViewModel();
                ViewBase.ChangeSubView(theview, true);
            }
        }

        /// <summary>
        /// Goes back to the previous page once the user has been alerted
        /// </summary>
        /// <param name="messageBoxResult">
        /// The message box result.
        /// </param>
        /// <returns>
        /// the logic true or false
        /// </returns>
        private bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            // Callback for message boxes after success; it ignores which button closed the box.
            this.GoBack();
            return true;
        }

        /// <summary>
        /// Confirm asking the user if he would migrate he's account
        /// </summary>
        /// <param name="messageBoxResult">
        /// The message box result.
        /// </param>
        /// <returns>
        /// the logic true or false
        /// </returns>
        private bool ConfirmeMigration(MessageBoxResult messageBoxResult)
        {
            // Yes runs the credential step on the thread that invokes this callback; any other
            // answer cancels and re-enables both buttons.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                this.DoAccountCredential();
            }
            else
            {
                if (this.Context == AccountContextEnum.UpdateAccount)
                {
                    // Unlocks the UI and shows the cancelled text in the progress entry.
                    Application.Current.Dispatcher.Invoke(new Action(ViewBase.UnLockUI));
                    this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_DSFS_OPERATION_CANCELLED"); // Operation cancelled
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(ViewBase.UnLockUI));
                    this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_DSFS_OPERATION_CANCELLED"); // Operation cancelled
                }

                this.CancelIsAllowed = true;
                this.OnPropertyChanged("CancelIsAllowed");
                this.EnableSaveButton();
            }

            return true;
        }

        /// <summary>
        /// Launch migration if user agrees
        /// </summary>
        /// <param name="messageBoxResult">
        /// The message box result.
        /// </param>
        /// <returns>
        /// the logic true or false
        /// </returns>
        private bool CallMigration(MessageBoxResult messageBoxResult)
        {
            // OK moves the migration to a pool thread and returns true; any other answer unlocks
            // the UI, re-enables both buttons and returns false.
            if (messageBoxResult == MessageBoxResult.OK)
            {
                ThreadPool.QueueUserWorkItem(this.LaunchMigration, null);
                return true;
            }
            else
            {
                ViewBase.UnLockUI();
                this.CancelIsAllowed = true;
                this.OnPropertyChanged("CancelIsAllowed");
                this.EnableSaveButton();
            }

            return false;
        }

        /// <summary>
        /// Do migration
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        private void LaunchMigration(object state)
        {
            // Runs on a pool thread: shows progress and an indeterminate taskbar state, disables
            // and locks the UI, asks the server for the machine list, runs the migration, then
            // either stores the user and goes back or shows message IDS_OCDP_065.
            bool res = false;

            // Set process status to running
            this.ProcessCreationAccountInfos[0].State = ProcessControlState.Running;

            this.ProcessCreationAccountInfos[0].Description = "Migration";
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            this.SaveIsAllowed = false;

            this.OnPropertyChanged("SaveIsAllowed");
            this.CancelIsAllowed = false;
            this.OnPropertyChanged("CancelIsAllowed");

            base.MainDispatcher.Invoke(new Action(() =>
            {
                ViewBase.LockUI(false);
            }));

            var computerDataCollector = new ComputerDataCollector();
            string serviceTag = computerDataCollector.GetServiceTag();
            var olam = new OLAccountManager();

            // Sends this machine's service tag and the registry key exactly as read, without the
            // placeholder that creation and update substitute.
            var settings = new OLAccountSettings()
            {
                servicetag = serviceTag,
                licensekey = RegistryHelper.ReadInRegistryDataSafe("key")
            };

            List<OLMachine> listMachines;

            // get all machines
            if (olam.DoMigrationAccount(out listMachines))
            {
                // run the migration
                try
                {
                    // Runs only when DoMigrationAccount succeeds; otherwise res stays false and
                    // the failure path runs. Any exception from the migration also counts as
                    // failure.
                    res = olam.LaunchMigration(settings, listMachines);
                }
                catch
                {
                    res = false;
                }
            }

            // Both buttons are re-enabled before the result is shown, in either outcome.
            this.SaveIsAllowed = true;
            this.OnPropertyChanged("SaveIsAllowed");
            this.CancelIsAllowed = true;
            this.OnPropertyChanged("CancelIsAllowed");

            // show the result
            if (res)
            {
                // Same persistence as a normal login, including the protection index refresh in
                // GoBack.
                StoreUserInformation(true);

                this.doUpdateProtectionIndex = true;

                // Go back on main page
                this.ProcessCreationAccountInfos[0].State = ProcessControlState.Finished;
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
                base.MainDispatcher.Invoke(new Action(() =>
                    {
                        ViewBase.UnLockUI();
                        this.GoBack();
                    }));
            }
            else
            {
                this.ProcessCreationAccountInfos[0].State = ProcessControlState.Finished;
                // Failure leaves the taskbar in the error state.
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Error;

                base.MainDispatcher.Invoke(new Action(() =>
                    {
                        ViewBase.UnLockUI();
                        ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_065"), MessageBoxButton.OK, new DialogCallbackDelegate(this.CallResetState));
                    }));
            }
        }

        /// <summary>
        /// Unlock the UI and allow the user to cancel again
        /// </summary>
        /// <param name="messageBoxResult">
        /// The message Box Result.
        /// </param>
        /// <returns>
        /// true
        /// </returns>
        private bool CallResetState(MessageBoxResult messageBoxResult)
        {
            // Unlocks the UI and re-enables Cancel only; Save keeps whatever state it had.
            ViewBase.UnLockUI();
            this.CancelIsAllowed = true;
            this.OnPropertyChanged("CancelIsAllowed");
            return true;
        }

        /// <summary>
        /// Release references to network status
        /// </summary>
        /// <param name="state">state of background worker</param>
        private void Close(object state)
        {
            // Stops the checks and drops the checker; afterwards ValideForms treats the network as
            // unavailable, and a later BgWorkerDoWork call would create a new checker.
            if (this.networkStatus != null)
            {
                this.networkStatus.StopNetworkCheck();
                this.networkStatus.NetworkUpdated -= this.NetworkStatusNetworkUpdated;
                this.networkStatus = null;
            }
        }
        #endregion
    }
}
