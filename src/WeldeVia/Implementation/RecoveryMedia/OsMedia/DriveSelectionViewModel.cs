/*
 * Shows the optical-drive selection page for OS media and moves the user on to media creation or
 * back to device-type selection. The constructor wires three commands, sets the page text,
 * subscribes to optical drive and media detection events and then starts RetrieveRmcSize. A
 * BackgroundWorker creates the recovery media handler in optical mode and reads the content size.
 * On completion it stores ContentSize and queues GetOpticalDrivesList on the thread pool, or shows
 * an error box that returns to Home. Validate and cancel both call ClearEvent before switching
 * views, so the device helper stops calling into this page.
 */
namespace WeldeVia.Implementation.RecoveryMedia.OsMedia
{
    using System;
    using System.Windows.Input;
    using STUICore.Core;
    using STUIMvvmCommon.ViewModel;
    using STUIMvvmCommon.View;
    using STUIViews.Common.Burning;
    using STUIViews;
    using STUICore.Logging;
    using System.ComponentModel;
    using DbrResources.Converters;
    using TranslateFrmk;
    using STUIComponents.RecoveryMedia;

    /// <summary>
    /// ViewModel for the Select CD/DVD drive page
    /// </summary>
    public class DriveSelectionViewModel : WeldeVia.Implementation.Common.Burning.OddDriveSelectionBase
    {
        public DriveSelectionViewModel()
        {
            this.ValidateDriveCommand = new DelegateCommand<object>(this.ValidateDriveSelection, OnCanValidateDriveSelection);
            this.CancelDriveCommand = new DelegateCommand<object>(this.CancelDriveSelection, OnCanCancelDriveSelection);
            this.ShowSupportedMediaPopupCommand = new DelegateCommand<object>(this.OpenSupportedMediaPopup);
            this.IsDriveAvailable = true;
            this.Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_012");
            SizeToTextConverter converter = new SizeToTextConverter();
            // The size in the description comes from the rescue-disk selection and is turned into
            // text by SizeToTextConverter, with null passed for the type, parameter and culture
            // arguments.
            object sizeValue = converter.Convert(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null, null, null);
            this.Description = string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_021"), sizeValue);
            this.IsCancelVisible = true;
            this.IsLoadingDrives = true;

            //Subcribing to the event that detects when a tray is close
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
            // A media insertion only updates the information of the drive carried in the event
            // args; it does not rebuild the whole drive list.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += OpticalMediaDetectionEvent;

            // Starts after the subscriptions, so detection events can arrive before the handler
            // exists; SystemDeviceHelperOpticalDriveDetectionEvent ignores them until the worker
            // has created it.
            RetrieveRmcSize();
        }

        ~DriveSelectionViewModel()
        {
            // Unsubscribes on finalization; the navigation commands have already called ClearEvent
            // before leaving the page.
            this.ClearEvent();
        }
        #region ICommand

        /// <summary>
        /// Gets or sets ValidateDriveCommand
        /// </summary>
        public ICommand ValidateDriveCommand { get; private set; }

        /// <summary>
        /// Gets or sets CancelDriveCommand
        /// </summary>
        public ICommand CancelDriveCommand { get; private set; }

        /// <summary>
        /// Gets or sets ShowSupportedMediaPopupCommand
        /// </summary>
        public ICommand ShowSupportedMediaPopupCommand
        {
            get;
            set;
        }
        #endregion

        #region Event
        /// <summary>
        /// Clears the event.
        /// </summary>
        public override void ClearEvent()
        {
            // The handlers are removed with the same methods that were added in the constructor;
            // calling ClearEvent again, as the finalizer does after a navigation, only repeats
            // these removals.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= this.OpticalMediaDetectionEvent;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Ignores which button was pressed and replaces the main view, not a sub-view, with a new
        /// Home page, returning true in every case.
        /// </summary>
        private static bool BurningEngineErrorCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            Home newHome = new Home();
            newHome.VM = new HomeViewModel();
            ViewBase.ChangeMainView(newHome, true);
            return true;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Check to check if the option ValidateDriveSelection is available
        /// </summary>
        /// <param name="o">The parameter.</param>
        /// <returns>
        /// A value indicating whether ValidateDriveSelection is enabled.
        /// </returns>
        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Check to check if the option  CancelDriveSelection is available
        /// </summary>
        /// <param name="o">The parameter.</param>
        /// <returns>
        /// A value indicating whether  CancelDriveSelection is enabled.
        /// </returns>
        private static bool OnCanCancelDriveSelection(object o)
        {
            return true;
        }


        /// <summary>
        /// Needs both a selected drive and a created handler, otherwise the command does nothing.
        /// The media type read for the drive letter goes to the popup's view model, and ShowDialog
        /// blocks until the popup is closed.
        /// </summary>
        private void OpenSupportedMediaPopup(object obj)
        {
            //Open the popup displaying the supported media
            if (this.SelectedDrive != null && this.RecoveryMediaHdler != null)
            {
                uint mediatype = this.RecoveryMediaHdler.GetDeviceMediaType(this.SelectedDrive.DriveLetter);
                SupportedMediaPopup tmp = new SupportedMediaPopup();
                tmp.VM = new WeldeVia.Implementation.Common.Burning.SuppportedMediaViewModel(mediatype);
                tmp.ShowInTaskbar = false;
                tmp.ShowDialog();
            }
        }

        /// <summary>
        /// On Optical Media Detection Event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Event args</param>
        private void OpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs args)
        {
            UpdateOpticalMediaInformation(args.DrvInfo);
        }

        /// <summary>
        /// Drive tray opening event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The DeviceDetectionEventArgs.</param>
        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // The handler is created by the size worker, so drive events that arrive before it
            // exists are dropped.
            if (RecoveryMediaHdler == null)
            {
                return;
            }

            //Refresh tray data in case a driver has been added/removed
            RecoveryMediaHdler.RefreshDrives();

            // Refreshes first and then rebuilds the list, passing null as the state argument, as
            // the thread-pool call after the size read does.
            GetOpticalDrivesList(null);
        }

        private void RetrieveRmcSize()
        {
            BackgroundWorker bgwRetrieveSize = new BackgroundWorker();
            bgwRetrieveSize.DoWork += BgwRetrieveSizeDoWork;
            bgwRetrieveSize.RunWorkerCompleted += BgwRetrieveSizeRunWorkerCompleted;
            bgwRetrieveSize.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. A handler is created only if none exists yet; it is set to
        /// optical devices, started in read mode and given a first drive refresh before the size is
        /// read.
        /// </summary>
        private void BgwRetrieveSizeDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (RecoveryMediaHdler == null)
                {
                    RecoveryMediaHdler = new RecoveryMediaHandler();

                    RecoveryMediaHdler.SetDeviceType(DeviceType.Odd);
                    RecoveryMediaHdler.StartMediaDetection(ArchiverMode.ArchiverModeRead);
                    RecoveryMediaHdler.RefreshDrives();
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                UILoger.LogErrorStringFormatted("An error occurred while initializing ComSyrevanArchiver ({0}): {1}", comEx.ErrorCode,comEx.Message);
                // Returns without setting e.Result, so it stays null and the completion handler
                // shows the restart message.
                return;
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("An error occurred while initializing ComSyrevanArchiver: {0}", ex.Message);
                // false is not a long, so the completion handler treats it as a failure, the same
                // as the null left by the COM branch.
                e.Result = false;
                return;
            }

            try
            {
                // On success e.Result holds the boxed size; any exception here sets it to false
                // and leads to the error message.
                e.Result = RecoveryMediaHdler.GetContentSize();
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("An error occurred while retrieving RMC Size ComSyrevanArchiver: {0}", ex.Message);
                e.Result = false;
            }
        }

        private void BgwRetrieveSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When the worker was started from the UI thread, this handler runs back on that
            // thread. Example: a successful read leaves a boxed long such as 4294967296 in
            // e.Result, which is stored as ContentSize; a null or false result stops here with a
            // message box whose callback returns to Home.
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted");

            //Get the content size
            if (e.Result == null || !(e.Result is long))
            {
                //Displaying a message box
                ViewModelFactory.ShowMessageBox("The burning engine was not able to start, please restart the application", STUIMvvmCommon.Service.MessageBoxButton.OK, BurningEngineErrorCallback);
                return;
            }

            UILoger.Log("About to set contentSize");
            this.ContentSize = (long)e.Result;

            UILoger.Log("About to call GetOpticalDrivesList");
            // Drive enumeration goes to the thread pool so it does not block the thread running
            // this handler, and it only starts once ContentSize is set.
            System.Threading.ThreadPool.QueueUserWorkItem(this.GetOpticalDrivesList);
        }

        /// <summary>
        /// Called when the user validate the drive selection
        /// </summary>
        /// <param name="o">
        /// The parameter
        /// </param>
        private void ValidateDriveSelection(object o)
        {
            // Detaches from device events before leaving, so a tray or media change cannot update
            // this page after navigation.
            this.ClearEvent();
            // Stores the chosen drive in the shared application environment before the media
            // creation page and its view model are built.
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = this.SelectedDrive;
            MediaCreationView newControl = new MediaCreationView();
            newControl.VM = new MediaCreationViewModel();
            ViewBase.ChangeSubView(newControl, true);
        }

        /// <summary>
        /// Called when the user cancel the drive selection
        /// </summary>
        /// <param name="o">
        /// The parameter
        /// </param>
        private void CancelDriveSelection(object o)
        {
            // Goes back to device-type selection; the new DeviceTypeSelectionViewModel sets
            // IsOnUsb to true again in its constructor.
            this.ClearEvent();
            DeviceTypeSelectionView newControl = new DeviceTypeSelectionView();
            newControl.VM = new DeviceTypeSelectionViewModel();
            ViewBase.ChangeSubView(newControl, true);
        }
        #endregion
    }
}
