/*
 * Drives the free cloud-trial sign-up popup: static helpers ask a web service whether a trial is
 * offered and, if so, open a modal FreeCloudPremiumPopup bound to a new AccountOfferPopup built
 * from the service's storage size, duration and country. The view model watches network status on
 * a pool thread, checks the chosen user name in a BackgroundWorker, and gates the create button
 * through ValideForms and IDataErrorInfo. Account creation runs on its own thread. On success it
 * writes the account into the registry, WorkContext, profile, pulse and dashboard data, then
 * switches the main view to cloud backup on the UI dispatcher. Status text and the enable flags
 * for the form, save and cancel are shared across those threads.
 */
namespace WeldeVia.Implementation.CloudPopup
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Configuration;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using EULA;
    using STCommonData.Context;
    using STOLIndexManagement;
    using STUIComponents.Upgrade;
    using STUICore.ActivityLog;
    using STUICore.Backup.Cloud;
    using STUICore.Core;
    using STUICore.DashBoard;
    using STUICore.Logging;
    using STUICore.MonitorNetwork;
    using STUICore.Notification;
    using STUICore.Pipe;
    using STUICore.Pulse;
    using STUIMvvmCommon.UI;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using WeldeVia.Implementation.Backup;
    using STUIViews.Backup;
    using STUIViews.Backup.CloudBackup;
    using STUIViews.EULA;
    using STUIViews.Upgrade;
    using TranslateFrmk;
    using WCFComm;
    using Brand = STUICore.UpdateService.Brand;

    /// <summary>
    /// View model behind the free-cloud offer dialog. It also validates the Email and UserName
    /// bindings through IDataErrorInfo.
    /// </summary>
    public class AccountOfferPopup : ViewModelBase,
                                     IDataErrorInfo
    {
        private readonly ViewBase cloudBackupTrialAccountView;

        private readonly OLAccountManager onlineAccountManager;

        private readonly OLAccountSettings onlineAccountSettings;

        /// <summary>
        /// Trial size in the service's units. It is shown in DynamicSignUpText and cast to uint as
        /// TrialStorageSize when the account is created.
        /// </summary>
        private readonly int storageSize;

        /// <summary>
        /// Trial length, shown in DynamicSignUpText and sent as TrialDuration.
        /// </summary>
        private readonly int duration;

        /// <summary>
        /// Country code from the availability response, passed unchanged as TwoISOLetterCountry.
        /// </summary>
        private readonly string country;

        private string email;

        private string userName;

        private string password;

        private string confirmPassword;

        private bool onlineEulaChecked;

        private bool isNotShowAgainChecked;

        /// <summary>
        /// Source of online/offline state. It gates the user-name check, chooses the offline error
        /// text, and is stopped by Close.
        /// </summary>
        private CheckNetworkStatus networkStatus;

        /// <summary>
        /// Receives the login, password and the auth tokens the manager fills in through the ref
        /// argument of CreateTrialCloudAccount.
        /// </summary>
        private OLAccount onlineAccount;

        private bool saveIsAllowed;

        private bool testUserVisibleProgress;

        /// <summary>
        /// True only after the last background user-name check returned true. ValideForms requires
        /// it.
        /// </summary>
        private bool canCreateAccount;

        private bool cancelIsAllowed;

        private string erroMsg;

        private string dynamicSignUpText;

        /// <summary>
        /// The dialog window. ValideForms and BgValidateFormdoWork read the password, its
        /// confirmation and SecurityScore from it.
        /// </summary>
        private FreeCloudPremiumPopup currentView;

        private string successMsg;

        private bool formIsEnable;

        /// <summary>
        /// Last user name sent for checking. TestUserName skips a new check while the name is
        /// unchanged, so the same name is not queried twice in a row.
        /// </summary>
        private string currentUsernameCheck = string.Empty;

        /// <summary>
        /// Set when a user-name check completes and cleared on focus, so the indexer reports the
        /// check error only for a completed check.
        /// </summary>
        private bool isUserNameChecked;

        private string userNameCheckedErrorMessage;
        private bool showRemind;
        private bool visibleCreateAccountProgress;

        /// <summary>
        /// The constructor runs on the UI thread of targetView, whose dispatcher becomes
        /// MainDispatcher for later UI updates from background threads.
        /// </summary>
        public AccountOfferPopup(int newStorageSize, int newDuration, string newCountry, bool isPosEntitled, bool isPremium, FreeCloudPremiumPopup targetView)
        {
            this.ShowRemind = true;
            this.MainDispatcher = targetView.Dispatcher;
            this.storageSize = newStorageSize;
            this.duration = newDuration;
            this.country = newCountry;
            this.currentView = targetView;
            this.formIsEnable = true;
            // Equivalent to isPosEntitled || isPremium.
            this.IsPosEntitled = isPosEntitled ? true : isPremium;
            this.IsBasic = !isPremium;

            // Restores the EULA acceptance saved by UpdateEulaCheck. Boolean.Parse throws
            // FormatException for text other than True or False.
            string eula = RegistryHelper.ReadInRegistryDataSafe("cloudEULA");
            if (!String.IsNullOrEmpty(eula))
            {
                this.OnlineEulaChecked = Boolean.Parse(eula);
            }

            // Each process list holds exactly one entry, and the code addresses it as index 0.
            this.TestUserNameProcessInfos = new ObservableCollection<ProcessInfo> { new ProcessInfo { Description = "", State = ProcessControlState.None } };
            this.ProcessCreationAccountInfos = new ObservableCollection<ProcessInfo> { new ProcessInfo { Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_042"), State = ProcessControlState.None } };
            // Fills the localized sign-up template with {0} = storage size and {1} = duration.
            this.DynamicSignUpText = string.Format(CultureInfo.CurrentCulture, GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_062"), newStorageSize, newDuration);

            this.CreateFreeAccountCommand = new DelegateCommand<object>(this.CreateAccount);

            this.UserNameGotFocusCommand = new DelegateCommand<object>(this.UserNameGotFocus);

            this.CheckUserNameCommand = new DelegateCommand<object>(this.TestUserName);

            this.ClosePopupCommand = new DelegateCommand<object>(this.Cancel);
            this.ValideFormsCommand = new DelegateCommand<object>(this.ValideForms);

            this.OpenUpgradePageCommand = new DelegateCommand<object>(this.OpenUpgradePage);
            this.OnlineEulaCommand = new DelegateCommand<object>(this.OnlineEula);

            this.networkStatus = new CheckNetworkStatus { Caller = "CloudBackupUserAccountViewModel" };

            // Save stays off until a network update or a successful validation turns it on.
            this.saveIsAllowed = false;
            this.cancelIsAllowed = true;

            this.onlineAccountManager = new OLAccountManager();
            this.onlineAccountSettings = new OLAccountSettings();
            this.onlineAccount = new OLAccount();

            // Network monitoring starts last, after every field it touches has been set.
            ThreadPool.QueueUserWorkItem(this.BgWorkerDoWork);
        }

        public ObservableCollection<ProcessInfo> TestUserNameProcessInfos { get; private set; }

        public ObservableCollection<ProcessInfo> ProcessCreationAccountInfos { get; private set; }

        public ICommand CreateFreeAccountCommand { get; private set; }

        public ICommand UserNameGotFocusCommand { get; private set; }

        public ICommand ClosePopupCommand { get; private set; }

        public ICommand CheckUserNameCommand { get; private set; }

        public ICommand ValideFormsCommand { get; private set; }

        public ICommand OpenUpgradePageCommand { get; private set; }

        public ICommand OnlineEulaCommand { get; private set; }

        /// <summary>
        /// Bound to the create button. ValideForms, CallResetState and the network handler all
        /// write it.
        /// </summary>
        public bool SaveIsAllowed
        {
            get
            {
                return this.saveIsAllowed;
            }

            set
            {
                if (this.saveIsAllowed != value)
                {
                    this.saveIsAllowed = value;
                    this.OnPropertyChanged("SaveIsAllowed");
                }
            }
        }
        public bool VisibleCreateAccountProgress
        {
            get
            {
                return this.visibleCreateAccountProgress;
            }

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
        /// Bound to the form's enabled state. It is turned off while an account is being created
        /// and after success.
        /// </summary>
        public bool FormIsEnable
        {
            get
            {
                return this.formIsEnable;
            }

            set
            {
                if (this.formIsEnable != value)
                {
                    this.formIsEnable = value;
                    this.OnPropertyChanged("FormIsEnable");
                }
            }
        }

        public bool CancelIsAllowed
        {
            get
            {
                return this.cancelIsAllowed;
            }

            set
            {
                if (this.cancelIsAllowed != value)
                {
                    this.cancelIsAllowed = value;
                    this.OnPropertyChanged("CancelIsAllowed");
                }
            }
        }

        /// <summary>
        /// Setting an error always clears SuccessMsg and raises its change, so only one of the two
        /// messages shows at a time.
        /// </summary>
        public string ErrorMsg
        {
            get
            {
                return this.erroMsg;
            }

            set
            {
                this.successMsg = string.Empty;
                this.OnPropertyChanged("SuccessMsg");
                if (this.erroMsg != value)
                {
                    this.erroMsg = value;

                    this.OnPropertyChanged("ErrorMsg");
                }
            }
        }
        /// <summary>
        /// Mirror of ErrorMsg: setting a success message clears the error text.
        /// </summary>
        public string SuccessMsg
        {
            get
            {
                return this.successMsg;
            }

            set
            {
                this.erroMsg = string.Empty;
                this.OnPropertyChanged("ErrorMsg");
                if (this.successMsg != value)
                {
                    this.successMsg = value;

                    this.OnPropertyChanged("SuccessMsg");
                }
            }
        }

        public string DynamicSignUpText
        {
            get
            {
                return this.dynamicSignUpText;
            }

            set
            {
                if (this.dynamicSignUpText != value)
                {
                    this.dynamicSignUpText = value;
                    this.OnPropertyChanged("DynamicSignUpText");
                }
            }
        }

        public bool TestUserVisibleProgress
        {
            get
            {
                return this.testUserVisibleProgress;
            }

            set
            {
                if (this.testUserVisibleProgress != value)
                {
                    this.testUserVisibleProgress = value;
                    this.OnPropertyChanged("TestUserVisibleProgress");
                }
            }
        }

        public int StorageSize
        {
            get
            {
                return this.storageSize;
            }
        }

        public int Duration
        {
            get
            {
                return this.duration;
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }

            set
            {
                this.email = value;
                this.OnPropertyChanged("Email");
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }

            set
            {
                this.userName = value;
                this.OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
                this.OnPropertyChanged("Password");
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return this.confirmPassword;
            }

            set
            {
                this.confirmPassword = value;
                this.OnPropertyChanged("ConfirmPassword");
            }
        }

        public bool ShowRemind
        {
            get
            {
                return this.showRemind;
            }

            set
            {
                this.showRemind = value;
                this.OnPropertyChanged("ShowRemind");
            }
        }
        public bool IsNotShowAgainChecked
        {
            get
            {
                return this.isNotShowAgainChecked;
            }

            set
            {
                this.isNotShowAgainChecked = value;
                this.OnPropertyChanged("IsNotShowAgainChecked");
            }
        }

        /// <summary>
        /// Raises a change only on an actual change. UpdateEulaCheck then revalidates the form
        /// separately.
        /// </summary>
        public bool OnlineEulaChecked
        {
            get
            {
                return this.onlineEulaChecked;
            }

            set
            {
                if (this.onlineEulaChecked != value)
                {
                    this.onlineEulaChecked = value;
                    this.OnPropertyChanged("OnlineEulaChecked");
                }
            }
        }

        public bool IsPosEntitled { get; set; }
        public bool IsBasic { get; private set; }
        /// <summary>
        /// Object-level error is always empty. Only the per-property indexer below reports errors.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Called by WPF binding validation for each bound property name. An empty string means
        /// valid. Names other than Email and UserName always pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch (columnName)
                {
                    // An empty email is not flagged here. ValideForms still blocks saving on it.
                    case "Email":
                        if (!string.IsNullOrEmpty(this.Email))
                        {
                            if (!MailIsValid(this.Email))
                            {
                                result = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_101");
                            }
                        }

                        break;
                    // Shows the cached server-check message. Raising UserName change in
                    // BgTestUserNameRunWorkerCompleted makes the binding call this again.
                    case "UserName":
                        if (this.isUserNameChecked && !string.IsNullOrEmpty(this.userNameCheckedErrorMessage))
                        {
                            result = this.userNameCheckedErrorMessage;
                        }

                        // Side effect of validation: clearing the name also hides the check
                        // progress indicator.
                        if (string.IsNullOrWhiteSpace(this.UserName))
                        {
                            this.TestUserVisibleProgress = false;
                        }

                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Stopping the network check is queued to the thread pool instead of running on the
        /// caller's thread.
        /// </summary>
        public override void ClearEvent()
        {
            ThreadPool.QueueUserWorkItem(this.Close);
        }
        
        private static bool MailIsValid(string mailToTest)
        {
            bool isvalid;
            if (!string.IsNullOrEmpty(mailToTest))
            {
                var regex =
                    new Regex("[a-zA-Z0-9_.-]{1,30}@{1}[a-zA-Z\\d.-]{1,63}\\.{1}[a-zA-Z]{2,4}");
                try
                {
                    isvalid = !regex.IsMatch(mailToTest);
                }
                catch
                {
                    isvalid = true;
                }
            }
            else
            {
                isvalid = true;
            }

            return !isvalid;
        }

        /// <summary>
        /// Builds one string that wraps the stored login and password from WorkContext between
        /// fixed marker text. It copies the string character by character into a SecureString and
        /// writes it through the registry helper's secure writer. The WorkContext OLLogin and
        /// OLPassword entries must be set before this runs.
        /// </summary>
        private static void RememberMe()
        {
            string userKey = "%$!>Kin3t1k<%$!" + WorkContext.Instance.ContextSettings["OLLogin"]
                          + "%$!%" + WorkContext.Instance.ContextSettings["OLPassword"]
                          + "%$!>Kin3t1k<%$!";

            using (var securePassword = new System.Security.SecureString())
            {
                foreach (char currentCaract in userKey)
                {
                    securePassword.AppendChar(currentCaract);
                }

                RegistryHelper.WriteSecureInRegistryDataSafe("RememberID", securePassword);
            }
        }

        /// <summary>
        /// Must run after BgValidateFormdoWork has put OLLogin, OLPassword and OLMachineID into
        /// WorkContext, because it reads them back from there.
        /// </summary>
        private static void StoreUserInformation()
        {
            RememberMe();

            string machineFqdn = WorkContext.Instance.ContextSettings["OLMachineID"];
            RegistryHelper.WriteInRegistryDataSafe("MachineID", machineFqdn);

            UILoger.Log("Sending Protection Index Change Notification", LogLevelEnum.INFO);

            // Dispatcher.Invoke is synchronous, so the background creation thread waits here until
            // the UI thread has sent the pipe message.
            Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate
                {
                    PipeClient.sendMsg(ToasterMessageEnum.ProtectionIndexChange.ToString());
                });

        }

        /// <summary>
        /// Closing without creating an account still records the "don't show again" choice when it
        /// is ticked.
        /// </summary>
        private void Cancel(object obj)
        {
            if (this.IsNotShowAgainChecked)
            {
                RegistryHelper.WriteInRegistryDataSafe("FreeCloudOfferDisplayed", true.ToString());
            }

            this.ClearEvent();
            this.OnRequestClose(obj);
        }

        /// <summary>
        /// Runs on a pool thread queued by ClearEvent.
        /// </summary>
        private void Close(object state)
        {
            if (this.networkStatus != null)
            {
                this.networkStatus.StopNetworkCheck();
            }
        }

        /// <summary>
        /// Runs on the UI thread. It locks the form, save and cancel before the worker starts, so
        /// the creation cannot be triggered twice. The worker thread is set to STA, and Start()
        /// with no argument passes null as the state parameter.
        /// </summary>
        private void CreateAccount(object obj)
        {
            this.VisibleCreateAccountProgress = true;
            this.SaveIsAllowed = false;
            this.CancelIsAllowed = false;
            this.FormIsEnable = false;
            this.ProcessCreationAccountInfos[0].State = ProcessControlState.Running;

            if (this.IsNotShowAgainChecked)
            {
                RegistryHelper.WriteInRegistryDataSafe("FreeCloudOfferDisplayed", true.ToString());
            }

            var cedThread = new Thread(BgValidateFormdoWork);
            cedThread.TrySetApartmentState(ApartmentState.STA);
            cedThread.Start();
        }

        /// <summary>
        /// Focusing the name field hides the previous check error until the next check completes.
        /// </summary>
        private void UserNameGotFocus(object obj)
        {
            this.isUserNameChecked = false;
        }

        /// <summary>
        /// Runs on a pool thread queued by the constructor. The handler is attached before
        /// StartNetworkCheck, so the first status update is not missed.
        /// </summary>
        private void BgWorkerDoWork(object state)
        {
            if (this.networkStatus == null)
            {
                this.networkStatus = new CheckNetworkStatus { Caller = "AccountOfferPopup" };
            }

            this.networkStatus.NetworkUpdated += this.NetworkStatusNetworkUpdated;
            this.networkStatus.StartNetworkCheck();
        }

        /// <summary>
        /// Network events may arrive on any thread, so both steps are marshalled to the UI
        /// dispatcher at Render priority. ValideForms then sets SaveIsAllowed again from the form
        /// state.
        /// </summary>
        private void NetworkStatusNetworkUpdated()
        {
            Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        this.SaveIsAllowed = this.networkStatus != null && this.networkStatus.OnlineNetWorkIsAvaible;
                        this.ValideForms(null);
                    }),
                    System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Enables save only when all of these hold: a valid non-empty email, a non-empty user
        /// name, a non-empty password equal to its confirmation, a successful name check, a view
        /// security score of 0 or more, and an accepted EULA.
        /// </summary>
        private void ValideForms(object o)
        {
            if (!string.IsNullOrEmpty(this.Email) &&
                 MailIsValid(this.Email) &&
                 !string.IsNullOrEmpty(this.UserName) &&
                 !string.IsNullOrEmpty(this.currentView.UserInsecurePassword) &&
                 this.currentView.UserInsecurePassword == this.currentView.UserInsecurePasswordCtrl &&
                 this.canCreateAccount &&
                 this.currentView.SecurityScore() > -1 &&
                 this.onlineEulaChecked)
            {
                // This account name is later overwritten with the user name in
                // BgValidateFormdoWork before the account is created.
                this.onlineAccountSettings.accountname = this.onlineAccountSettings.firstname +
                             this.onlineAccountSettings.lastname;
                this.SaveIsAllowed = true;
            }
            else
            {
                this.SaveIsAllowed = false;
            }
        }

        /// <summary>
        /// Replaces the main view with the upgrade home page, then closes this popup through the
        /// base close command.
        /// </summary>
        private void OpenUpgradePage(object o)
        {
            WeldeVia.Implementation.Upgrade.UpgradeMainViewModel vm = new WeldeVia.Implementation.Upgrade.UpgradeMainViewModel();
            vm.NextView = WeldeVia.Implementation.Upgrade.UpgradeMainViewModel.ViewNeedUpgrade.Home;
            UpgradeMainView view = new UpgradeMainView { VM = vm };
            ViewBase.ChangeMainView(view, true);
            base.CloseCommand.Execute(null);
        }

        /// <summary>
        /// Opens the online EULA in a modal window. Its CheckChanged callback feeds acceptance back
        /// into this form through UpdateEulaCheck.
        /// </summary>
        private void OnlineEula(object obj)
        {
            // The OnlineEulaUrl app setting is a format string whose {0} receives the translator's
            // base language.
            var onlineEulaViewModel = new OnlineEULAViewModel
            {
                CheckChanged = this.UpdateEulaCheck,
                FrameSource =
                    new Uri(
                    String.Format(
                        ConfigurationManager.AppSettings["OnlineEulaUrl"],
                        GenericTranslateManager.GetInstance().
                            BaseLanguage)),
                IsDscSize = true,
            };

            OnlineEULAView vw = new OnlineEULAView { VM = onlineEulaViewModel };

            WeldeVia.ScreenSettings.ScreenSettingsHandler.GetPreferedSize(vw);

            Window targetWindow = vw;
            var iWindowViewModel = onlineEulaViewModel as IMainWindowViewModel;
            if (iWindowViewModel != null)
            {
                iWindowViewModel.MainWindow = targetWindow;
            }

            // Passed by ref, so the helper may resize the window or replace the reference before
            // ShowDialog.
            WeldeVia.ScreenSettings.ScreenSettingsHandler.UpdateSizeScreen(ref targetWindow, iWindowViewModel);

            targetWindow.ShowDialog();
        }

        /// <summary>
        /// Updates the checkbox, revalidates, and saves the choice under cloudEULA so the next
        /// popup starts with it.
        /// </summary>
        private void UpdateEulaCheck(bool checkchange)
        {
            this.OnlineEulaChecked = checkchange;
            this.ValideForms(null);
            RegistryHelper.WriteInRegistryDataSafe("cloudEULA", checkchange.ToString());
        }

        /// <summary>
        /// Runs on the thread started by CreateAccount, so everything here is off the UI thread.
        /// Each early exit sets ErrorMsg and calls CallResetState(true) so the user can retry.
        /// errormessage keeps its default key unless a creation exception maps it to another one.
        /// </summary>
        private void BgValidateFormdoWork(object state)
        {
            bool createAccountState = false;
            string errormessage = "IDS_OCDP_065";

            if (string.IsNullOrWhiteSpace(this.UserName))
            {
                UILoger.Log(
                    "Unable to continue cloud creation username or password are empty !", LogLevelEnum.ERROR);
                this.ErrorMsg = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_065");
                this.CallResetState(true);
                return;
            }

            createAccountState = false;
            if (this.currentView.UserInsecurePasswordCtrl != this.currentView.UserInsecurePassword)
            {
                this.ErrorMsg = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_068");
                this.CallResetState(true);
                return;
            }

            // Checks the name against the server again at submit time. If the network is down, the
            // user sees the offline text instead of the name-taken text.
            if (!this.onlineAccountManager.CanCreateUser(this.UserName))
            {
                if (this.networkStatus.OnlineNetWorkIsAvaible)
                {
                    this.ErrorMsg = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_067");
                }
                else
                {
                    this.ErrorMsg = GenericTranslateManager.GetInstance().getValueByKey("IDS_DS_102");
                }

                this.CallResetState(true);
                return;
            }

            this.onlineAccount.Login = this.userName;
            this.onlineAccount.PassWord = this.currentView.UserInsecurePassword;
            this.onlineAccountSettings.accountname = this.userName;
            this.onlineAccountSettings.emailaddress = this.email;
            this.onlineAccountSettings.IsTrial = true;
            // The int values are cast to uint unchecked, so a negative size or duration would wrap
            // to a large value.
            this.onlineAccountSettings.TrialStorageSize = (uint)this.StorageSize;
            this.onlineAccountSettings.TrialDuration = (uint)this.Duration;
            var computerDataCollector = new ComputerDataCollector();
            this.onlineAccountSettings.servicetag = computerDataCollector.GetServiceTag();
            // Default brand string and application id. The alienRespawn setting below switches
            // both to the alternate pair, and IsFreeCloudAvailable uses the same 9400/9401
            // pairing.
            this.onlineAccountSettings.brand = "torritix";
            this.onlineAccountSettings.appid = 9400;
            try
            {
                if (ConfigurationManager.AppSettings["alienRespawn"] == "1")
                {
                    this.onlineAccountSettings.brand = "alien";
                    this.onlineAccountSettings.appid = 9401;
                }
            }
            catch (Exception e)
            {
                UILoger.Log(e.Message);
            }
                
            this.onlineAccountSettings.TwoISOLetterLanguage = GenericTranslateManager.GetInstance().PUCurrentCulture.TwoLetterISOLanguageName;
            this.onlineAccountSettings.TwoISOLetterCountry = this.country;

            try
            {
                UILoger.Log("Cloud Trial Information");
                UILoger.Log("     Duration    " + this.onlineAccountSettings.TrialDuration.ToString(CultureInfo.InvariantCulture));
                UILoger.Log("     StorageSize " + this.onlineAccountSettings.TrialStorageSize.ToString(CultureInfo.InvariantCulture));
                UILoger.Log("     Country     " + this.onlineAccountSettings.TwoISOLetterCountry);
                UILoger.Log("     Language    " + this.onlineAccountSettings.TwoISOLetterLanguage);
                UILoger.Log("     Brand       " + this.onlineAccountSettings.brand);
                UILoger.Log("     Service Tag " + this.onlineAccountSettings.servicetag);
                // Success needs both a true return and a non-blank machine auth token written back
                // into onlineAccount.
                createAccountState = this.onlineAccountManager.CreateTrialCloudAccount(ref this.onlineAccount, this.onlineAccountSettings);
                createAccountState &= !string.IsNullOrWhiteSpace(this.onlineAccount.CurrentMachineAuth);
                UILoger.Log("Create Trial account ended: " + createAccountState);
            }
            catch (CreateAccountFailedException exception)
            {
                UInt64 reasonInt;
                CreationReasonCodeError reason = new CreationReasonCodeError();

                // The reason text must first parse as an unsigned number. Enum.TryParse accepts
                // any numeric string, so an undefined code such as "12345" still parses and falls
                // to the default branch. If the reason is not numeric, nothing is logged and the
                // default key stays.
                if (UInt64.TryParse(exception.Data["Reason"].ToString(), out reasonInt))
                {
                    if (Enum.TryParse<CreationReasonCodeError>(exception.Data["Reason"].ToString(), out reason))
                    {
                        switch (reason)
                        {
                            case CreationReasonCodeError.FSAMMeterGetAddressFail:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.FSAMMeterGetU64Fail:
                                errormessage = "IDS_OCDP_065"; break;
                            case CreationReasonCodeError.FSAMInvalidDataSize:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.FSAMNullParameter:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.LoadVersionInvalid:
                                errormessage = "IDS_OCDP_099"; break;
                            case CreationReasonCodeError.ReadFailed:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.WriteFailed:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.ExceptionCaught:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.OutOfMemory:
                                errormessage = "IDS_OCDP_096"; break;
                            case CreationReasonCodeError.NetworkStatusOffline:
                                errormessage = "IDS_OCDP_100"; break;
                            case CreationReasonCodeError.BlockForbidden:
                                errormessage = "IDS_OCDP_098"; break;
                            // A Success reason inside a failure exception gets the same generic
                            // message as the default branch.
                            case CreationReasonCodeError.Success:
                                errormessage = "IDS_OCDP_065"; break;
                            case CreationReasonCodeError.InvalidLogin:
                                errormessage = "IDS_OCDP_097"; break;
                            default:
                                errormessage = "IDS_OCDP_065"; break;

                        }
                    }

                    UILoger.LogStringFormatted(LogLevelEnum.WARNING, "Creation Account Fail Reason Code : {0} ReasonType : {1}", reasonInt, reason);
                    UILoger.Log("Creation Account Fail Message : " + exception.Message, LogLevelEnum.WARNING);
                }
            }

            if (createAccountState)
            {
                UILoger.Log("Cloud Creation Succeed", LogLevelEnum.INFO);
                bool refreshCloudAccount = false;
                // A missing member token does not fail creation. The account info is refreshed
                // later to try to obtain it.
                if (string.IsNullOrWhiteSpace(this.onlineAccount.MemberAuth))
                {
                    UILoger.Log("Member Authentication is empty", LogLevelEnum.ERROR);
                    refreshCloudAccount = true;
                }
                else
                {
                    RegistryHelper.WriteInRegistryDataSafe("UserID", this.onlineAccount.MemberAuth);
                }

                RegistryHelper.WriteInRegistryDataSafe("MachineID", this.onlineAccount.CurrentMachineAuth);

                var cloudProfileInformation = CloudProfileManagement.LoadProfileInfo();

                // Without a loaded profile, none of the success work below runs and the failure
                // branch reports the default message.
                if (cloudProfileInformation != null)
                {
                    cloudProfileInformation.UserName = this.onlineAccount.Login;
                    cloudProfileInformation.MachineAuth = this.onlineAccount.CurrentMachineAuth;

                    CloudProfileManagement.CreateCMID();

                    // These WorkContext entries must be set before StoreUserInformation, which
                    // reads them.
                    WorkContext.Instance.ContextSettings["OLLogin"] = this.onlineAccount.Login;
                    WorkContext.Instance.ContextSettings["OLPassword"] = this.onlineAccount.PassWord;
                    WorkContext.Instance.ContextSettings["OLMachineID"] = this.onlineAccount.CurrentMachineAuth;

                    StoreUserInformation();

                    // A failed license-key update is only logged. Account creation still counts as
                    // successful.
                    if (!this.onlineAccountManager.UpdateLicenseKey(new OLAccountSettings
                    {
                        servicetag = computerDataCollector.GetServiceTag(),
                        licensekey = computerDataCollector.GetKey1()
                    }))
                    {
                        UILoger.Log("Upadate license key has failed ! ", LogLevelEnum.ERROR);
                    }

                    // Refreshes the account from the server to recover the member token that
                    // creation left empty, then stores it as UserID if present.
                    if (refreshCloudAccount)
                    {
                        this.onlineAccountManager.RefreshCurrentAccountInfoExtended(false);

                        UILoger.Log("      Purchase ID     " + this.onlineAccountManager.CurrentAccount.PurchaseId, LogLevelEnum.ERROR);
                        UILoger.Log("      Subscription ID " + this.onlineAccountManager.CurrentAccount.SubscriptionId, LogLevelEnum.ERROR);
                        if (string.IsNullOrWhiteSpace(this.onlineAccountManager.CurrentAccount.MemberAuth))
                        {
                            UILoger.Log("Member Authentication is empty", LogLevelEnum.ERROR);
                        }
                        else
                        {
                            RegistryHelper.WriteInRegistryDataSafe("UserID", this.onlineAccountManager.CurrentAccount.MemberAuth);
                        }
                    }

                    WriteLogCloudHandler.AddCloudCdpActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_074"), true, false);

                    RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", Boolean.TrueString);
                    PulseXmlManager.GetInstance().PulseInfo.IsCloudCdpActivated = true;

                    // Recomputes the protection index now that cloud backup is on, then copies the
                    // same value into pulse and dashboard data before both are saved.
                    DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();

                    PulseXmlManager.GetInstance().PulseInfo.ProtectionIndex =
                                DsProtectionIndex.ProtectionIndex.GetInstance().Index;

                    DashBoardInfo dashBoardInfo = DashBoardInfoHandler.GetDashBoardInfo();
                    dashBoardInfo.ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;
                    DashBoardInfoHandler.SaveDashBoardInfo(dashBoardInfo);

                    PulseXmlManager.GetInstance().SavePulseInfo();

                    cloudProfileInformation.CloudBackupEnabled = true;
                    CloudProfileManagement.SaveProfileInfo(cloudProfileInformation);

                    // UI work goes back to the popup's dispatcher. This second protection-index
                    // message is sent after the index was recomputed above.
                    this.MainDispatcher.BeginInvoke((Action)(() =>
                    {

                        UILoger.Log("Sending Protection Index Change Notification");

                        PipeClient.sendMsg(ToasterMessageEnum.ProtectionIndexChange.ToString());

                        NotificationManager.Instance.AddNotif(NotificationType.CloudCreationSuccess);

                        this.SuccessMsg = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_069");
                        this.CancelIsAllowed = false;
                        this.FormIsEnable = false;
                        this.SaveIsAllowed = false;

                        this.ProcessCreationAccountInfos[0].Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_110");
                        this.ProcessCreationAccountInfos[0].State = ProcessControlState.None;

                        // Switches the main window to backup in cloud mode and opens its CDP
                        // content sub-view before this popup closes.
                        BackupMainViewModel vm = new BackupMainViewModel(Features.Cloud);
                        BackupMainView view = new BackupMainView { VM = vm };
                        ViewBase.ChangeMainView(view, false);

                        CloudBackupMainView cloudView = new CloudBackupMainView { VM = new Implementation.Backup.CloudBackup.CloudBackupMainViewModel() };
                        var viewModel = new WeldeVia.Implementation.Backup.CloudBackup.CDP.CloudBackupCDPContentViewModel(cloudView);
                        var subView = new STUIViews.Backup.CloudBackup.CDP.CloudBackupCDPContentView { VM = viewModel };
                        ViewBase.ChangeSubView(
                            subView, true);

                        this.OnRequestClose(null);
                    }));
                }
                else
                {
                    // The process row is reset on the UI thread, while the error text and enable
                    // flags are set directly from this worker thread.
                    this.MainDispatcher.BeginInvoke((Action)(() =>
                    {
                        this.ProcessCreationAccountInfos[0].State = ProcessControlState.None;
                        this.ProcessCreationAccountInfos[0].Description = string.Empty;
                    }));

                    UILoger.Log("Cloud profile information could not be loaded !", LogLevelEnum.ERROR);
                    this.ErrorMsg = GenericTranslateManager.GetInstance().getValueByKey(errormessage);
                    this.CallResetState(true);
                }
            }
            else
            {
                this.MainDispatcher.BeginInvoke((Action)(() =>
                {
                    this.ProcessCreationAccountInfos[0].State = ProcessControlState.None;
                    this.ProcessCreationAccountInfos[0].Description = string.Empty;
                }));
                
                UILoger.Log("Cloud creation has failed !", LogLevelEnum.ERROR);
                this.ErrorMsg = GenericTranslateManager.GetInstance().getValueByKey(errormessage);
                this.CallResetState(true);
            }
        }

        /// <summary>
        /// Re-enables cancel and save after a failed attempt, whether or not the form is valid.
        /// enableForm decides whether the fields become editable again.
        /// </summary>
        private void CallResetState(bool enableForm)
        {
            this.CancelIsAllowed = true;
            this.SaveIsAllowed = true;
            this.FormIsEnable = enableForm;
        }

        /// <summary>
        /// Trims the name in place and starts a server check only when online and when the trimmed
        /// name differs from the last name sent. If offline, nothing happens and canCreateAccount
        /// keeps its previous value.
        /// </summary>
        private void TestUserName(object o)
        {
            if (!string.IsNullOrEmpty(this.UserName))
            {
                this.UserName = this.UserName.Trim();
                this.OnPropertyChanged("UserName");

                if (this.networkStatus.OnlineNetWorkIsAvaible)
                {
                    if (this.currentUsernameCheck != this.UserName)
                    {
                        this.currentUsernameCheck = this.UserName;
                        var backgroundWorker = new BackgroundWorker
                        {
                            WorkerSupportsCancellation = true
                        };
                        backgroundWorker.DoWork +=
                        this.BgTestUserNameDoWork;
                        backgroundWorker.RunWorkerCompleted +=
                        this.BgTestUserNameRunWorkerCompleted;
                        // The BackgroundWorker raises RunWorkerCompleted on the synchronization
                        // context of the thread that called RunWorkerAsync, here normally the UI
                        // thread.
                        backgroundWorker.RunWorkerAsync(o);

                        this.TestUserVisibleProgress = true;
                        this.TestUserNameProcessInfos[0].State = ProcessControlState.Running;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread and reads UserName at that moment. An exception here reaches the
        /// completed handler as e.Error.
        /// </summary>
        private void BgTestUserNameDoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = this.onlineAccountManager.CanCreateUser(this.UserName);
        }

        /// <summary>
        /// Records the check outcome in canCreateAccount and userNameCheckedErrorMessage. It then
        /// raises the UserName change so the validation indexer shows the new message, and
        /// revalidates the form.
        /// </summary>
        private void BgTestUserNameRunWorkerCompleted(
        object sender,
        RunWorkerCompletedEventArgs e)
        {
            this.isUserNameChecked = true;

            if (e.Error != null)
            {
                this.TestUserNameProcessInfos[0].State = ProcessControlState.None;
                // The literal text is passed as the translation key.
                this.userNameCheckedErrorMessage = GenericTranslateManager.GetInstance().getValueByKey("An error occured");
                this.canCreateAccount = false;
            }
            else
            {
                // A result that is not a bool leaves canCreateAccount and the message unchanged.
                if (e.Result != null && e.Result is bool)
                {
                    if ((bool)e.Result)
                    {
                        this.TestUserNameProcessInfos[0].State = ProcessControlState.Finished;
                        this.TestUserNameProcessInfos[0].Description = string.Empty;
                        this.canCreateAccount = true;
                        this.userNameCheckedErrorMessage = string.Empty;
                    }
                    else
                    {
                        this.TestUserNameProcessInfos[0].State = ProcessControlState.None;
                        this.userNameCheckedErrorMessage = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_118");
                        this.canCreateAccount = false;
                    }
                }
            }

            this.OnPropertyChanged("UserName");
            this.ValideForms(null);
        }
        /// <summary>
        /// Two-stage check. ShowTrialPopup must return true for the brand's application id and
        /// service tag, and then the availability service must answer IsSuccess. Any exception in
        /// either stage yields false.
        /// </summary>
        public static bool IsFreeCloudAvailable(string key1)
        {
            Brand stupidBrand = System.Configuration.ConfigurationManager.AppSettings["alienRespawn"] == "1"
                                    ? Brand.Cyberel
                                    : Brand.Torritix;
            STUICore.Core.ComputerDataCollector computerDataCollectorPanel = new STUICore.Core.ComputerDataCollector();
            STUICore.Logging.UILoger.Log("Getting Informaton About Cloud Trial");
            bool showTrialPopup = false;
            try
            {
                showTrialPopup = STOLIndexManagement.OLAccountManager.ShowTrialPopup((stupidBrand == Brand.Torritix) ? 9400 : 9401, computerDataCollectorPanel.GetServiceTag());
            }
            catch (Exception e)
            {
                STUICore.Logging.UILoger.Log(string.Format("Error while calling ShowTrialPopup: {0}", e.Message));
            }
            STUICore.Logging.UILoger.Log(string.Format("showTrialPopup: {0}", showTrialPopup));
            if (showTrialPopup == false)
            {
                return false;
            }
            try
            {
                // Platforms other than X86 and X64 are sent as Architecture.None.
                STUICore.UpdateService.Architecture tmparch = STUICore.UpdateService.Architecture.None;
                STUICore.Core.SyrevanServiceHelper.Platform currentPlatform = STUICore.Core.SyrevanServiceHelper.GetPlatform();
                if (currentPlatform == STUICore.Core.SyrevanServiceHelper.Platform.X86)
                {
                    tmparch = STUICore.UpdateService.Architecture.x86;
                }
                else if (currentPlatform == STUICore.Core.SyrevanServiceHelper.Platform.X64)
                {
                    tmparch = STUICore.UpdateService.Architecture.x64;
                }
                WeldeVia.CloudAccountManagementService.CloudAccountManagementClient proxy = new WeldeVia.CloudAccountManagementService.CloudAccountManagementClient();
                WeldeVia.CloudAccountManagementService.FreeCloudServiceResponse response =
                proxy.GetFreeTrialAvailabilityInformation(computerDataCollectorPanel.GetServiceTag(),
                                                          key1,
                                                          computerDataCollectorPanel.GetSoftwareRevisionInReleaseXml(),
                                                          stupidBrand,
                                                          computerDataCollectorPanel.GetLineOfBusiness().ToString(),
                                                          computerDataCollectorPanel.GetSystemModel(),
                                                          tmparch,
                                                          STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded(),
                                                          GenericTranslateManager.GetInstance().BaseLanguage);


                return response.IsSuccess;
            }
            catch (Exception e)
            {
                STUICore.Logging.UILoger.Log(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Shows the popup with the reminder option visible.
        /// </summary>
        public static void DisplayFreeCloudPopup(string key1)
        {
            DisplayFreeCloudPopup(key1, true);
        }
        /// <summary>
        /// Queries trial availability and logs the response. Only when IsSuccess is true does it
        /// open the popup. The proxy is created before the try, so only the service call and
        /// logging are covered by the catch.
        /// </summary>
        public static void DisplayFreeCloudPopup(string key1, bool showRemind)
        {
            Brand stupidBrand = ConfigurationManager.AppSettings["alienRespawn"] == "1"
                                  ? Brand.Cyberel
                                  : Brand.Torritix;
            STUICore.Core.ComputerDataCollector computerDataCollectorPanel = new STUICore.Core.ComputerDataCollector();
            WeldeVia.CloudAccountManagementService.CloudAccountManagementClient proxy = new WeldeVia.CloudAccountManagementService.CloudAccountManagementClient();

            STUICore.Core.SyrevanServiceHelper.Platform currentPlatform = STUICore.Core.SyrevanServiceHelper.GetPlatform();
            STUICore.UpdateService.Architecture tmparch = STUICore.UpdateService.Architecture.None;
            
            if (currentPlatform == STUICore.Core.SyrevanServiceHelper.Platform.X86)
            {
                tmparch = STUICore.UpdateService.Architecture.x86;
            }
            else if (currentPlatform == STUICore.Core.SyrevanServiceHelper.Platform.X64)
            {
                tmparch = STUICore.UpdateService.Architecture.x64;
            }

            try
            {
                UILoger.Log("UpgradeHandler.IsSystemUpgraded(): " + STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded());
                WeldeVia.CloudAccountManagementService.FreeCloudServiceResponse freeCloudResponse =
                    proxy.GetFreeTrialAvailabilityInformation(computerDataCollectorPanel.GetServiceTag(),
                                                              key1,
                                                              computerDataCollectorPanel.GetSoftwareRevisionInReleaseXml(),
                                                              stupidBrand,
                                                              computerDataCollectorPanel.GetLineOfBusiness().ToString(),
                                                              computerDataCollectorPanel.GetSystemModel(),
                                                              tmparch,
                                                              STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded(),
                                                              GenericTranslateManager.GetInstance().BaseLanguage);

                UILoger.Log("Trial Information ");
                UILoger.Log(string.Format("Free trial available: {0}({1})", freeCloudResponse.IsSuccess, freeCloudResponse.Message));
                UILoger.Log(string.Format("Free trial type: {0}", freeCloudResponse.IsPosEntitled));
                UILoger.Log("   Storage Size " + freeCloudResponse.StorageSize.ToString(CultureInfo.InvariantCulture));
                UILoger.Log("   Duration     " + freeCloudResponse.Duration.ToString(CultureInfo.InvariantCulture));
                UILoger.Log("   Country     " + freeCloudResponse.Country);

                if (freeCloudResponse.IsSuccess)
                {
                    // Window creation happens on the application's UI thread at ContextIdle
                    // priority, so this method returns before the dialog is shown.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                       {
                                           FreeCloudPremiumPopup popup = new FreeCloudPremiumPopup();

                                           // The system-upgraded flag is passed as isPremium, so
                                           // an upgraded system gets IsBasic false and
                                           // IsPosEntitled true.
                                           AccountOfferPopup accountOfferPopup = new AccountOfferPopup(
                                               freeCloudResponse.StorageSize,
                                               freeCloudResponse.Duration,
                                               freeCloudResponse.Country,
                                               freeCloudResponse.IsPosEntitled,
                                               STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded(),
                                               popup);
                                           // Set after construction because the constructor always
                                           // sets ShowRemind to true.
                                           accountOfferPopup.ShowRemind = showRemind;
                                           popup.VM = accountOfferPopup;
                                           popup.ShowInTaskbar = false;
                                           popup.Topmost = true;
                                           // Activates the topmost modal popup on both
                                           // initialization and activation to bring it to the
                                           // front.
                                           popup.Initialized += (sender, args) => { popup.Activate(); };
                                           popup.Activated += (sender, args) => { popup.Activate(); };

                                           // ShowDialog blocks inside this dispatcher callback
                                           // until the popup closes.
                                           popup.ShowDialog();
                                       }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            }
            catch (Exception e)
            {
                STUICore.Logging.UILoger.Log(string.Format("Error while calling GetFreeTrialAvailabilityInformation: {0}", e.Message));
            }
        }
    }
}
