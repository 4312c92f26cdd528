namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Threading;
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
    /// This view model manages the view of DriveSelection.
    /// It is used to enable drive selection to create the recovery media
    /// Available through the ADR, the RDiSc, etc
    /// </summary>
    public class DriveSelectionViewModel : OddDriveSelectionBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DriveSelectionViewModel class.
        /// </summary>
        public DriveSelectionViewModel()
        {
            // Create the commands
            this.ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
            this.CancelDriveCommand = new DelegateCommand<object>(CancelDriveSelection, OnCanCancelDriveSelection);
            // No can-execute callback is given. The popup itself checks for a selected drive and
            // an initialised handler before it opens.
            this.ShowSupportedMediaPopupCommand = new DelegateCommand<object>(OpenSupportedMediaPopup);

            // Init the property
            this.IsDriveAvailable = true;

            // Define the title of the view
            this.Title = TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_013");

            // Define the description of the view
            SizeToTextConverter sizeConverter = new SizeToTextConverter();
            // The description shows the content size taken from RescueDiskUserSelection. It is not
            // the size later computed by RetrieveRmcSize, which only arrives once the background
            // worker completes.
            object sizekB = sizeConverter.Convert(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null, null, null);
            this.Description = string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_021"), sizekB);

            // Allow the cancel action
            this.IsCancelVisible = true;

            // Enable the loading animation
            this.IsLoadingDrives = true;

            // Register to the events
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += this.SystemDeviceHelperOpticalDriveDetectionEvent;
            // Both handlers stay attached to the process-wide SystemDeviceHelper until ClearEvent
            // runs. Cancel, validate and the engine error path each call it before changing view,
            // so this instance stops reacting to device changes once it is left.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += this.OpticalMediaDetectionEvent;

            // Launch the init
            this.RetrieveRmcSize();
        }
        #endregion

        #region ICommands

        /// <summary>
        /// Gets or sets the validate drive command.
        /// This property is mapped to the validate drive command and is called when the user clicks on 'Continue'
        /// </summary>
        public ICommand ValidateDriveCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the cancel drive command.
        /// This property is mapped to the cancel drive command and is called when the user clicks on 'Cancel'
        /// </summary>
        public ICommand CancelDriveCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the show supported media popup command.
        ///  This property is mapped to the show supported media popup command and is called when the user clicks on the image
        /// </summary>
        public ICommand ShowSupportedMediaPopupCommand
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method is overriden to let the derivate class (DisFix, RecoverSpace, DriveSelection, OptionsAppCre) 
        /// manage their private members and event (de)registration
        /// </summary>
        public override void ClearEvent()
        {
            // Un-register from the event
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= this.SystemDeviceHelperOpticalDriveDetectionEvent;
            // Every unsubscription here must mirror a subscription made in the constructor, or a
            // handler stays attached after the view is left.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= this.OpticalMediaDetectionEvent;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Can validate the drive selection.
        /// </summary>
        /// <returns>
        /// A boolean indicating whether the validation can be done
        /// </returns>
        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Can cancel the drive selection.
        /// </summary>
        /// <returns>
        /// A boolean indicating whether the cancellation can be done
        /// </returns>
        private static bool OnCanCancelDriveSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Opens the supported media popup.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OpenSupportedMediaPopup(object obj)
        {
            // The handler is created on the background worker, so it is still null if the image is
            // clicked before initialisation finishes. In that case, and when no drive is selected,
            // nothing is shown.
            if (this.SelectedDrive != null && this.RecoveryMediaHdler != null)
            {
                uint mediaType = this.RecoveryMediaHdler.GetDeviceMediaType(this.SelectedDrive.DriveLetter);
                var dlg = new SupportedMediaPopup { VM = new SuppportedMediaViewModel(mediaType), ShowInTaskbar = false };
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Optical media detection event management
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">Event's arguments</param>
        private void OpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs args)
        {
            if (args != null)
            {
                // Update the media information
                this.UpdateOpticalMediaInformation(args.DrvInfo);
            }
        }

        /// <summary>
        /// Optical drive detection event management
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">Event's arguments</param>
        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // Drive detection events can arrive before the worker has created the handler. They
            // are ignored until then, and the first drive list is requested once the content size
            // is known.
            if (this.RecoveryMediaHdler == null)
            {
                return;
            }

            // The handler's drive information is refreshed first, so the list rebuilt next
            // reflects the newly detected drives.
            this.RecoveryMediaHdler.RefreshDrives();

            // Refresh drive list
            this.GetOpticalDrivesList(null);
        }

        /// <summary>
        /// Retrieves the rmc size.
        /// </summary>
        private void RetrieveRmcSize()
        {
            // Init the background worker
            var bgw = new BackgroundWorker();

            // Bind to event corresponding methods
            bgw.DoWork += this.BgwRetrieveSizeDoWork;
            // RunWorkerCompleted is raised through the synchronization context captured by
            // RunWorkerAsync. When the worker is started from the UI thread, the completion
            // handler can show dialogs and set bound properties directly.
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
            try
            {
                // The handler is created only once per instance. Device type, media detection and
                // drive refresh are set up in this order before any other call uses it.
                if (this.RecoveryMediaHdler == null)
                {
                    this.RecoveryMediaHdler = new RecoveryMediaHandler();

                    // Set the device type
                    this.RecoveryMediaHdler.SetDeviceType(DeviceType.Odd);

                    // Start the Optical Media Detection (floppy, CD, DVD and BD)
                    this.RecoveryMediaHdler.StartMediaDetection(ArchiverMode.MODE_ODM);

                    // Refresh Optical Drives informations 
                    this.RecoveryMediaHdler.RefreshDrives();
                }
            }
            catch (COMException comexception)
            {
                // A COM failure returns without setting e.Result, which stays null. The completion
                // handler treats null the same as the false set by other failures and shows the
                // engine error.
                UILoger.LogErrorStringFormatted("An error occurred while initializing ComSyrevanArchiver ({0}): {1}", comexception.ErrorCode, comexception.Message);
                return;
            }
            catch (Exception exception)
            {
                UILoger.LogErrorStringFormatted("An error occurred while initializing ComSyrevanArchiver: {0} {1}", exception.Message, exception.StackTrace);
                e.Result = false;
                return;
            }

            try
            {
                // The completion handler accepts only a boxed long. False, or a size returned as
                // any other numeric type, counts as failure.
                e.Result = this.RecoveryMediaHdler.GetContentSize();
            }
            catch (Exception exception)
            {
                UILoger.LogErrorStringFormatted("An error occurred while retrieving RMC Size ComSyrevanArchiver: {0} {1}", exception.Message, exception.StackTrace);
                e.Result = false;
            }
        }

        private void BgwRetrieveSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted");
            // This covers both the null result left by a COM failure and the false result set by
            // any other failure.
            if (e.Result == null || !(e.Result is long))
            {
                // Error, inform the user the the engine cannot start and ask to exit the application
                ViewModelFactory.ShowMessageBox(
                    "The burning engine was not able to start, please restart the application",
                    MessageBoxButton.OK,
                    this.BurningEngineErrorCallback);
                return;
            }

            UILoger.Log("About to set contentSize");

            this.ContentSize = (long)e.Result;

            // Get Optical drive list
            UILoger.Log("About to call GetOpticalDrivesList");

            // This method need to be done in the ThreadPool, otherwise it will never return
            ThreadPool.QueueUserWorkItem(this.GetOpticalDrivesList);
        }

        /// <summary>
        /// The message box result is ignored and true is always returned. This view model detaches
        /// from device events and the whole main view goes back to Home.
        /// </summary>
        private bool BurningEngineErrorCallback(MessageBoxResult messageBoxResult)
        {
            this.ClearEvent();
            Home view = new Home() { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(view, true);

            return true;
        }

        /// <summary>
        /// Cancels the drive selection.
        /// </summary>
        /// <param name="o">The object corresponding to the command parameter. Should be null in our case.</param>
        private void CancelDriveSelection(object o)
        {
            // Events are cleared before switching views so that drive changes no longer refresh
            // this instance.
            this.ClearEvent();
            var deviceTypeSelectionView = new DeviceTypeSelectionView { VM = new DeviceTypeSelectionViewModel() };
            ViewBase.ChangeSubView(deviceTypeSelectionView, true);
        }

        /// <summary>
        /// Validates the drive selection.
        /// </summary>
        /// <param name="o">The object corresponding to the command parameter. Should be null in our case.</param>
        private void ValidateDriveSelection(object o)
        {
            // Unregister from event
            this.ClearEvent();

            // Save the selected drive
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = this.SelectedDrive;

            // Show the media creation view
            var recoverSpaceView = new MediaCreationView
            {
                VM = new MediaCreationViewModel()
            };
            
            // The selected drive is written to the shared ApplicationEnvironment before the next
            // view model is constructed. If nothing was selected, null is stored, since validation
            // is always enabled.
            ViewBase.ChangeSubView(recoverSpaceView, true);
        } 
        #endregion
    }
}
