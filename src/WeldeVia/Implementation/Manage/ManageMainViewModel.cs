/*
 * Hosts the manage screen and swaps its sub view among the quota, delete, merge, archive and cloud
 * features according to SelectedFeatureIndex. The constructor starts a cloud info check, decides
 * whether cloud features are visible, then selects the requested feature and shows its sub view at
 * once. Before any switch, the current sub view's view model is cancelled. Every feature except
 * cloud needs an upgraded system; otherwise the upgrade screen replaces the main view. OpenBack
 * cancels the sub view and returns home.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using STUIComponents.Upgrade;
using STUICore.Backup.Cloud;
using STUICore.Logging;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Helper;
using STUIViews;
using STUIViews.Manage.Archive;
using STUIViews.Manage.Cloud;
using STUIViews.Manage.Delete;
using STUIViews.Manage.Merge;
using STUIViews.Manage.Quotas;
using STUIViews.Upgrade;
using TranslateFrmk;
using Archive = WeldeVia.Implementation.Manage.Archive;

namespace WeldeVia.Implementation.Manage
{
    public class ManageMainViewModel : ViewModelBase
    {
        private readonly int previousIndex;
        private int selectedFeatureIndex;
        private Functionality selectedFeature;
        private Visibility showCloudFeatures;

        public ManageMainViewModel(Features selectedFeature)
        {
            CloudProfileManagement.LaunchCheckCloudInfo();

            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            FonctionalityChangedCommand = new DelegateCommand<object>(FunctionalityChanged, OnCanFunctionalityChanged);

            UILoger.LogStringFormatted(LogLevelEnum.Debug, "Feature Requested: {0} ({1})", selectedFeature, (int)selectedFeature);
            // Cloud features are visible only when a machine auth value is stored and the licence
            // is not migrated; with no auth, or with a migrated licence, they are hidden.
            if (!string.IsNullOrEmpty(CloudProfileManagement.LoadProfileInfo().MachineAuth))
            {
                ShowCloudFeatures = CloudProfileManagement.IsLicenceIsMigrated() ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                ShowCloudFeatures = Visibility.Hidden;
            }

            // The enum value is used directly as the feature index, so the Features values must
            // equal the indices compared in FunctionalityChanged.
            previousIndex = (int)selectedFeature;
            SelectedFeatureIndex = (int)selectedFeature;
            // Called directly rather than through the command, so the requested sub view appears
            // without any user action.
            FunctionalityChanged(SelectedFeatureIndex);
        }

        public ICommand FonctionalityChangedCommand { get; private set; }

        public ICommand OpenBackCommand { get; private set; }

        public int SelectedFeatureIndex
        {
            get { return selectedFeatureIndex; }
            set
            {
                if (value != selectedFeatureIndex)
                {
                    selectedFeatureIndex = value;
                    OnPropertyChanged("SelectedFeatureIndex");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        public Functionality SelectedFeature
        {
            get { return selectedFeature; }
            set
            {
                selectedFeature = value;
                OnPropertyChanged("SelectedFeature");
            }
        }

        public Visibility ShowCloudFeatures
        {
            get { return showCloudFeatures; }
            set
            {
                if (value != showCloudFeatures)
                {
                    showCloudFeatures = value;
                    OnPropertyChanged("ShowCloudFeatures");
                }
            }
        }

        /// <summary>
        /// Detaches nothing; it only restarts the cloud info check.
        /// </summary>
        public override void ClearEvent()
        {
            CloudProfileManagement.LaunchCheckCloudInfo();
        }

        /// <summary>
        /// Cancels the sub view's view model first, so for example the delete screen detaches its
        /// device events and interrupts its search thread before home is shown.
        /// </summary>
        private static void OpenBack(object o)
        {
            if (ViewBase.CurrentSubView != null)
            {
                var viewModelBase = ViewBase.CurrentSubView.DataContext as ViewModelBase;

                if (viewModelBase != null)
                    viewModelBase.CancelAction();
            }

            var viewHome = new Home();
            viewHome.VM = new HomeViewModel();

            ViewBase.ChangeMainView(viewHome);
        }

        private static bool OnCanFunctionalityChanged(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        /// <summary>
        /// Shown in place of any feature that requires an upgraded system when the system is not
        /// upgraded.
        /// </summary>
        private void ShowUpgradePopup()
        {
            var upgradeVM = new Implementation.Upgrade.UpgradeMainViewModel();
            var viewUpgrade = new UpgradeMainView { VM = upgradeVM };
            ViewBase.ChangeMainView(viewUpgrade, false);
            return;
        }

        /// <summary>
        /// The command argument is ignored; the feature comes from SelectedFeatureIndex. The
        /// current sub view is cancelled even when the choice ends in the upgrade screen or matches
        /// no case, and in those cases no new sub view is set.
        /// </summary>
        private void FunctionalityChanged(object o)
        {
            ViewBase newSubView = null;

            if (ViewBase.CurrentSubView != null)
            {
                var viewModelBase = ViewBase.CurrentSubView.DataContext as ViewModelBase;

                if (viewModelBase != null)
                    viewModelBase.CancelAction();
            }

            switch (SelectedFeatureIndex)
            {
                case (int)Features.Quota:
                    if (UpgradeHandler.IsSystemUpgraded())
                    {
                        var viewQuotas = new QuotasMainView { VM = new Quotas.QuotasMainViewModel() };
                        newSubView = viewQuotas;
                    }
                    else
                    {
                        ShowUpgradePopup();
                    }
                    break;

                case (int)Features.Delete:
                    if (UpgradeHandler.IsSystemUpgraded())
                    {
                        var viewDeleteFsb = new DeleteMainView { VM = new Delete.DeleteMainViewModel() };
                        newSubView = viewDeleteFsb;
                    }
                    else
                    {
                        ShowUpgradePopup();
                    }
                    break;

                case (int)Features.Merge:
                    if (UpgradeHandler.IsSystemUpgraded())
                    {
                        var viewMerge = new MergeMainView{ VM = new Merge.MergeMainViewModel() };
                        newSubView = viewMerge;
                    }
                    else
                    {
                        ShowUpgradePopup();
                    }
                    break;

                case (int)Features.Archiving:
                    if (UpgradeHandler.IsSystemUpgraded())
                    {
                        var viewLocalArchive = new ArchiveMainView { VM = new Archive.ArchiveMainViewModel() };
                        newSubView = viewLocalArchive;
                    }
                    else
                    {
                        ShowUpgradePopup();
                    }
                    break;

                // Cloud is the only feature opened without the upgrade check.
                case (int)Features.Cloud:
                    var viewMachineCloud = new CloudMainView { VM = new Cloud.CloudMainViewModel() };
                    newSubView = viewMachineCloud;
                    break;
            }

            if(newSubView == null)
                return;
            UILoger.Log("Change subview");
            ViewBase.ChangeSubView(newSubView);
        }
    }
}
