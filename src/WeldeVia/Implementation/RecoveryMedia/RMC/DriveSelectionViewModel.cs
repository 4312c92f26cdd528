/*
 * Runs the optical drive selection step for recovery media on top of OddDriveSelectionBase. When
 * FactorySetupHandler.IsWimTooLarge() is false, the constructor builds the commands and the
 * localized texts, subscribes to optical drive and media detection events, and starts a
 * BackgroundWorker. That worker creates the recovery media handler once, queries the content size,
 * and then hands drive listing to the thread pool. If startup fails, a message box leads back to
 * the Home view. Validate and Cancel both unsubscribe the detection events before switching views,
 * as ClearEvent does. When the WIM is too large, the constructor skips all of this and switches to
 * media creation.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using DbrResources.Converters;
using STUICore.Core;
using STUICore.Logging;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.Common.Burning;
using STUIViews;
using STUIViews.Common.Burning;
using STUIMvvmCommon.View;
using TranslateFrmk;
using STUIComponents.FactorySetup;

namespace WeldeVia.Implementation.RecoveryMedia.RMC
{
    public class DriveSelectionViewModel : OddDriveSelectionBase
    {
        #region constructeurs

        public DriveSelectionViewModel()
        {
            if (!FactorySetupHandler.IsWimTooLarge())
            {
                ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
                CancelDriveCommand = new DelegateCommand<object>(CancelDriveSelection, OnCanCancelDriveSelection);
                ShowSupportedMediaPopupCommand = new DelegateCommand<object>(OpenSupportedMediaPopup);

                IsDriveAvailable = true;
                //Set Windows Title
                Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_BURN_011");
                // The converter is called with null type, parameter and culture, and only the size
                // value is used; the size comes from RescueDiskUserSelection, not from the
                // recovery media selection.
                SizeToTextConverter sizeToText = new SizeToTextConverter();
                object contentSizeText = sizeToText.Convert(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null, null, null);
                Description = String.Format(CultureInfo.CurrentCulture, GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_021"), contentSizeText); //Insert the Recovery CD

                IsCancelVisible = true;
                IsLoadingDrives = true;
                // These subscriptions on the shared device helper must be undone by ClearEvent,
                // ValidateDriveSelection or CancelDriveSelection, otherwise the handlers keep
                // firing after the view is gone.
                STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
                STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += OpticalMediaDetectionEvent;
                    // If the drive is empty, insert a datadisk and put it back, the dataType would not be updated anymore    => TECH1_USERSTORIES-3106
                RetrieveRmcSize();
            }
            else
            {
                // In this branch no commands are created and no events are subscribed, so the
                // command properties stay null.
                var mediaCreation = new MediaCreationView() { VM = new MediaCreationViewModel() };
                ViewBase.ChangeSubView(mediaCreation);
            }
        }

        #endregion;

        #region Properties

        public ICommand ValidateDriveCommand { get; set; }

        public ICommand CancelDriveCommand { get; set; }

        public ICommand ShowSupportedMediaPopupCommand { get; set; }

        #endregion;

        public override void ClearEvent()
        {
            STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= OpticalMediaDetectionEvent;
        }

        #region Callbacks

        /// <summary>
        /// Ignores which button was pressed: it always replaces the main view with a new Home view
        /// and returns true.
        /// </summary>
        private static bool BurningEngineErrorCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            Home homeView = new Home();
            homeView.VM = new HomeViewModel();
            ViewBase.ChangeMainView(homeView);
            return true;
        }

        #endregion;

        #region commands

        private static bool OnCanValidateDriveSelection(object o)
        {
            return (true);
        }

        private static bool OnCanCancelDriveSelection(object o)
        {
            return (true);
        }

        private void OpenSupportedMediaPopup(object obj)
        {
            // The handler is null until the background worker has created it, so the popup cannot
            // open before startup finishes or with no drive selected.
            if (SelectedDrive == null || RecoveryMediaHdler == null)
            {
                return;
            }
            // The media type of the selected drive is handed to the popup's view model; ShowDialog
            // blocks until the popup closes.
            uint mediaType = RecoveryMediaHdler.GetDeviceMediaType(SelectedDrive.DriveLetter);

            SupportedMediaPopup win = new SupportedMediaPopup { VM = new SuppportedMediaViewModel(mediaType) };
            win.ShowInTaskbar = false;
            win.ShowDialog();
        }

        #endregion;

        #region methodes

        private void OpticalMediaDetectionEvent(object sender, STUICore.Core.MediaDetectionEventArgs args)
        {
            UpdateOpticalMediaInformation(args.DrvInfo);
        }

        /// <summary>
        /// On drive arrival or removal, the handler's drive list is refreshed first and then the
        /// list is rebuilt; null is passed because GetOpticalDrivesList also serves as a thread
        /// pool callback.
        /// </summary>
        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (RecoveryMediaHdler == null)
            {
                return;
            }

            RecoveryMediaHdler.RefreshDrives();
            GetOpticalDrivesList(null);
        }

        private void RetrieveRmcSize()
        {
            // The handler setup and size query run off the caller's thread; the completion handler
            // takes over once DoWork returns.
            var bgw = new System.ComponentModel.BackgroundWorker();
            bgw.DoWork += BgwRetrieveSizeDoWork;
            bgw.RunWorkerCompleted += BgwRetrieveSizeRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        private void BgwRetrieveSizeDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // The handler is built only once. The device type is set before detection starts,
                // and drives are refreshed last so the first list reflects the Odd device type.
                if (RecoveryMediaHdler == null)
                {
                    RecoveryMediaHdler = new STUIComponents.RecoveryMedia.RecoveryMediaHandler();
                    RecoveryMediaHdler.SetDeviceType(STUIComponents.RecoveryMedia.DeviceType.Odd);
                    RecoveryMediaHdler.StartMediaDetection(STUIComponents.RecoveryMedia.ArchiverMode.Bur);
                    RecoveryMediaHdler.RefreshDrives();
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred while initializing ComSyrevanArchiver ({0}): {1}", comEx.ErrorCode, comEx.Message), LogLevelEnum.Assertion);
                // Here e.Result stays null, which the completion handler treats the same as false:
                // a startup failure.
                return;
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred while initializing ComSyrevanArchiver: {0}", ex.Message), LogLevelEnum.Assertion);
                e.Result = false;
                return;
            }

            try
            {
                // The completion handler accepts only a long. For example, a size of 700000000
                // flows on to ContentSize, while false or null shows the restart message.
                e.Result = RecoveryMediaHdler.GetContentSize();
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred while retrieving RMC Size ComSyrevanArchiver: {0}", ex.Message), LogLevelEnum.Assertion);
                e.Result = false;
            }
        }

        private void BgwRetrieveSizeRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted", LogLevelEnum.Low);
            // Both failure paths in DoWork end here: a COM error leaves null and any other error
            // leaves false, and neither is a long.
            if (e.Result == null || !(e.Result is long))
            {
                //Handling error caused by the previous call on RmcHandler in BgwRetrieveSizeDoWork. Invite user to restart the application;
                ViewModelFactory.ShowMessageBox("The burning engine was not able to start, please restart the application",
                                                STUIMvvmCommon.Service.MessageBoxButton.OK, BurningEngineErrorCallback);
                return;
            }

            UILoger.Log("About to set contentSize", LogLevelEnum.Medium);

            // ContentSize is set before drive listing is queued below.
            ContentSize = (long)e.Result;

            UILoger.Log("About to call GetOpticalDrivesList", LogLevelEnum.Medium);
            // Drive listing runs on a thread pool thread, so this handler returns without waiting
            // for it.
            System.Threading.ThreadPool.QueueUserWorkItem(GetOpticalDrivesList);
        }

        /// <summary>
        /// Validate the drive selection and continue the burning process
        /// </summary>
        /// <param name="o"></param>
        private void ValidateDriveSelection(object o)
        {
            // The handlers are removed before leaving, so drive or media events no longer reach
            // this instance.
            STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= OpticalMediaDetectionEvent;

            // The chosen drive is stored in the shared ApplicationEnvironment for the media
            // creation step that opens next.
            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = SelectedDrive;

            var mediaCreation = new MediaCreationView() { VM = new MediaCreationViewModel() };
            ViewBase.ChangeSubView(mediaCreation);
        }

        /// <summary>
        /// Cancel the drive selection, and go back to the previous view
        /// </summary>
        /// <param name="o"></param>
        private void CancelDriveSelection(object o)
        {
            STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            STUICore.Core.SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= OpticalMediaDetectionEvent;

            // Going back builds a new DeviceTypeSelectionViewModel, whose constructor selects USB
            // again and repeats the creation limit check, including its message box when the limit
            // is reached.
            var driveTypeSelection = new DeviceTypeSelectionView { VM = new DeviceTypeSelectionViewModel() };
            ViewBase.ChangeSubView(driveTypeSelection);
        }

        #endregion;
    }
}
