namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Input;

    using DbrResources.Converters;
    using STUICore.Logging;
    using STUICore.RecoveryMedia.Adr;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using ViewBase = STUIMvvmCommon.View.ViewBase;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Common.Burning;
    using WeldeVia.Implementation.Common.Burning;
    using TranslateFrmk;

    /// <summary>
    /// The View model for the adr excluded items view.
    /// </summary>
    public class ExcludedViewViewModel : ViewModelBase
    {
        #region Private Members

        /// <summary>
        /// The ADR Handler
        /// </summary>
        private AdrHandler adrHandler;

        /// <summary>
        /// The content size
        /// </summary>
        private long contentSize;

        /// <summary>
        /// a boolean used for the loading drive animation
        /// </summary>
        private bool isLoadingDrives;

        /// <summary>
        /// a string used for the recover space description
        /// </summary>
        private string recoverSpaceDescription;

        /// <summary>
        /// The selected drive
        /// </summary>
        private STUICore.RecoveryMedia.RmcDrvInfo selectedDrive;

        /// <summary>
        /// The selected index
        /// </summary>
        private int selectedIndex;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ExcludedViewViewModel class.
        /// </summary>
        public ExcludedViewViewModel()
        {
            // Creates the command
            this.BackCommand = new DelegateCommand<object>(this.CancelRecover, OnCanCancelRecover);

            // The size is fetched on a background worker and fills RecoverSpaceDescription later.
            // The excluded items, however, are read synchronously, so the view opens with the list
            // already filled.
            this.RetrieveSize();
            this.LoadExcludedItems();
        }

        #endregion

        #region ICommands

        /// <summary>
        /// Gets or sets the back command.
        /// This property is mapped to the back command and is called when the user clicks on 'Back'
        /// </summary>
        public ICommand BackCommand
        {
            get;
            set;
        }

        #endregion

        #region Public Properties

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
        /// Gets or sets the excluded list.
        /// This property represents the list of items that were excluded from the archive.
        /// </summary>
        public ObservableCollection<ExcludedDescItem> ExcludedList
        {
            // This property raises no change notification. It is only assigned in the constructor,
            // before the view binds, and later changes must go through the ObservableCollection
            // itself.
            get;
            set;
        }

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

        /// <summary>
        /// Gets or sets the selected drive.
        /// </summary>
        public STUICore.RecoveryMedia.RmcDrvInfo SelectedDrive
        {
            get
            {
                return this.selectedDrive;
            }

            set
            {
                this.selectedDrive = value;

                this.OnPropertyChanged("SelectedDrive");
            }
        }

        /// <summary>
        /// Gets or sets the selected index.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                this.selectedIndex = value;
                this.OnPropertyChanged("SelectedIndex");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether this instance can cancel recover the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns>
        /// <c>true</c> if this instance can cancel recover the specified o; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanCancelRecover(object o)
        {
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
            return true;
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
            // Any result that is not a bool, including null, is reported to the user as a failed
            // deletion.
            if (e.Result is bool)
            {
                deleted = (bool)e.Result;
            }

            // Inform the user
            string message = deleted ? GenericTranslateManager.Instance.getValueByKey("IDS_ADR_012") : GenericTranslateManager.Instance.getValueByKey("IDS_ADRLGG_018");

            // Whichever message is shown, confirming it returns to the disclaimer view.
            ViewModelFactory.ShowMessageBox(
            message,
            MessageBoxButton.OK,
            this.GoToHomePage);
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
            // The handler is created once per instance, for the USB device type, on the worker
            // thread.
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
            // Failures end silently here: no message is shown and RecoverSpaceDescription keeps
            // its previous value.
            if (e == null)
            {
                return;
            }

            // e.Error is tested first because reading e.Result after the worker threw raises an
            // exception instead of returning a value.
            if (e.Error != null || e.Result == null || !(e.Result is long))
            {
                return;
            }

            UILoger.Log("About to set contentSize");
            
            // The converted size is passed as the single format argument of the translated
            // IDS_ERR_031 text.
            this.RecoverSpaceDescription = string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_031"), new SizeToTextConverter().Convert((long)e.Result, null, null, null));
        }

        /// <summary>
        /// Cancels the recover.
        /// </summary>
        /// <param name="o">The o.</param>
        private void CancelRecover(object o)
        {
            // Back reuses the message box callback with a Close result. The callback ignores that
            // result and opens the disclaimer view.
            this.GoToHomePage(MessageBoxResult.Close);
        }

        /// <summary>
        /// Goes to home page.
        /// </summary>
        /// <param name="messageBoxResult">The message box result.</param>
        /// <returns>GoToHomePage</returns>
        private bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            // A new disclaimer view model is created each time, so returning never reuses an
            // earlier instance.
            var disclaimer = new DisclaimerView { VM = new DisclaimerViewModel() };
            ViewBase.ChangeSubView(disclaimer, true);

            return true;            
        }

        /// <summary>
        /// Loads the excluded items.
        /// </summary>
        private void LoadExcludedItems()
        {
            // A new collection is built on every call. If no item is over the archive limit, the
            // list stays empty.
            this.ExcludedList = new ObservableCollection<ExcludedDescItem>();

            // Get all archiving information stored in the RMC
            AdrArchivingInfos adrArchivInfos = AdrArchiveCountManagement.GetAdrArchivingInfos();

            // Parse all items over the archive limit
            foreach (DescItem descItem in adrArchivInfos.GetOverArchiveLimitItems())
            {
                // Items without archiving events keep DateTime.MinValue, which becomes an empty
                // date string. Formatting with the invariant culture gives a fixed month/day/year
                // then 24-hour time pattern, whatever the user's locale.
                DateTime descDateTime = DateTime.MinValue;
                // The last event in the list is taken as the latest, so this relies on
                // ArchivingEvents being kept in chronological order.
                if (descItem.ArchivingEvents.Count > 0)
                {
                    // Get the latest date for this description archiving events
                    descDateTime = descItem.ArchivingEvents[descItem.ArchivingEvents.Count - 1].Date;
                }

                // Format the date using the invariant culture
                string descDate = descDateTime == DateTime.MinValue ? string.Empty : descDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // Store the description and the associated latest date in the view model
                this.ExcludedList.Add(new ExcludedDescItem
                {
                    Description = descItem.Desc,
                    LastArchivingDate = descDate
                });
            }
        }

        /// <summary>
        /// Recovers the space.
        /// </summary>
        /// <param name="o">The Object.</param>
        private void RecoverSpace(object o)
        {
            // Save the selected drive
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = this.SelectedDrive;

            // Show the processing view
            var mediaCreationView = new MediaCreationView { VM = new MediaCreationViewModel() };
            // The processing view is shown before the worker starts, so it stays visible while
            // DeleteAdrContent runs. The completion message then leads back to the disclaimer.
            ViewBase.ChangeSubView(mediaCreationView, true);

            // Init the background worker
            var bgw = new BackgroundWorker();

            // Bind the event to the corresponding methods
            bgw.DoWork += this.BgwRecoverDoWork;
            bgw.RunWorkerCompleted += this.BgwRecoverRunWorkerCompleted;

            // Start the background worker
            bgw.RunWorkerAsync();
        }
        #endregion
    }
}
