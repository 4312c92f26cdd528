using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Backup.CloudBackup
{
    /// <summary>
    /// Cloud settings page: the password of the proxy user.
    /// </summary>
    public class CloudBackupUserAccountSettingsView : ViewBase
    {
        /// <summary>
        /// The view's only content, and also the command parameter that TestProxyCommand reads the
        /// password from.
        /// </summary>
        private readonly PasswordBox proxyPasswordBox = new PasswordBox();

        // The proxy settings are in the view model's CurrentCloudProfileInfo, which the layout does not show.
        private readonly TextBox useProxy = ViewLayout.TextField("CurrentCloudProfileInfo.UseProxy");

        private readonly TextBox proxyHost = ViewLayout.TextField("CurrentCloudProfileInfo.ProxyHost");

        private readonly TextBox proxyPort = ViewLayout.TextField("CurrentCloudProfileInfo.ProxyPort");

        private readonly TextBox proxyUserLogin = ViewLayout.TextField("CurrentCloudProfileInfo.ProxyUserLogin");

        // The excluded extensions are in the view model's CurrentExcludeProfileInfo, which the layout does not show, and
        // RemoveExtensionCommand takes the extension chosen there (the layout's buttons pass the PasswordBox).
        private readonly ItemsControl listExcludedExtensions;

        private readonly Button removeExtension = new Button { Content = "RemoveExtension", HorizontalAlignment = HorizontalAlignment.Left };

        /// <summary>
        /// Never null: it starts empty and the setter turns null into empty.
        /// </summary>
        private string userCredInSecurePassword = string.Empty;

        public CloudBackupUserAccountSettingsView()
        {
            // Keeps the plain-text copy in step with each keystroke in the box.
            this.proxyPasswordBox.PasswordChanged += (sender, e) => this.userCredInSecurePassword = this.proxyPasswordBox.Password;
            this.Content = this.proxyPasswordBox;

            // TestProxyCommand reads the proxy password from the PasswordBox it is given.
            this.CommandParameter = this.proxyPasswordBox;

            this.listExcludedExtensions = ViewLayout.ExtensionList(this, "CurrentExcludeProfileInfo.ListExcludedExtensions");
            this.removeExtension.SetBinding(ButtonBase.CommandProperty, "RemoveExtensionCommand");
            this.removeExtension.SetBinding(ButtonBase.CommandParameterProperty, new Binding("SelectedItem") { Source = this.listExcludedExtensions });
        }

        /// <summary>
        /// Plain-text proxy password. Setting it also fills the password box, so the view model can
        /// prefill the box through this property.
        /// </summary>
        public string UserCredInSecurePassword
        {
            get
            {
                return this.userCredInSecurePassword;
            }

            set
            {
                // Null becomes empty so that the box and the SecureString conversion never get
                // null.
                this.userCredInSecurePassword = value ?? string.Empty;
                this.proxyPasswordBox.Password = this.userCredInSecurePassword;
            }
        }

        public SecureString UserProxyCredSecurePassword
        {
            get
            {
                // Built again from the plain-text field on every read, so it always reflects the
                // latest typed or set password.
                return PasswordHelper.ToSecureString(this.userCredInSecurePassword);
            }
        }
    }
}
