/*
 * Drives the recovery-media main screen, which offers up to three features: RMC, OS media and ADR.
 * The constructor reads the "KeepOsMedia" app setting, asks OsMediaManagement and
 * AdrArchiveCountManagement whether those features have content, and stores the answers in two
 * visibility flags. It then selects index 0 and calls FunctionalityChanged directly, so the RMC
 * flow shows at once. FunctionalityChanged reads SelectedFeatureIndex, builds the matching view
 * with its own view model and hands it to ViewBase.ChangeSubView. OpenBack replaces the main view
 * with a new Home screen.
 */
using System.Configuration;
using System.Windows.Input;
using Microsoft.Win32;
using STUIComponents.FactorySetup;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Helper;
using WeldeVia.Implementation.RecoveryMedia.RMC;
using STUIViews;
using STUIViews.Common.Burning;
using STUICore.RecoveryMedia.OsMedia;
using WeldeVia.Implementation.RecoveryMedia.OsMedia;
using WeldeVia.Implementation.RecoveryMedia.ADR;
using STUIViews.Common;
using STUICore.RecoveryMedia.Adr;
using STUICore.Core;

namespace WeldeVia.Implementation.RecoveryMedia
{
    public class RecoveryMediaMainViewModel : ViewModelBase
    {
        #region member

        private int selectedFeatureIndex;

        private WeldeVia.Helper.Functionality selectedFeature;

        private bool isOsMediaVisible;

        private bool isAdrVisible;
        #endregion member

        public RecoveryMediaMainViewModel()
        {
             this.OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
             this.FonctionalityChangedCommand = new DelegateCommand<object>(FunctionalityChanged, OnCanFunctionalityChanged);

			// Only the exact string "1" turns this on; a missing key gives null and compares
			// false.
			bool useKeepOsMediaConfig = ConfigurationManager.AppSettings["KeepOsMedia"] == "1";
            this.IsOsMediaVisible = OsMediaManagement.OsMediaAvailable(useKeepOsMediaConfig);
            // ADR is shown when at least one archiving entry is waiting to be burned; the list is
            // fetched here only, so the flag does not change later on its own.
            this.IsAdrVisible = AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count > 0;
            // The field already defaults to 0, so this assignment raises no change notification.
            this.SelectedFeatureIndex = 0;
            
            // This runs FunctionalityChanged outside the command to fill the sub view with the
            // index-0 flow; the argument is ignored because the method reads SelectedFeatureIndex
            // itself.
            this.FunctionalityChanged(this.SelectedFeatureIndex);
        }

        #region Icomand Command 

        /// <summary>
        /// Gets or sets the fonctionality changed command.
        /// </summary>
        /// <value>The fonctionality changed command.</value>
        public ICommand FonctionalityChangedCommand { get; set; }
        /// <summary>
        /// Gets or sets the open back command.
        /// </summary>
        /// <value>The open back command.</value>
        public ICommand OpenBackCommand { get; set; }
        #endregion Icomand Command 

        #region property

        /// <summary>
        /// Gets or sets the index of the selected feature.
        /// </summary>
        /// <value>
        /// The index of the selected feature.
        /// </value>
        public int SelectedFeatureIndex
        {
            get
            {
                return this.selectedFeatureIndex;
            }

            set
            {
                // The equality guard means bindings are notified only on a real change.
                if (this.selectedFeatureIndex != value)
                {
                    this.selectedFeatureIndex = value;
                    this.OnPropertyChanged("SelectedFeatureIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected feature.
        /// </summary>
        /// <value>
        /// The selected feature.
        /// </value>
        public Functionality SelectedFeature
        {
            get
            {
                return this.selectedFeature;
            }

            set
            {
                // Identity, not equality, decides here, so a distinct but equal Functionality
                // instance still counts as a change and raises the notification.
                if (!ReferenceEquals(this.selectedFeature, value))
                {
                    this.selectedFeature = value;
                    this.OnPropertyChanged("SelectedFeature");
                }
            }
        }
        /// <summary>
        /// Gets or sets the OS media visibility
        /// </summary>
        public bool IsOsMediaVisible
        {
            get
            {
                return this.isOsMediaVisible;
            }

            set
            {
                if (this.isOsMediaVisible != value)
                {
                    this.isOsMediaVisible = value;
                    this.OnPropertyChanged("IsOsMediaVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ADR visibility
        /// </summary>
        public bool IsAdrVisible
        {
            get
            {
                return this.isAdrVisible;
            }

            set
            {
                if (this.isAdrVisible != value)
                {
                    this.isAdrVisible = value;
                    this.OnPropertyChanged("IsAdrVisible");
                }
            }
        }
        /// <summary>
        /// Gets if the system has good environment
        /// </summary>
        public bool GoodSystemEnvironment
        {
            get
            {
                // The value is read from the shared instance on each get and is not cached here;
                // this class raises no change notification for it.
                return SystemEnvironment.GetInstance().GoodSystemEnvironment;
            }
        }
        #endregion property

        /// <summary>
        /// Calls when the power strip has been pushed up
        /// </summary>
        /// <param name="o">The object (selected index)</param>
        private static bool OnCanFunctionalityChanged(object o)
        {
            // This always returns true, so the functionality command is never disabled.
            return true;
        }

        /// <summary>
        /// Calls when the setting button has been clicked
        /// </summary>
        /// <param name="o">The object (selected index)</param>
        private static bool OnCanOpenBack(object o)
        {
            // This always returns true, so the back command is never disabled.
            return true;
        }
		
        /// <summary>
        /// Opens the back.
        /// </summary>
        /// <param name="o">The object.</param>
        private static void OpenBack(object o)
        {
            
            // Each back navigation builds a fresh Home and HomeViewModel rather than reusing an
            // earlier one.
            Home home = new Home();
            home.VM = new HomeViewModel();
            ViewBase.ChangeMainView(home, true);
        }

        /// <summary>
        /// The command parameter is not used, so the binding must update SelectedFeatureIndex
        /// before this command runs, or the previous feature's view is rebuilt.
        /// </summary>
        private void FunctionalityChanged(object o)
        {
            ViewBase view = null;

            switch (this.SelectedFeatureIndex)
            {
                case 0:// RMC
                    {
                        // The tablet path is taken only when "penfoldRmcMedia" is exactly "0" and
                        // the system is a tablet. For example, a value of "1", or a missing key on
                        // a tablet, falls through to the device type selection below.
                        if((ConfigurationManager.AppSettings["penfoldRmcMedia"] == "0") && EnvironmentHelper.IsTabletSystem())
                        {
                            // When the WIM fits, the user first picks a USB drive.
                            if (!FactorySetupHandler.IsWimTooLarge())
                            {
                                UsbDriveSelectionView usbDriveSelectionView = new UsbDriveSelectionView();
                                usbDriveSelectionView.VM = new WeldeVia.Implementation.RecoveryMedia.RMC.UsbDriveSelectionViewModel();
                                view = usbDriveSelectionView;
                            }
                            else
                            {
                                // When the WIM is too large, drive selection is skipped. USB is
                                // recorded in the shared user selection before the media creation
                                // view and its view model are built.
                                ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb = true;
                                MediaCreationView mediaCreationView = new MediaCreationView();
                                mediaCreationView.VM = new WeldeVia.Implementation.RecoveryMedia.RMC.MediaCreationViewModel();
                                view = mediaCreationView;
                            }
                        }
                        else
                        {
                            DeviceTypeSelectionView deviceTypeSelectionView = new DeviceTypeSelectionView();
                            deviceTypeSelectionView.VM = new WeldeVia.Implementation.RecoveryMedia.RMC.DeviceTypeSelectionViewModel();
                            view = deviceTypeSelectionView;
                            
                        }
                        break;
                    }

                case 1: // OS Media
                    {
                        // The OS media and ADR cases reuse the same DeviceTypeSelectionView type.
                        // Only the view model's namespace decides which flow follows.
                        DeviceTypeSelectionView deviceTypeSelectionView = new DeviceTypeSelectionView();
                        deviceTypeSelectionView.VM = new WeldeVia.Implementation.RecoveryMedia.OsMedia.DeviceTypeSelectionViewModel();
                        view = deviceTypeSelectionView;
                        break;
                    }
                case 2:// ADR
                    {
                        DeviceTypeSelectionView deviceTypeSelectionView = new DeviceTypeSelectionView();
                        deviceTypeSelectionView.VM = new WeldeVia.Implementation.RecoveryMedia.ADR.DeviceTypeSelectionViewModel();
                        view = deviceTypeSelectionView;
                        break;
                    }
            }
           
            // An index outside 0 to 2 leaves view null, so the current sub view stays in place.
            if (view == null)
            {
                return;
            }

            // The new view replaces the sub view area while the main view stays unchanged.
            ViewBase.ChangeSubView(view, true);
        }
    }
}
