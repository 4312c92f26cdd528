/*
 * Edits the proxy host, port and user login used by the cloud backup, and can test them against
 * the backup server before saving. The constructor seeds its fields from the shared
 * SettingsDataViewModel, turning the stored SecureString login into plain text for editing. The
 * password is not a property here; it is read from the Proxy view's ProxyUserPassword when testing
 * or saving. Validate writes the values back to the shared settings and saves them, while Cancel
 * drops them; both end by showing a new cloud backup main view.
 */
namespace WeldeVia.Implementation.Backup.CloudBackup
{
    using STCommonData.GenericPatterns;
    using STOLIndexManagement;
    using STUICore.Logging;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Backup.CloudBackup;
    using global::System;
    using global::System.Runtime.InteropServices;
    using global::System.Security;
    using global::System.Windows.Input;

    public class ProxyViewModel : ViewModelBase
    {
        #region Attributes
        /// <summary>
        /// View given by the caller; Test and Validate read its ProxyUserPassword.
        /// </summary>
        private readonly Proxy _View;

        private String _ProxyHost = String.Empty;
        private String _ProxyPort = String.Empty;
        private String _ProxyUserName = String.Empty;
        #endregion

        #region Constructor
        public ProxyViewModel(Proxy View)
        {
            ValidateCommand = new DelegateCommand<Object>(Validate, OnCanValidate);
            CancelCommand = new DelegateCommand<Object>(Cancel, OnCanCancel);
            TestCommand = new DelegateCommand<Object>(Test, OnCanTest);

            _View = View;

            ProxyHost = SettingsViewmodel.ProxyHost;
            ProxyPort = SettingsViewmodel.ProxyPort;

            IntPtr tmpPtr = IntPtr.Zero;
            try
            {
                // The login is copied into an unmanaged BSTR so it can be read as a string; the
                // finally block zeroes and frees that buffer whether or not the read succeeds.
                tmpPtr = Marshal.SecureStringToBSTR(SettingsViewmodel.ProxyUserLogin);
                ProxyUserName = Marshal.PtrToStringBSTR(tmpPtr);
            }
            catch
            {
                // A null or unreadable stored login leaves the user name empty rather than failing
                // construction.
                ProxyUserName = String.Empty;
            }
            finally
            {
                if (tmpPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(tmpPtr);
                }
            }
        }
        #endregion

        #region Public Properties
        public ICommand CancelCommand { get; set; }

        public String ProxyHost
        {
            get
            {
                return _ProxyHost;
            }

            set
            {
                _ProxyHost = value;
                OnPropertyChanged("ProxyHost");
            }
        }

        public String ProxyPort
        {
            get
            {
                return _ProxyPort;
            }

            set
            {
                _ProxyPort = value;
                OnPropertyChanged("ProxyPort");
            }
        }

        public String ProxyUserName
        {
            get
            {
                return _ProxyUserName;
            }

            set
            {
                _ProxyUserName = value;
                OnPropertyChanged("ProxyUserName");
            }
        }

        public ICommand TestCommand { get; set; }

        public ICommand ValidateCommand { get; set; }

        private SettingsDataViewModel SettingsViewmodel
        {
            get
            {
                return Singleton<SettingsDataViewModel>.Instance;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// All can-execute callbacks return true, so these commands are never disabled.
        /// </summary>
        private static bool OnCanCancel(object o)
        {
            return true;
        }

        private static bool OnCanTest(object o)
        {
            return true;
        }

        private static bool OnCanValidate(object o)
        {
            return true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Drops the edits; the shared settings stay unchanged because only Validate writes them.
        /// </summary>
        private void Cancel(object o)
        {
            CloudBackupMainView view = new CloudBackupMainView();
            view.VM = new CloudBackupMainViewModel();

            ViewBase.ChangeSubView(view, true);
        }

        private void Test(object o)
        {
            String tmpPassword = String.Empty;

            Boolean result = false;

            IntPtr tmpPtr = IntPtr.Zero;
            try
            {
                // Same BSTR round trip as the constructor; a failed read makes the test run with
                // an empty password.
                tmpPtr = Marshal.SecureStringToBSTR(_View.ProxyUserPassword);
                tmpPassword = Marshal.PtrToStringBSTR(tmpPtr);
            }
            catch
            {
                tmpPassword = String.Empty;
            }
            finally
            {
                if (tmpPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(tmpPtr);
                }
            }

            OLBackupServiceManager OLM = new OLBackupServiceManager();
            try
            {
                // UInt32.Parse throws on an empty, non-numeric, negative or too-large port, such
                // as "abc" or "-1"; the catch logs it and the user sees the failure message. The
                // proxy is checked against the configured server URL on port 443.
                if (OLM.CheckProxySettings(
                    this.ProxyHost,
                    UInt32.Parse(this.ProxyPort),
                    this.ProxyUserName,
                    tmpPassword,
                    SettingsViewmodel.ServerURL,
                    443))
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                UILoger.Log("Error testing proxy: " + ex.Message);
            }

            if (result)
            {
                ViewModelFactory.ShowMessageBox("Proxy settings are OK!", STUIMvvmCommon.Service.MessageBoxButton.OK, null);
            }
            else
            {
                ViewModelFactory.ShowMessageBox("Incorrect proxy settings!", STUIMvvmCommon.Service.MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// The port is stored as typed, without parsing, so a value Test would reject can still be
        /// saved.
        /// </summary>
        private void Validate(object o)
        {
            // Save all settings
            SettingsViewmodel.ProxyPort = this.ProxyPort;
            SettingsViewmodel.ProxyHost = this.ProxyHost;
            // A new SecureString is built from the edited user name each time, so the earlier
            // login is replaced rather than appended to.
            SettingsViewmodel.ProxyUserLogin = new SecureString();

            foreach (Char c in this.ProxyUserName)
            {
                SettingsViewmodel.ProxyUserLogin.AppendChar(c);
            }

            // The password is taken straight from the view's SecureString, with no plain-text copy
            // made in this method.
            SettingsViewmodel.ProxyUserPwd = _View.ProxyUserPassword;

            SettingsViewmodel.SaveSettings();

            // Return to the cloud backup main view
            CloudBackupMainView view = new CloudBackupMainView();
            view.VM = new CloudBackupMainViewModel();

            ViewBase.ChangeSubView(view, true);
        }
        #endregion
    }
}
