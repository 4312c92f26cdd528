namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    using System.Windows.Input;
    
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using System;
    using STUIMvvmCommon.Service;
    using STUIViews;
    using TranslateFrmk;

    /// <summary>
    /// This view model manages the view of Device Type Selection.
    /// It is used to enable the selection of the kind of device the 
    /// user want to use for backing up his ADR
    /// </summary>
    public class DeviceTypeSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// a boolean used to indicate if the selected device is a Usb stick or an Odd (Optical Drive Device)
        /// </summary>
        private bool isOnUsb;

        /// <summary>
        /// a string used for the title
        /// </summary>
        private string title;

        /// <summary>
        /// a string used for the description
        /// </summary>
        private string description;

        /// <summary>
        /// Initializes a new instance of the DeviceTypeSelectionViewModel class.
        /// </summary>
        public DeviceTypeSelectionViewModel()
        {
            // Create the commands
            this.ValidateDeviceCommand = new DelegateCommand<object>(ValidateDevice, OnCanValidateDevice);

            // Define the default choice : the selected drive is the Usb stick
            this.IsOnUsb = true;
            
            // Define the title of the view
            this.Title = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_013");
            
            // Define the description of the view
            this.Description = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_ADR_002");
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is on USB.
        /// </summary>
        public bool IsOnUsb
        {
            get
            {
                return this.isOnUsb;
            }

            set
            {
                this.isOnUsb = value;
                // Raises the notification on every assignment, even when the value is unchanged.
                this.OnPropertyChanged("IsOnUsb");
            }
        }

        /// <summary>
        /// Gets or sets the title of the view
        /// </summary>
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
        /// Gets or sets the description of the view
        /// </summary>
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

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets the validate device command.
        /// This property is mapped to the validate device command and is called when the user clicks on 'Continue'
        /// </summary>
        /// <value>
        /// The validate device command.
        /// </value>
        public ICommand ValidateDeviceCommand
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Determines whether this instance [can validate].
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can validate] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanValidateDevice(object o)
        {
            // Always enabled. IsOnUsb defaults to true, so there is always a choice to validate.
            return true;
        }

        /// <summary>
        /// Validates the user's device choice.
        /// </summary>
        /// <param name="o">The o.</param>
        private void ValidateDevice(object o)
        {
            // Store the user choice
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb = this.IsOnUsb;

            // Show the disclaimer view
            var disclaimerView = new DisclaimerView { VM = new DisclaimerViewModel() };
            // The choice is copied into the shared RecoveryMediaUserSelection only when Continue
            // runs. Later changes to IsOnUsb are not stored unless it runs again.
            ViewBase.ChangeSubView(disclaimerView, true);
        }        
    }
}
