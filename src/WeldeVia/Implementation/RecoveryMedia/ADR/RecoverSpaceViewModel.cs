namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    using DbrResources.Converters;
    using STUIComponents.RecoveryMedia;
    using STUICore.Core;
    using STUICore.Logging;
    using STUICore.RecoveryMedia.Adr;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Common.Burning;
    using WeldeVia.Implementation.Common.Burning;
    using TranslateFrmk;

    /// <summary>
    /// The View model for the recover space view.
    /// </summary>
    public class RecoverSpaceViewModel : ViewModelBase
    {
        /// <summary>
        /// a boolean used for the loading drive animation
        /// </summary>
        private bool isLoadingDrives;

        /// <summary>
        /// The content size
        /// </summary>
        private long contentSize;

        /// <summary>
        /// a string used for the recover space description
        /// </summary>
        private string recoverSpaceDescription;

        /// <summary>
        /// The ADR Handler.
        /// </summary>
        private AdrHandler adrHandler;
        
        /// <summary>
        /// Initializes a new instance of the RecoverSpaceViewModel class.
        /// </summary>
        public RecoverSpaceViewModel()
        {
            // Creates the commands
            this.RecoverCommand = new DelegateCommand<object>(this.RecoverSpace, OnCanRecoverSpace);
            this.CancelRecoverCommand = new DelegateCommand<object>(CancelRecover, OnCanCancelRecover);

            // Size retrieval starts as soon as the view model is built, so the description fills
            // in asynchronously.
            this.RetrieveSize();
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [is loading drives].
        /// This property is used to manafe the loading drives animation
        /// </summary>
        public bool IsLoadingDrives
        {
            get
            {
                return this.isLoadingDrives;
            }

            set
            {
                this.isLoadingDrives = value;
                this.OnPropertyChanged("IsLoadingDrives");
            }
        }

        /// <summary>
        /// Gets or sets the content size.
        /// </summary>
        public long ContentSize
        {
            get
            {
                return this.contentSize;
            }

            set
            {
                this.contentSize = value;
                this.OnPropertyChanged("ContentSize");
            }
        }

        /// <summary>
        /// Gets or sets the recover space description.
        /// </summary>
        public string RecoverSpaceDescription
        {
            get
            {
                return this.recoverSpaceDescription;
            }

            set
            {
                this.recoverSpaceDescription = value;
                this.OnPropertyChanged("RecoverSpaceDescription");
            }
        }

        #endregion

        #region ICommands

        /// <summary>
        /// Gets or sets the recover command.
        /// This property is mapped to the recover command and is called when the user clicks on 'Continue'
        /// </summary>
        public ICommand RecoverCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the cancel recover command.
        /// This property is mapped to the cancel recover command and is called when the user clicks on 'Cancel'
        /// </summary>
        public ICommand CancelRecoverCommand
        {
            get;
            private set;
        }

        #endregion        

        #region Methods

        /// <summary>
        /// Goes to home page.
        /// </summary>
        /// <param name="messageBoxResult">The message box result.</param>
        /// <returns>GoToHomePage</returns>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            // Builds a new home view and view model each time. The message box result is not used.
            var home = new Home { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(home, true);

            return true;
        }

        /// <summary>
        /// Cancels the recover.
        /// </summary>
        /// <param name="o">The o.</param>
        private static void CancelRecover(object o)
        {
            // The Close value is ignored by GoToHomePage.
            GoToHomePage(MessageBoxResult.Close);
        }
        
        /// <summary>
        /// Determines whether this instance can cancel recover the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        /// <c>true</c> if this instance can cancel recover the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanCancelRecover(object o)
        {
            // Always enabled. No condition disables cancelling.
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can recover space] the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can recover space] the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanRecoverSpace(object o)
        {
            // Always enabled. No condition disables the recover command.
            return true;
        }

        /// <summary>
        /// Retrieves the size.
        /// </summary>
        private void RetrieveSize()
        {
            // Init the background worker
            var bgw = new BackgroundWorker();

            // Bind to event corresponding methods
            bgw.DoWork += this.BgwRetrieveSizeDoWork;
            bgw.RunWorkerCompleted += this.BgwRetrieveSizeRunWorkerCompleted;

            // Start the background worker
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Handles the DoWork event of the BackgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs" /> instance containing the event data.</param>
        private void BgwRetrieveSizeDoWork(object sender, DoWorkEventArgs e)
        {
            // The handler is created once, for USB, and reused by later size requests.
            if (this.adrHandler == null)
            {
                this.adrHandler = new AdrHandler(STUIComponents.RecoveryMedia.DeviceType.Usb);
            }

            // Get the content size
            e.Result = this.adrHandler.GetContentSize();
        }

        private void BgwRetrieveSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted");
            // On an error or a non-long result, the description is left as it was and nothing is
            // shown to the user.
            if (e == null || e.Error != null)
            {
                return;
            }

            if (e.Result == null || !(e.Result is long))
            {
                return;
            }

            UILoger.Log("About to set contentSize");
            
            // SizeToTextConverter formats the size, and the text becomes argument {0} of the
            // translated string. ContentSize is not set here.
            this.RecoverSpaceDescription = string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_032"), new SizeToTextConverter().Convert((long)e.Result, null, null, null));
        }

        /// <summary>
        /// Recovers the space.
        /// </summary>
        /// <param name="o">The o.</param>
        private void RecoverSpace(object o)
        {
            // Init the background worker
            var bgw = new BackgroundWorker();

            // Bind the event to the corresponding methods
            bgw.DoWork += this.BgwRecoverDoWork;
            // Each Continue starts its own worker.
            bgw.RunWorkerCompleted += this.BgwRecoverRunWorkerCompleted;

            // Start the background worker
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Called when [BackgroundWorker do work].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void BgwRecoverDoWork(object sender, DoWorkEventArgs e)
        {
            // Run the method to remove all ADR content from the RMC
            e.Result = AdrArchiveCountManagement.DeleteAdrContent();
        }

        /// <summary>
        /// Called when [BackgroundWorker run worker completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void BgwRecoverRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Check whether the ADR content was successfully removed
            bool deleted = false;
            // Any result other than a bool counts as a failed delete.
            if (e.Result is bool)
            {
                deleted = (bool)e.Result;
            }

            // Inform the user
            string message = deleted ? GenericTranslateManager.Instance.getValueByKey("IDS_END_010") : GenericTranslateManager.Instance.getValueByKey("IDS_ERR_036");

            // Both outcomes go back to the home page through the message box callback.
            ViewModelFactory.ShowMessageBox(
            message,
            MessageBoxButton.OK,
            GoToHomePage);
        }
        #endregion
    }
}
