namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    using System.Windows.Input;

    using DbrResources.Converters;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Common.Burning;
    using WeldeVia.Implementation.Common.Burning;
    using TranslateFrmk;

    /// <summary>
    /// This view model manages the view of Disclaimer.
    /// It is used to break the ADR workflow in order to warn the user of the removal of all his documents and settings archived on the device
    /// </summary>
    public class DisclaimerViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the DisclaimerViewModel class.
        /// </summary>
        public DisclaimerViewModel()
        {
            // All three commands are always enabled, because their can-execute callbacks return
            // true unconditionally. The user may accept, decline or inspect exclusions at any
            // time.
            this.ContinueCommand = new DelegateCommand<object>(Continue, OnCanContinue);
            this.DeclineCommand = new DelegateCommand<object>(Decline, OnCanDecline);
            this.ExludedItemsCommand = new DelegateCommand<object>(OpenExcludedItems, OnCanOpenExcludedItems);
        }

        #endregion

        #region Private members
        /// <summary>
        /// This property is mapped to the continue command and is called when the user accept the disclaimer
        /// </summary>
        public ICommand ContinueCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the decline command.
        /// This property is mapped to the decline command and is called when the user decline the disclaimer
        /// </summary>
        public ICommand DeclineCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the execlude items command.
        /// This property is mapped to the command to go to the view that shows what have been execluded so far
        /// </summary>
        public ICommand ExludedItemsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Continues the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        private static void Continue(object o)
        {
            // The device type chosen earlier in the workflow, stored on the shared
            // ApplicationEnvironment, decides which drive selection view follows acceptance.
            // Anything that is not USB goes to the optical drive selection.
            if (ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb)
            {
                var usbDriveSelection = new UsbDriveSelectionView { VM = new UsbDriveSelectionViewModel() };
                ViewBase.ChangeSubView(usbDriveSelection, true);
            }
            else
            {
                var driveSelectionView = new DriveSelectionView { VM = new DriveSelectionViewModel() };
                ViewBase.ChangeSubView(driveSelectionView, true);
            }
        }

        /// <summary>
        /// Declines the disclaimer.
        /// </summary>
        /// <param name="o">The o.</param>
        private static void Decline(object o)
        {
            // Declining does not leave the workflow. It returns to device type selection, so
            // another device can be chosen.
            DeviceTypeSelectionView recoverSpace = new DeviceTypeSelectionView { VM = new DeviceTypeSelectionViewModel() };
            ViewBase.ChangeSubView(recoverSpace, true);
        }

        /// <summary>
        /// Opens the excluded items.
        /// </summary>
        /// <param name="o">The o.</param>
        private static void OpenExcludedItems(object o)
        {
            // The excluded items view comes back here through its Back command. That command
            // builds a fresh DisclaimerViewModel, so no state from this instance is kept.
            ExcludedView excludedView = new ExcludedView { VM = new ExcludedViewViewModel() };
            ViewBase.ChangeSubView(excludedView, true);
        }

        /// <summary>
        /// Determines whether this instance [can open excluded items] the specified o.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open excluded items] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanOpenExcludedItems(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can decline] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can decline] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanDecline(object o)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can continue the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        /// <c>true</c> if this instance [can continue] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanContinue(object o)
        {
            return true;
        }
        #endregion
    }
}
