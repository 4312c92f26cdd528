using System.Security;
using System.Windows.Controls;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Backup.CloudBackup
{
    /// <summary>
    /// Cloud settings page: the password of the proxy user.
    /// </summary>
    public class CloudBackupUserAccountSettingsView : ViewBase
    {
        private readonly PasswordBox proxyPasswordBox = new PasswordBox();

        private string userCredInSecurePassword = string.Empty;

        public CloudBackupUserAccountSettingsView()
        {
            this.proxyPasswordBox.PasswordChanged += (sender, e) => this.userCredInSecurePassword = this.proxyPasswordBox.Password;
            this.Content = this.proxyPasswordBox;
        }

        public string UserCredInSecurePassword
        {
            get
            {
                return this.userCredInSecurePassword;
            }

            set
            {
                this.userCredInSecurePassword = value ?? string.Empty;
                this.proxyPasswordBox.Password = this.userCredInSecurePassword;
            }
        }

        public SecureString UserProxyCredSecurePassword
        {
            get
            {
                return PasswordHelper.ToSecureString(this.userCredInSecurePassword);
            }
        }
    }
}
