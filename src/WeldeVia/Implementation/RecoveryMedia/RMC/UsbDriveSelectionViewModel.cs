/*
 * Shows the USB drive selection page for recovery media creation, or goes straight to media
 * creation when the image is too large. On the normal path the constructor marks the selection as
 * USB, wires the commands, sets the text, subscribes to removable and external drive events, and
 * starts an abortable worker that creates the handler in USB write mode and reads the content
 * size. When the size arrives it is stored and GetUsbDrivesList is queued; drive events refresh
 * the list only when the worker exists and is idle. Confirming with Yes or canceling calls
 * ClearEvent first, and cancel picks its target from an app setting and the system type.
 */
namespace WeldeVia.Implementation.RecoveryMedia.RMC
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Windows.Input;
    using STUICore.Core;
    using STUICore.Logging;
    using STUIMvvmCommon.ViewModel;
    using STUIViews.Common.Burning;
    using WeldeVia.Helper;
    using STUIComponents.RecoveryMedia;
    using STUIMvvmCommon.View;
    using STUIViews;
    using STUIComponents.FactorySetup;
    using TranslateFrmk;
    using DbrResources.Converters;

    /// <summary>
    /// ViewModel for the Select USB drive page
    /// </summary>
    public class UsbDriveSelectionViewModel : WeldeVia.Implementation.Common.Burning.UsbDriveSelectionBase
    {
        /// <summary>
        /// Assigned in RetrieveRmcSize; it stays null if that method returns early on a canceled
        /// page or is never called, and then the drive events never refresh the list.
        /// </summary>
        AbortableBackgroundWorker bgwRetrieveSize;

        public UsbDriveSelectionViewModel()
        {
            // Set before the size check, so the USB choice is recorded on both paths, including
            // the direct jump to media creation.
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.IsUsb = true;

            // When IsWimTooLarge is true, none of the commands, text, subscriptions or the worker
            // are set up; this view model only triggers the switch to the creation page.
            if (!FactorySetupHandler.IsWimTooLarge())
            {
                this.ValidateDriveCommand = new DelegateCommand<object>(this.ValidateDriveSelection, OnCanValidateDriveSelection);
                this.CancelDriveCommand = new DelegateCommand<object>(this.CancelDriveSelection, OnCanCancelDriveSelection);
                this.IsDriveAvailable = true;
                this.Title = GenericTranslateManager.Instance.getValueByKey("IDS_BURN_011");
                SizeToTextConverter converter = new SizeToTextConverter();
                object sizeValue = converter.Convert(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null, null, null);
                this.Description = string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_021"), sizeValue);
                this.IsCancelVisible = true;
                this.IsLoadingDrives = true;
                STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableDriveDetectionEvent += SystemDeviceHelperRemovableDriveDetectionEvent;
                STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += DriveSelectionViewModelExternalDriveDetectionEvent;
                RetrieveRmcSize();
            }
            else
            {
                //Wim to large?! skipping media creation in Usb Drive Selection.
                MediaCreationView newControl = new MediaCreationView();
                newControl.VM = new MediaCreationViewModel();
                // The sub-view is switched from within this constructor, before any drive list
                // exists for this page.
                ViewBase.ChangeSubView(newControl, true);
            }
        }

        ~UsbDriveSelectionViewModel()
        {
            // Unsubscribes and stops the worker on finalization; the confirm and cancel paths have
            // already called ClearEvent.
            this.ClearEvent();
        }
        #region ICommand

        /// <summary>
        /// Gets or sets ValidateDriveCommand
        /// </summary>
        public ICommand ValidateDriveCommand { get; set; }

        /// <summary>
        /// Gets or sets CancelDriveCommand
        /// </summary>
        public ICommand CancelDriveCommand { get; set; }

        #endregion

        #region Event
         /// <summary>
        /// Clears the event.
        /// </summary>
        public override void ClearEvent()
        {
            // Aborts a size read still in progress and disposes the worker before removing both
            // device event handlers.
            this.Cleanup();
          STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableDriveDetectionEvent -= SystemDeviceHelperRemovableDriveDetectionEvent;
          STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -= DriveSelectionViewModelExternalDriveDetectionEvent;
        }
        #endregion

        #region Functions
        /// <summary>
        /// clean any object or flag when navigating from a page to anotehr
        /// </summary>
        protected override void Cleanup()
        {
            base.Cleanup();

            if (bgwRetrieveSize != null)
            {
                if (bgwRetrieveSize.IsBusy)
                {
                    UILoger.Log("Worker to Content Size Aborting .. ", LogLevelEnum.DEBUG);
                    // Only a busy worker is aborted; an idle one is only disposed.
                    bgwRetrieveSize.Abort();
                }
                bgwRetrieveSize.Dispose();
            }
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
        /// System device helper removable drive detection event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The 
        /// STUICore.Core.DeviceDetectionEventArgs.</param>
        private void SystemDeviceHelperRemovableDriveDetectionEvent(object sender, STUICore.Core.DeviceDetectionEventArgs args)
        {
            // An event that arrives after the page was canceled is ignored.
            if (this.IsCancel())
            {
                UILoger.Log("System Device Helper Removable DriveDetection Event Canceled .. ", LogLevelEnum.TRACE);
                return;
            }
            // Skipped while the size worker runs, because its completion queues GetUsbDrivesList
            // itself; the two trace messages record which branch was taken.
            if (bgwRetrieveSize != null && !bgwRetrieveSize.IsBusy)
            {
                UILoger.Log("#### GetUsbDrivesList", LogLevelEnum.TRACE);
                this.GetUsbDrivesList(null);
            }
            else
            {
                UILoger.Log("#### No GetUsbDrivesList", LogLevelEnum.TRACE);
            }
        }

        /// <summary>
        /// Treats external drives with the same rules as removable ones.
        /// </summary>
        private void DriveSelectionViewModelExternalDriveDetectionEvent(object sender, STUICore.Core.DeviceDetectionEventArgs args)
        {
            if (this.IsCancel())
            {
                UILoger.Log("System Device Helper Removable DriveDetection Event Canceled .. ", LogLevelEnum.TRACE);
                return;
            }
            if (bgwRetrieveSize != null && !bgwRetrieveSize.IsBusy)
            {
                this.GetUsbDrivesList(null);
            }
        }

        private void RetrieveRmcSize()
        {
            // Does nothing if the page is already canceled, which leaves bgwRetrieveSize null.
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve Rmc Size Info Canceled .. ", LogLevelEnum.TRACE);
                return;
            }

            bgwRetrieveSize = new AbortableBackgroundWorker();
            bgwRetrieveSize.DoWork += BgwRetrieveSizeDoWork;
            bgwRetrieveSize.RunWorkerCompleted += BgwRetrieveSizeRunWorkerCompleted;
            bgwRetrieveSize.RunWorkerAsync();
        }

        /// <summary>
        /// Checks cancellation again on the worker thread; setting Cancel makes the completion
        /// handler see Cancelled and return.
        /// </summary>
        private void BgwRetrieveSizeDoWork(object sender, DoWorkEventArgs e)
        {
            if (this.IsCancel())
            {
                UILoger.Log("Retrieve Size Info Canceled .. ", LogLevelEnum.TRACE);
                e.Result = null;
                e.Cancel = true;
                return;
            }

            try
            {
                // Unlike the OS media page, the handler is started in write mode, and no
                // RefreshDrives call is made before the size is read.
                if (RecoveryMediaHdler == null)
                {
                    RecoveryMediaHdler = new RecoveryMediaHandler();

                    RecoveryMediaHdler.SetDeviceType(DeviceType.Usb);
                    RecoveryMediaHdler.StartMediaDetection(ArchiverMode.ArchiverModeWrite);
                }
                // On success e.Result holds the boxed long; on any exception it is null and the
                // page keeps no content size.
                long contentSize = RecoveryMediaHdler.GetContentSize();
                e.Result = contentSize;
            }
            catch (Exception ex)
            {
                UILoger.Log("USBDriveSelectionViewModel : BgwRetrieveSizeDoWork" + ex.Message + "Stack " + ex.StackTrace, LogLevelEnum.ERROR);
                e.Result = null;

            }
        }
        private void BgwRetrieveSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted",LogLevelEnum.DEBUG);

            // Cancellation is tested before e.Result is read, because Result throws on a cancelled
            // run.
            if (e.Cancelled || this.IsCancel())
            {
                UILoger.Log("Retrieve Size Info Canceled .. ", LogLevelEnum.TRACE);
                return;
            }

            //Get the content size
            if (e.Result == null || !(e.Result is long))
            {
                // A null or non-long result ends here, with no message and no drive list request.
                return;
            }

            UILoger.Log("About to set contentSize", LogLevelEnum.DEBUG);
            this.ContentSize = (long)e.Result;

            UILoger.Log("About to call GetUsbDrivesList", LogLevelEnum.DEBUG);
            // The list is loaded on the thread pool with a null state, after ContentSize has been
            // stored.
            System.Threading.ThreadPool.QueueUserWorkItem(this.GetUsbDrivesList,null);
        }

        /// <summary>
        /// Called when the user validate the drive selection
        /// </summary>
        /// <param name="o">
        /// The parameter
        /// </param>
        private void ValidateDriveSelection(object o)
        {
            // Creation starts only after the user confirms in ConfirmCreationCallback.
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_RMC_003"), STUIMvvmCommon.Service.MessageBoxButton.YesNoCancel, ConfirmCreationCallback);
        }

        private bool ConfirmCreationCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            // Only Yes proceeds; other answers keep the page and its subscriptions. True is
            // returned for every answer.
            if (messageBoxResult == STUIMvvmCommon.Service.MessageBoxResult.Yes)
            {
                this.ClearEvent();
                // The chosen drive is stored in the shared application environment before the
                // creation page and its view model are built.
                ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = this.SelectedDrive;
                MediaCreationView newControl = new MediaCreationView();
                newControl.VM = new MediaCreationViewModel();
                ViewBase.ChangeSubView(newControl, true);
            }

            return true;
        }

        /// <summary>
        /// Called when the user cancel the drive selection
        /// </summary>
        /// <param name="o">
        /// The parameter
        /// </param>
        private void CancelDriveSelection(object o)
        {
            this.ClearEvent();
            // Example: with penfoldRmcMedia set to "0" on a tablet system, the user goes back to
            // Home in the main view; when the key is missing the lookup gives null, which is not
            // "0", so device-type selection is shown.
            if (ConfigurationManager.AppSettings["penfoldRmcMedia"] == "0"
                && EnvironmentHelper.IsTabletSystem())
            {
                Home newControl = new Home();
                newControl.VM = new HomeViewModel();
                ViewBase.ChangeMainView(newControl, true);
            }
            else
            {
                DeviceTypeSelectionView newControl = new DeviceTypeSelectionView();
                newControl.VM = new DeviceTypeSelectionViewModel();
                ViewBase.ChangeSubView(newControl, true);
            }
        }
        #endregion
    }
}
