/*
 * Builds a popup whose content is two vertically stacked password boxes. On every change, each
 * box's full text is copied into a string property, and SecurityScore grades the first one.
 */
using System.Windows.Controls;

namespace STUIViews.Backup.CloudBackup
{
    /// <summary>
    /// Free cloud offer popup: the password of the account to create and its confirmation.
    /// </summary>
    public class FreeCloudPremiumPopup : ViewWindow
    {
        private readonly PasswordBox passwordBox = new PasswordBox();

        private readonly PasswordBox passwordCtrlBox = new PasswordBox();

        public FreeCloudPremiumPopup()
        {
            this.passwordBox.PasswordChanged += (sender, e) => this.UserInsecurePassword = this.passwordBox.Password;
            this.passwordCtrlBox.PasswordChanged += (sender, e) => this.UserInsecurePasswordCtrl = this.passwordCtrlBox.Password;
            var panel = new StackPanel();
            panel.Children.Add(this.passwordBox);
            panel.Children.Add(this.passwordCtrlBox);
            this.Content = panel;
            // Both properties start empty rather than null, matching the empty boxes, so
            // SecurityScore first returns -1.
            this.UserInsecurePassword = string.Empty;
            this.UserInsecurePasswordCtrl = string.Empty;
        }

        public string UserInsecurePassword { get; private set; }

        public string UserInsecurePasswordCtrl { get; private set; }

        public int SecurityScore()
        {
            // For example, "Abcdefgh1" has 9 characters mixing lower case, upper case and digits:
            // three kinds minus one gives 2.
            return PasswordHelper.SecurityScore(this.UserInsecurePassword);
        }
    }
}
