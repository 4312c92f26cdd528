namespace WeldeVia.Implementation.Backup.CloudBackup.UserAccount
{
    #region Using Directives

    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.ComponentModel;
    using global::System.Linq;
    using global::System.Net;
    using global::System.ServiceModel;
    using global::System.Windows.Controls;
    using global::System.Windows.Input;
    using STCommonData.Context;
    using STOLIndexManagement;
    using STUICore.Backup.Cloud;
    using STUICore.Core;
    using STUICore.Logging;
    using STUIMvvmCommon;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using ViewBase = STUIMvvmCommon.View.ViewBase;
    using STUIMvvmCommon.ViewModel;
    using STUIViews.Backup.CloudBackup;
    using STUIViews.Backup.CloudBackup.UserAccount;
    using TranslateFrmk;

    #endregion

    /// <summary>
    /// This class is the view model of the cloud backup user account settings view
    /// </summary>
    public class CloudBackupUserAccountSettingsViewModel : ViewModelBase
    {
        #region Fields

        private readonly CloudBackupUserAccountSettingsView cloudBackupUserAccountSettingsView;

        private Dictionary<int, CloudBackupCPUAllocation> cloudCpuAllocationList;

        private bool visibleProgress;

        private bool canTestProxy;

        private bool canValidatePage;

        #endregion

        #region Constructor

        /// <summary>
        /// initialize a new instance of the <see cref="CloudBackupUserAccountSettingsViewModel"/> 
        /// view model.
        /// </summary>
        /// <param name="caller"> our main view caller. </param>
        public CloudBackupUserAccountSettingsViewModel(CloudBackupUserAccountSettingsView caller)
        {
            // This view is kept so that Init can push the proxy password into it and Validate can
            // read it back.
            this.cloudBackupUserAccountSettingsView = caller;
            this.InitCommand();
            this.Init();
            // Must follow Init, because it reads CurrentCloudProfileInfo. It also overrides the
            // CanTestProxy and CanValidatePage defaults set in Init.
            this.ValidateProxyForms(null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Validate Command
        /// </summary>
        public ICommand ValidateCommand { get; private set; }

        /// <summary>
        /// Gets or sets the Cancel Command
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets or sets the TestProxy Command
        /// </summary>
        public ICommand TestProxyCommand { get; private set; }

        /// <summary>
        /// Gets or sets the AddExtension Command
        /// </summary>
        public ICommand AddExtensionCommand { get; private set; }

        /// <summary>
        /// Gets or sets the RemoveExtension Command
        /// </summary>
        public ICommand RemoveExtensionCommand { get; private set; }

        /// <summary>
        /// Gets or sets the ValidateProxyForms Command
        /// </summary>
        public ICommand ValidateProxyFormsCommand { get; private set; }

        /// <summary>
        /// Gets or sets the CloudCPUAllocationList
        /// </summary>
        public Dictionary<int, CloudBackupCPUAllocation> CloudCPUAllocationList
        {
            get
            {
                return this.cloudCpuAllocationList;
            }

            set
            {
                this.cloudCpuAllocationList = value;
                this.OnPropertyChanged("CloudCPUAllocationList");
            }
        }

        /// <summary>
        /// Gets or sets the Cloud Profile Infomation.
        /// </summary>
        public CloudProfileInfo CurrentCloudProfileInfo { get; private set; }

        /// <summary>
        /// Gets or sets the Cloud Exlusion Profile Infomation.
        /// </summary>
        public CLoudExcludeInfo CurrentExcludeProfileInfo { get; private set; }

        /// <summary>
        /// Gets or sets the ProcessInfos
        /// </summary>
        public ObservableCollection<ProcessInfo> ProcessInfos { get; set; }

        /// <summary>
        /// Gets or sets the TemporaryExtension
        /// </summary>
        public string TemporaryExtension { get; set; }

        /// <summary>
        /// Gets or sets the property BEnableBrowser
        /// Is internet explorer is enable for cloud authentication?
        /// </summary>
        public bool BEnableBrowser
        {
            get
            {
                // Only the exact string "1" counts as enabled. Null or any other value reads as
                // false.
                return string.Compare(this.CurrentCloudProfileInfo.EnableBrowser, "1") == 0;
            }

            set
            {
                this.CurrentCloudProfileInfo.EnableBrowser = (value) ? "1" : "0";
                this.OnPropertyChanged("bEnableBrowser");
            }
        }

        /// <summary>
        /// Gets or sets the IntCloudCPUAllocation value
        /// </summary>
        public int IntCloudCPUAllocation
        {
            get
            {
                // When the profile's allocation matches no entry, the slider shows 25, the
                // minimum.
                int result = 25;
                foreach (KeyValuePair<int, CloudBackupCPUAllocation> kvp in this.CloudCPUAllocationList)
                {
                    if (kvp.Value == this.CurrentCloudProfileInfo.CloudCPUAllocation)
                    {
                        result = kvp.Key;
                        break;
                    }
                }

                return result;
            }

            set
            {
                CloudBackupCPUAllocation val = CloudBackupCPUAllocation.Low;
                // A value that is not a key falls back to Low. For example, 60 gives Low, not
                // Medium.
                this.CurrentCloudProfileInfo.CloudCPUAllocation =
                    this.CloudCPUAllocationList.TryGetValue(value, out val) ? val : CloudBackupCPUAllocation.Low;
                this.OnPropertyChanged("IntCloudCPUAllocation");
            }
        }

        /// <summary>
        /// Gets the Maximum Backup CPU Allocation.
        /// </summary>
        public int MaximumBackupCPUAllocation
        {
            get { return 100; }
        }

        /// <summary>
        /// Gets the Minimum Backup CPU Allocation
        /// </summary>
        public int MinBackupCPUAllocation
        {
            get { return 25; }
        }

        /// <summary>
        /// Gets the Frequency Step that is the step of the speed backup component.
        /// </summary>
        public int FrequencyStep
        {
            get { return 25; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether VisibleProgress
        /// </summary>
        public bool VisibleProgress
        {
            get
            {
                return this.visibleProgress;
            }

            set
            {
                if (value != this.visibleProgress)
                {
                    this.visibleProgress = value;
                    this.OnPropertyChanged("VisibleProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether CanTestProxy
        /// </summary>
        public bool CanTestProxy
        {
            get
            {
                return this.canTestProxy;
            }

            set
            {
                if (value != this.canTestProxy)
                {
                    this.canTestProxy = value;
                    this.OnPropertyChanged("CanTestProxy");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether CanValidatePage
        /// </summary>
        public bool CanValidatePage
        {
            get
            {
                return this.canValidatePage;
            }

            set
            {
                if (value != this.canValidatePage)
                {
                    this.canValidatePage = value;
                    this.OnPropertyChanged("CanValidatePage");
                }
            }
        }

        #endregion

        #region Can Action's

        /// <summary>
        /// Method which return if the TestProxy method be called.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        /// <returns> if the method be called. </returns>
        private static bool OnCanTestProxy(object o)
        {
            return true;
        }

        /// <summary>
        /// Method which return if the AddExtension method be called.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        /// <returns> if the method be called. </returns>
        private static bool OnCanAddExtension(object o)
        {
            return true;
        }

        /// <summary>
        /// Method which return if the RemoveExtension method be called.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        /// <returns> if the method be called. </returns>
        private static bool OnCanRemoveExtension(object o)
        {
            return true;
        }

        #endregion

        #region Action's

        /// <summary>
        /// This method quit the settings view and go back to our cloud backup 
        /// main view.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        private static void Cancel(object o)
        {
            // Nothing is saved. The cloned profile is discarded, and the main view gets a fresh
            // view model.
            CloudBackupMainView newView = new CloudBackupMainView();
            newView.VM = new CloudBackupMainViewModel();
            ViewBase.ChangeSubView(newView, true);
        }

        #endregion

        #region Methods & Commands

        /// <summary>
        /// Method which return if the Validate action be called.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        /// <returns> True : Validate action can be called, False : otherwise. </returns>
        private static bool OnCanValidate(object o)
        {
            return true;
        }

        /// <summary>
        /// Method which return if the Cancel action be called.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        /// <returns> True : Cancel action can be called, False : otherwise. </returns>
        private static bool OnCanCancel(object o)
        {
            return true;
        }

        /// <summary>
        /// Method to initialize our method of the view model
        /// </summary>
        private void InitCommand()
        {
            this.ValidateCommand = new DelegateCommand<object>(this.Validate, OnCanValidate);
            this.CancelCommand = new DelegateCommand<object>(Cancel, OnCanCancel);
            this.TestProxyCommand = new DelegateCommand<object>(this.TestProxy, OnCanTestProxy);
            this.AddExtensionCommand = new DelegateCommand<object>(this.AddExtension, OnCanAddExtension);
            this.RemoveExtensionCommand = new DelegateCommand<object>(this.RemoveExtension, OnCanRemoveExtension);
            this.ValidateProxyFormsCommand = new DelegateCommand<object>(this.ValidateProxyForms);
        }

        /// <summary>
        /// Init method.
        /// Load Profile Information.
        /// </summary>
        private void Init()
        {            
            this.CanValidatePage = true;
            this.CanTestProxy = false;

            // The view edits the object returned by Clone(). Validate hands it back through
            // UpdateProfileInfo and SaveProfileInfo. The as-cast yields null if Clone returns
            // another type, which the null checks below allow for.
            this.CurrentCloudProfileInfo = CloudProfileManagement.LoadProfileInfo().Clone() as CloudProfileInfo;

            // if proxy host is empty set by default the browser proxy
            this.UpdateDefaultProxySettings();         

            // UpdateDefaultProxySettings has already run, so a system proxy found there wins over
            // OLProxyAddress/OLProxyPort. These fallbacks only fill fields that are still empty.
            // Swapping the order would let the context settings win.
            if ((this.CurrentCloudProfileInfo != null) &&
                 this.CurrentCloudProfileInfo.bUseProxy)
            {
                CloudProfileManagement.LoadCloudInformation();

                // The password goes to the view, not the profile. A null ProxyUserPwd falls back
                // to the context value, but unlike the fields below, an empty one does not.
                this.cloudBackupUserAccountSettingsView.UserCredInSecurePassword =
                    (this.CurrentCloudProfileInfo.ProxyUserPwd != null) ?
                                 CloudProfileManagement.ConvertToUnsecureString(this.CurrentCloudProfileInfo.ProxyUserPwd) :
                                 WorkContext.Instance.ContextSettings["OLProxyPwd"];

                this.CurrentCloudProfileInfo.ProxyUserLogin = 
                    (!string.IsNullOrEmpty(this.CurrentCloudProfileInfo.ProxyUserLogin)) ?
                                  this.CurrentCloudProfileInfo.ProxyUserLogin :
                                  WorkContext.Instance.ContextSettings["OLProxyLogin"];
                
                this.CurrentCloudProfileInfo.ProxyHost =
                    (!string.IsNullOrEmpty(this.CurrentCloudProfileInfo.ProxyHost)) ?
                                  this.CurrentCloudProfileInfo.ProxyHost :
                                  WorkContext.Instance.ContextSettings["OLProxyAddress"];

                this.CurrentCloudProfileInfo.ProxyPort =
                    (!string.IsNullOrEmpty(this.CurrentCloudProfileInfo.ProxyPort)) ?
                                  this.CurrentCloudProfileInfo.ProxyPort :
                                  WorkContext.Instance.ContextSettings["OLProxyPort"];
            }
           
            this.CurrentExcludeProfileInfo = CLoudExcludeInfo.GetExcludeInfo();

            // Keys run from 25 to 100 in steps of 25, matching MinBackupCPUAllocation,
            // MaximumBackupCPUAllocation and FrequencyStep. The slider value must be one of these
            // keys to map exactly.
            this.CloudCPUAllocationList = new Dictionary<int, CloudBackupCPUAllocation>()
                                          {
                                              { 25, CloudBackupCPUAllocation.Low },
                                              { 50, CloudBackupCPUAllocation.Medium },
                                              { 75, CloudBackupCPUAllocation.High },
                                              { 100, CloudBackupCPUAllocation.Higher }
                                          };

            // Exactly one entry. TestProxy and the completion handler address it as
            // ProcessInfos[0].
            this.ProcessInfos = new ObservableCollection<ProcessInfo>()
                                {
                                    new ProcessInfo()
                                    {
                                      Description = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_042"),
                                      State = ProcessControlState.Disable
                                    }
                                };
        }

        /// <summary>
        /// Update the default proxy settings
        /// </summary>
        private void UpdateDefaultProxySettings()
        {
            try
            {
                // Only runs when both host and port are empty. A profile with just one of them set
                // keeps it, and the other is filled later in Init from the context settings.
                if ((this.CurrentCloudProfileInfo != null) &&
                    string.IsNullOrEmpty(this.CurrentCloudProfileInfo.ProxyHost) &&
                    string.IsNullOrEmpty(this.CurrentCloudProfileInfo.ProxyPort))
                {
                    UILoger.Log("Set Default Proxy Value !");
                    var webProxy = WebRequest.GetSystemWebProxy();
                    // GetSystemWebProxy's result is read through its non-public "webProxy" field
                    // by reflection. If the field is absent, the value is not a WebProxy, or it
                    // has no Address, the profile stays untouched. Any exception is logged and
                    // swallowed, so Init carries on.
                    var fieldInfo = webProxy.GetType().GetField(
                        "webProxy", 
                        global::System.Reflection.BindingFlags.NonPublic | 
                        global::System.Reflection.BindingFlags.Instance | 
                        global::System.Reflection.BindingFlags.Public);
                    
                    if (fieldInfo != null)
                    {
                        WebProxy wp = fieldInfo.GetValue(webProxy) as WebProxy;
                        if ((wp != null) && (wp.Address != null))
                        {
                            this.CurrentCloudProfileInfo.ProxyHost = wp.Address.Host;
                            this.CurrentCloudProfileInfo.ProxyPort = wp.Address.Port.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            catch (Exception ex)
            {        
                UILoger.Log("Unable to Update Default Proxy Settings " + ex.Message, LogLevelEnum.Error);
            }
        }

        /// <summary>
        /// Test the current proxy setting background method
        /// </summary>
        /// <param name="o"> object send by button </param>
        private void TestProxy(object o)
        {
            // Start background worker for the test proxy
            BackgroundWorker bgTestProxy = new BackgroundWorker();
            bgTestProxy.WorkerSupportsCancellation = true;
            bgTestProxy.DoWork += this.BgtestProxyDoWork;
            bgTestProxy.RunWorkerCompleted += this.BgtestProxyRunWorkerCompleted;
            // The command parameter is passed on as e.Argument. DoWork reads a password from it
            // only when it is a PasswordBox.
            bgTestProxy.RunWorkerAsync(o);
            this.VisibleProgress = true;
            // Relies on ProcessInfos holding at least the single entry created in Init.
            this.ProcessInfos[0].State = ProcessControlState.InProgress;
        }

        private void ValidateProxyForms(object o)
        {
            if (this.CurrentCloudProfileInfo != null)
            {
                uint port;
                // A failed parse leaves port at 0, so an empty, non-numeric or negative port
                // disables the test, just like "0".
                uint.TryParse(this.CurrentCloudProfileInfo.ProxyPort, out port);
                this.CanTestProxy = (!string.IsNullOrWhiteSpace(this.CurrentCloudProfileInfo.ProxyHost) && (port != 0));
                // While a proxy is in use, the page stays blocked until a test succeeds. Only the
                // completion handler sets CanValidatePage back to true.
                this.CanValidatePage = !this.CurrentCloudProfileInfo.bUseProxy;
            }
        }

        /// <summary>
        /// BgTestProxy RunWorkerCompleted callback
        /// </summary>
        /// <param name="sender"> object which send the event. </param>
        /// <param name="e"> RunWorkerCompletedEventArgs </param>
        private void BgtestProxyRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string message = string.Empty;
            // If the result is not a bool, the state and CanValidatePage are left as they were.
            if (e.Error != null)
            {
                this.ProcessInfos[0].State = ProcessControlState.Disable;
                message = "IDS_ERR_019";
                this.CanValidatePage = false;
            }            
            else
            {
                if ((e.Result != null) && (e.Result is bool))
                {
                    if ((bool)e.Result)
                    {
                        this.ProcessInfos[0].State = ProcessControlState.Done;
                        message = "IDS_OCDP_140";
                        this.CanValidatePage = true;
                    }
                    else
                    {
                        this.ProcessInfos[0].State = ProcessControlState.Disable;
                        message = "IDS_OCDP_141";
                        this.CanValidatePage = false;
                    }                    
                }
            }

            ViewModelFactory.ShowMessageBox(
                    GenericTranslateManager.Instance.getValueByKey(message),
                    MessageBoxButton.OK,
                    null);
        }

        /// <summary>
        /// BgTestProxy DoWork callback
        /// </summary>
        /// <param name="sender"> object which send the event. </param>
        /// <param name="e"> DoWorkEventArgs </param>
        private void BgtestProxyDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                PasswordBox passwordBox = e.Argument as PasswordBox;
                if ((passwordBox != null) &&
                     passwordBox.SecurePassword != null)
                {
                    // The copy gives the profile its own SecureString, separate from the
                    // control's.
                    this.CurrentCloudProfileInfo.ProxyUserPwd = passwordBox.SecurePassword.Copy();
                }

                bool result = false;                
                OLBackupServiceManager proxyClient = new OLBackupServiceManager();
                uint port;
                uint.TryParse(this.CurrentCloudProfileInfo.ProxyPort, out port);

                // occurs only when we press test Proxy without changing anything
                if (this.CurrentCloudProfileInfo.ProxyUserLogin == null)
                {
                    this.CurrentCloudProfileInfo.ProxyUserLogin = string.Empty;
                }

                // The server URL is always checked on port 443, whatever proxy port is entered.
                if (proxyClient.CheckProxySettings(
                    this.CurrentCloudProfileInfo.ProxyHost, 
                    port, 
                    this.CurrentCloudProfileInfo.ProxyUserLogin,
                    CloudProfileManagement.ConvertToUnsecureString(this.CurrentCloudProfileInfo.ProxyUserPwd), WorkContext.Instance.ContextSettings["OLServerURL"], 443))
                {
                    result = true;
                }

                e.Result = result;
            }
            catch (Exception ex)
            {
                // Every failure, including one in reading the password, ends as a false result
                // rather than as e.Error.
                UILoger.Log("Unable to check proxy " + ex.Message, LogLevelEnum.Error);
                e.Result = false;
            }
        }
    
        /// <summary>
        /// Remove the current selected extension
        /// </summary>
        /// <param name="o"> parameter </param>
        private void RemoveExtension(object o)
        {
            string extension = o as string;
            if (!string.IsNullOrEmpty(extension))
            {
                // Remove drops only the first matching entry.
                this.CurrentExcludeProfileInfo.ListExcludedExtensions.Remove(extension);
                this.CurrentExcludeProfileInfo.ListExcludedExtensions = 
                    this.CurrentExcludeProfileInfo.ListExcludedExtensions.AsParallel().OrderBy(x => x).ToList();                
            }
        }

        /// <summary>
        /// Add the new extension selected
        /// </summary>
        /// <param name="o"> parameter </param>
        private void AddExtension(object o)
        {
            if (!string.IsNullOrEmpty(this.TemporaryExtension))
            {
                // Remove all dots from the new extension string
                string strTemp = this.TemporaryExtension.Replace(".", string.Empty);

                // check if the new extension is not empty
                if (!string.IsNullOrEmpty(strTemp))
                {
                    // check if the new extension is already exist in the list
                    string strExistingExtension =
                        this.CurrentExcludeProfileInfo.ListExcludedExtensions.Where(x => x == strTemp).FirstOrDefault();
                    
                    // If the extension not in the list we add it to the list
                    if (string.IsNullOrEmpty(strExistingExtension))
                    {
                       this.CurrentExcludeProfileInfo.ListExcludedExtensions.Add(strTemp);
                       // The list is replaced with a newly sorted instance, so it stays in
                       // alphabetical order after each change.
                       this.CurrentExcludeProfileInfo.ListExcludedExtensions = 
                           this.CurrentExcludeProfileInfo.ListExcludedExtensions.AsParallel().OrderBy(x => x).ToList();
                    }
                }
            }

            // The input is cleared even when the extension was rejected. The change is raised by
            // hand because TemporaryExtension is an auto-property.
            this.TemporaryExtension = string.Empty;
            this.OnPropertyChanged("TemporaryExtension");
        }

        /// <summary>
        /// Validate action of validation page.
        /// </summary>
        /// <param name="o"> Parameter of the method. </param>
        private void Validate(object o)
        {
            // we save the settings and return to the main view
            this.CurrentCloudProfileInfo.ProxyUserPwd = cloudBackupUserAccountSettingsView.UserProxyCredSecurePassword.Copy();
            // The password must be copied from the view first, so that both updates and the saved
            // profile include it.
            CloudProfileManagement.UpdateProfileInfo(this.CurrentCloudProfileInfo);
            this.CurrentExcludeProfileInfo.SaveInfo(this.CurrentCloudProfileInfo);

            // The UseProxy flag is written every time. The proxy details are only remembered when
            // the proxy is in use.
            STUICore.Core.RegistryHelper.WriteInRegistryDataSafe("UseProxy", CurrentCloudProfileInfo.UseProxy);
            if (this.CurrentCloudProfileInfo.bUseProxy)
            {
                this.RememberProxyMe();
            }

            CloudProfileManagement.SaveProfileInfo(this.CurrentCloudProfileInfo);
            CloudBackupMainView newView = new CloudBackupMainView();
            newView.VM = new CloudBackupMainViewModel();
            // Navigation happens only after every save step has returned. If one of them throws,
            // the settings view stays open.
            ViewBase.ChangeSubView(newView, true);
        }

        /// <summary>
        /// Save the current proxy settings in our registry
        /// </summary>
        private void RememberProxyMe()
        {
            RegistryHelper.WriteInRegistryDataSafe("ProxyAddress", this.CurrentCloudProfileInfo.ProxyHost);            
            RegistryHelper.WriteInRegistryDataSafe("ProxyPort", this.CurrentCloudProfileInfo.ProxyPort);                        
            // The layout is: fixed marker, login, separator, password, fixed marker. Anything that
            // reads RememberProxyID must split on these same strings.
            string InfoToRemember = "%$!>Kin3t1k<%$!" + this.CurrentCloudProfileInfo.ProxyUserLogin + "%$!%" +
                CloudProfileManagement.ConvertToUnsecureString(this.CurrentCloudProfileInfo.ProxyUserPwd) + "%$!>Kin3t1k<%$!";

            // The combined text is copied one character at a time into a SecureString for
            // WriteSecureInRegistryDataSafe. The finally block disposes it even when the write
            // throws.
            global::System.Security.SecureString secureName = new global::System.Security.SecureString();
            try
            {
                foreach (char ch in InfoToRemember)
                {
                    secureName.AppendChar(ch);
                }

                RegistryHelper.WriteSecureInRegistryDataSafe("RememberProxyID", secureName);
            }
            finally
            {
                ((IDisposable)secureName).Dispose();
            }

            // These context values are the ones Init falls back on when the profile has no proxy
            // login, password, host or port.
            WorkContext.Instance.ContextSettings["OLUseProxy"] = "1";
            WorkContext.Instance.ContextSettings["OLProxyLogin"] = this.CurrentCloudProfileInfo.ProxyUserLogin;
            WorkContext.Instance.ContextSettings["OLProxyPwd"] = CloudProfileManagement.ConvertToUnsecureString(this.CurrentCloudProfileInfo.ProxyUserPwd);
            WorkContext.Instance.ContextSettings["OLProxyAddress"] = this.CurrentCloudProfileInfo.ProxyHost;
            WorkContext.Instance.ContextSettings["OLProxyPort"] = this.CurrentCloudProfileInfo.ProxyPort;
        }

        #endregion
    }
}
