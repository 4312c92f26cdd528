/*
 * Builds a page of three stacked password boxes: the new password, its confirmation and the login
 * password. Each box's text is copied into a string on every change. Callers read those strings,
 * or SecureString copies that PasswordHelper builds from them. They can also set the login
 * password, which fills its box as well. SecurityScore grades only the new password.
 */
using System.Security;
using System.Windows.Controls;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Backup.CloudBackup.UserAccount
{
    /// <summary>
    /// Cloud account page: the password of a new account and its confirmation, and the password of the login.
    /// The typed texts are kept in strings so that the view model's background work can read them.
    /// </summary>
    public class CloudBackupUserAccountView : ViewBase
    {
        private readonly PasswordBox passwordBox = new PasswordBox();

        private readonly PasswordBox passwordCtrlBox = new PasswordBox();

        private readonly PasswordBox credPasswordBox = new PasswordBox();

        /// <summary>
        /// This backing field lets the setter push a value into the box. It starts empty, so
        /// readers never get null.
        /// </summary>
        private string userCredInSecurePassword = string.Empty;

        public CloudBackupUserAccountView()
        {
            this.passwordBox.PasswordChanged += (sender, e) => this.UserInsecurePassword = this.passwordBox.Password;
            this.passwordCtrlBox.PasswordChanged += (sender, e) => this.UserInsecurePasswordCtrl = this.passwordCtrlBox.Password;
            this.credPasswordBox.PasswordChanged += (sender, e) => this.userCredInSecurePassword = this.credPasswordBox.Password;
            var panel = new StackPanel();
            panel.Children.Add(this.passwordBox);
            panel.Children.Add(this.passwordCtrlBox);
            panel.Children.Add(this.credPasswordBox);
            this.Content = panel;
            this.UserInsecurePassword = string.Empty;
            this.UserInsecurePasswordCtrl = string.Empty;
        }

        public string UserInsecurePassword { get; private set; }

        public string UserInsecurePasswordCtrl { get; private set; }

        /// <summary>
        /// Each read builds a new SecureString from the current text, so every caller gets its own
        /// instance to dispose.
        /// </summary>
        public SecureString UserPassword
        {
            get
            {
                return PasswordHelper.ToSecureString(this.UserInsecurePassword);
            }
        }

        public string UserCredInSecurePassword
        {
            get
            {
                return this.userCredInSecurePassword;
            }

            set
            {
                // Null becomes empty, so neither the field nor the box ever holds null.
                this.userCredInSecurePassword = value ?? string.Empty;
                // Updating the box as well keeps what it shows in step with the value set in code.
                this.credPasswordBox.Password = this.userCredInSecurePassword;
            }
        }

        public SecureString UserCredPassword
        {
            get
            {
                return PasswordHelper.ToSecureString(this.userCredInSecurePassword);
            }
        }

        /// <summary>
        /// Grades the same way as the popup. "abc" (under 8 characters) gives -1, and "abcdefgh"
        /// (lower case only) gives 0.
        /// </summary>
        public int SecurityScore()
        {
            return PasswordHelper.SecurityScore(this.UserInsecurePassword);
        }
    }
}
