using System;
using System.Windows;
using STUIComponents.Upgrade;
using STUICore.Core;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Upgrade;
using STUIViews;
using STUIViews.Upgrade;
using TranslateFrmk;

namespace WeldeVia.Implementation.About
{
    /// <summary>
    /// Backs the About view. It shows the version and the stored keys, and offers a link to the
    /// upgrade page until the system is upgraded.
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        #region Fields

        private Visibility linkVisibility;

        private Visibility key2Visibility;

        #endregion

        #region Constructor

        public AboutViewModel()
        {
            var version = STUICore.Core.Helper.GetVersion();

            var versionText = GenericTranslateManager.GetInstance().getValueByKey("IDS_UPDATES_CURRENT_VERSION");

            // The translated text is a format string, and its {0} placeholder receives the
            // version.
            this.Version = string.Format(versionText, version);
            this.Key = RegistryHelper.ReadInRegistryDataSafe("key");
            this.Key2 = RegistryHelper.ReadSecureInRegistryDataSafe("key2");

            this.OpenUpgradePageCommand = new DelegateCommand<object>(this.OpenUpgradePage);
            // The upgrade link and Key2 are never visible together: the link shows before the
            // upgrade, Key2 after it.
            this.LinkVisibility = UpgradeHandler.IsSystemUpgraded() ? Visibility.Collapsed : Visibility.Visible;
            this.Key2Visibility = UpgradeHandler.IsSystemUpgraded() ? Visibility.Visible : Visibility.Collapsed;          
        }

        #endregion
        /// <summary>
        /// Gets or sets a reference to the command that opens the upgrade page
        /// </summary>
        public System.Windows.Input.ICommand OpenUpgradePageCommand { get; set; }

        public Visibility LinkVisibility
        {
            get { return this.linkVisibility; }
            set
            {
                linkVisibility = value;
                OnPropertyChanged("LinkVisibility");
            }
        }

        public Visibility Key2Visibility
        {
            get { return this.key2Visibility; }
            set
            {
                key2Visibility = value;
                OnPropertyChanged("Key2Visibility");
            }
        }

        public string Version { get; set; }

        public string Key { get; private set; }

        public string Key2 { get; private set; }

        /// <summary>
        /// Open upgrade page.
        /// </summary>
        private void OpenUpgradePage(object obj)
        {
            // The popup is ended first, then the upgrade view is shown, and CloseCommand runs last
            // with the same argument.
            MainWindow.GetInstance().EndPopup();
            var upgradeMainView = new UpgradeMainView();
            ViewBase.ChangeMainView(upgradeMainView, false);
            var upgradeMainViewModel = new UpgradeMainViewModel();
            // Marks the upgrade page as opened from About rather than from the upgrade tile.
            upgradeMainViewModel.IsFromUpgradeTile = false;
            upgradeMainView.VM = upgradeMainViewModel;

            this.CloseCommand.Execute(obj);

        }
    }
}
