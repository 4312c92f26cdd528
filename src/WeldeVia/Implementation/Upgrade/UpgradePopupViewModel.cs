/*
 * Backs an upgrade popup. On construction it picks right-to-left or left-to-right flow from the
 * current UI culture and loads a translated string into PriceTxt. Its command replaces the main
 * view with an upgrade view and gives that view a new view model carrying NextVm.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using STUICore.Logging;
using STUIMvvmCommon.ViewModel;
using STUIViews.Upgrade;
using TranslateFrmk;

namespace WeldeVia.Implementation.Upgrade
{
    public class UpgradePopupViewModel : ViewModelBase
    {
        private string priceTxt;
        private FlowDirection flowDirection;

        public UpgradePopupViewModel()
        {
            this.FlowUIDirection = Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            this.OpenUpgradeMainViewCommand = new DelegateCommand<object>(this.OpenUpgrade);

            // If the translation lookup throws, the popup is still built, with empty price text
            // instead of a failed constructor.
            try
            {
                PriceTxt = GenericTranslateManager.GetInstance().getValueByKey("IDS_UPG_053");
            }
            catch (Exception e)
            {
                UILoger.Log("Unable to convert prive ex " + e.Message);
                PriceTxt = string.Empty;
            }
        }
        public ICommand OpenUpgradeMainViewCommand { get; private set; }

        /// <summary>
        /// Read only when the command runs, so it must be set before then to reach the upgrade view
        /// model; if it is unset, null is passed on.
        /// </summary>
        public UpgradeMainViewModel.ViewNeedUpgrade NextVm { get; set; }

        public string PriceTxt
        {
            get
            {
                return priceTxt;
            }

            set
            {
                priceTxt = value;
                OnPropertyChanged("PriceTxt");
            }
        }

        public System.Windows.FlowDirection FlowUIDirection
        {
            get
            {
                return flowDirection;
            }

            set
            {
                flowDirection = value;
                OnPropertyChanged("FlowUIDirection");
            }
        }

        private void OpenUpgrade(object obj)
        {
            UpgradeMainView upgradeView = new UpgradeMainView();

            // The view is shown first and its view model is attached afterwards, with
            // IsFromUpgradeTile set to true.
            STUIMvvmCommon.View.ViewBase.ChangeMainView(upgradeView, false);
            var vm = new UpgradeMainViewModel
            {
                IsFromUpgradeTile = true,
                NextView = NextVm
            };
            upgradeView.VM = vm;
        }
    }
}
