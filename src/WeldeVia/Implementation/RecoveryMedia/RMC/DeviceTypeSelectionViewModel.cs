/*
 * Backs the screen where the user chooses whether recovery media goes to USB or to the Odd option.
 * The constructor selects USB by default, loads the translated title and description, and asks
 * RmcManagement whether another media can still be created; if not, it shows the limit message
 * right away. The two choice flags are kept opposite to each other by their setters.
 * ValidateDeviceCommand stores the choice in the shared ApplicationEnvironment and then swaps the
 * sub view. It goes to media creation directly when FactorySetupHandler.IsWimTooLarge() is true,
 * and otherwise to the USB or drive selection screen that matches the choice.
 */
using System.Windows.Input;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Common.Burning;
using STUIComponents.FactorySetup;
using STUICore.RecoveryMedia.Rmc;
using System.Globalization;
using STUIViews;
using TranslateFrmk;

namespace WeldeVia.Implementation.RecoveryMedia.RMC
{
    public class DeviceTypeSelectionViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Backing fields for the two choices; after any set through the properties, exactly one of
        /// them is true.
        /// </summary>
        private bool isOnUsb;
        
        private bool isOnOdd;

        private string title;

        private string description;

        private bool canSelect;

        private bool isUsbFeatureDisabled;

        #endregion

        #region Constructeurs

        public DeviceTypeSelectionViewModel()
        {
            ValidateDeviceCommand = new DelegateCommand<object>(ValidateDevice, OnCanValidateDevice);
            // Set through the property so that isOnOdd is cleared too and both change
            // notifications are raised; USB is the default choice.
            IsOnUsb = true;
            isOnOdd = false;
            // CanSelect is read once here; nothing in this class refreshes it later.
            CanSelect = RmcManagement.CanCreateRmc();

            Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_011"); //Set up
            Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_RMC_001"); //Recovery Media

            if (!CanSelect)
            {
                var messageString = GenericTranslateManager.GetInstance().getValueByKey("IDS_RMC_136_BIS");
                // Fills the placeholder of the translated text with RmcManagement.LimitCount(),
                // using invariant culture so the number is not formatted per locale.
                messageString = string.Format(CultureInfo.InvariantCulture, messageString, RmcManagement.LimitCount());
                ViewModelFactory.ShowMessageBox(messageString, STUIMvvmCommon.Service.MessageBoxButton.OK, null); // Start with a dialog because open to device won't occur anyway as soon as we can't create the RMC, 
                  // so no live modification could occur on radio button
            }
        }

        #endregion;

        #region Properties

        public bool IsOnUsb
        {
            get
            {
                return isOnUsb;
            }
            set
            {
                // The equality check avoids repeated notifications; when the value does change,
                // the opposite flag is flipped and both properties are announced so bound radio
                // buttons stay in step.
                if (isOnUsb != value)
                {
                    isOnUsb = value;
                    isOnOdd = !value;
                    OnPropertyChanged("IsOnUsb");
                    OnPropertyChanged("IsOnOdd");
                }
            }
        }
        public bool IsOnOdd
        {
            get
            {
                return this.isOnOdd;
            }
            set
            {
                // Mirror of IsOnUsb: setting IsOnOdd to true clears isOnUsb and notifies both
                // properties.
                if (this.isOnOdd != value)
                {
                    this.isOnOdd = value;
                    this.isOnUsb = !value;
                    OnPropertyChanged("IsOnOdd");
                    OnPropertyChanged("IsOnUsb");
                }
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool CanSelect
        {
            get
            {
                return canSelect;
            }
            set
            {
                if (canSelect != value)
                {
                    canSelect = value;
                    OnPropertyChanged("CanSelect");
                }
            }
        }

        public bool IsUsbFeatureDisabled
        {
            get
            {
                return isUsbFeatureDisabled;
            }
            set
            {
                if (isUsbFeatureDisabled != value)
                {
                    isUsbFeatureDisabled = value;
                    OnPropertyChanged("IsUsbFeatureDisabled");
                }
            }
        }

        #endregion

        #region Commands

        public ICommand ValidateDeviceCommand { get; set; }

        /// <summary>
        /// Always returns true, so the command stays enabled whatever CanSelect holds.
        /// </summary>
        private static bool OnCanValidateDevice(object o)
        {
            return (true);
        }



        private void ValidateDevice(object o)
        {

            // The choice is stored before navigating so that later screens can read it from the
            // shared ApplicationEnvironment.
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb = IsOnUsb;

            // When the WIM is reported too large, both drive selection screens are skipped and
            // media creation opens directly.
            if (!FactorySetupHandler.IsWimTooLarge())
            {
                if (IsOnUsb)
                {
                    var usbDriveSelection = new UsbDriveSelectionView { VM = new UsbDriveSelectionViewModel()};
                    ViewBase.ChangeSubView(usbDriveSelection);
                }
                else
                {
                    var driveSelection = new DriveSelectionView { VM = new DriveSelectionViewModel()};
                    ViewBase.ChangeSubView(driveSelection);
                }
            }
            else
            {
                var mediaCreation = new MediaCreationView() { VM = new MediaCreationViewModel()};
                ViewBase.ChangeSubView(mediaCreation);
            }
        }

        #endregion;
    }

}
