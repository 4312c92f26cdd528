namespace WeldeVia.Implementation.RecoveryMedia.OsMedia
{
    using System.Windows.Input;
    using STUIMvvmCommon.ViewModel;
    using STUIViews.Common.Burning;
    using STUIMvvmCommon.View;
    using STUIViews;
    using WeldeVia.Implementation.Common.Burning;
    using STUICore.Core;
    using TranslateFrmk;

    /// <summary>
    /// ViewModel for the OsMedia SelectDevice page
    /// </summary>
    public class DeviceTypeSelectionViewModel : ViewModelBase
    {
        private bool isOnUsb;
        private string title;
        private string description;

        public DeviceTypeSelectionViewModel()
        {
            this.ValidateDeviceCommand = new DelegateCommand<object>(this.ValidateDevice, OnCanValidateDevice);
            // USB is the default, so validating without touching the option always takes the USB
            // branch. The setter raises IsOnUsb, so bound controls start checked.
            this.IsOnUsb = true;
            // The texts are read once here, so a later change of language will not update this
            // page.
            this.Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_012");
            this.Description = GenericTranslateManager.GetInstance().getValueByKey("IDS_OSMD_001");
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is on USB.
        /// </summary>
        /// <value><c>true</c> if this instance is on USB; otherwise, <c>false</c>.</value>
        public bool IsOnUsb
        {
            get
            {
                return this.isOnUsb;
            }

            set
            {
                this.isOnUsb = value;
                // The string must match the property name, or bindings will not refresh.
                this.OnPropertyChanged("IsOnUsb");
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        #region ICommand

        /// <summary>
        /// Gets or sets ValidateDeviceCommand
        /// </summary>
        public ICommand ValidateDeviceCommand { get; set; }
        #endregion


        #region Commands
        /// <summary>
        /// Check to check if the option can be validate
        /// </summary>
        /// <param name="o">The parameter.</param>
        /// <returns>
        /// A value indicating whether the device type can be validated.
        /// </returns>
        private static bool OnCanValidateDevice(object o)
        {
            // This always returns true, so the command is never disabled and CanExecute never
            // needs re-querying.
            return true;
        }

        /// <summary>
        /// Called when the user validate the device type
        /// </summary>
        /// <param name="o">
        /// The parameter
        /// </param>
        private void ValidateDevice(object o)
        {
            // The choice is saved to the shared user selection before either branch runs, so it is
            // recorded whether the USB or the drive page follows.
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb = this.IsOnUsb;
            if (this.IsOnUsb)
            {
                // Each validation builds a new view and view model, so no state carries over from
                // an earlier visit.
                UsbDriveSelectionView newControl = new UsbDriveSelectionView();
                newControl.VM = new UsbDriveSelectionViewModel();
                ViewBase.ChangeSubView(newControl, true);
            }
            else
            {
                DriveSelectionView newControl = new DriveSelectionView();
                newControl.VM = new DriveSelectionViewModel();
                ViewBase.ChangeSubView(newControl, true);

            }
        }
        #endregion
    }
}
