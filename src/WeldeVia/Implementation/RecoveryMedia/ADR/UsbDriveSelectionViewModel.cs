/*
 * Lets the user pick a USB drive for recovery media and then moves to media creation or back to
 * device type selection. The constructor wires the two commands and the texts, subscribes to
 * removable and external drive events on the shared device helper, and starts a background worker.
 * The worker gets the content size from a USB recovery media handler. Its completion stores
 * ContentSize and queues the drive list lookup on the thread pool. Drive events refresh the list
 * only once that worker exists and is idle. ClearEvent, called on both exit paths and from the
 * finalizer, stops the worker and removes the event subscriptions.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using DbrResources.Converters;
using STUICore.Logging;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Common.Burning;
using DeviceDetectionEventArgs = STUICore.Core.DeviceDetectionEventArgs;
using RmcDrvInfo = STUICore.RecoveryMedia.RmcDrvInfo;
using SystemEnvironment = STUICore.Core.SystemEnvironment;
using WeldeVia.Implementation.Common.Burning;
using WeldeVia.Helper;
using STUIComponents.RecoveryMedia;
using System.ComponentModel;
using STUICore.Core;
using TranslateFrmk;

namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    public class UsbDriveSelectionViewModel : UsbDriveSelectionBase
    {
        #region Fields

        /// <summary>
        /// Besides fetching the size, this worker gates the drive event handlers: they refresh the
        /// list only when it is non-null and not busy.
        /// </summary>
        private AbortableBackgroundWorker bgwRetrieveSize;
        private string featureDescription;

        #endregion

        #region Interface

        #region Construction

        public UsbDriveSelectionViewModel()
        {
            // Both can-execute predicates return true, so the commands are always enabled.
            ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
            CancelDriveCommand = new DelegateCommand<object>(CancelDriveSelection, OnCanCancelDriveSelection);
            IsDriveAvailable = true;
            Title = GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_062");
            FeatureDescription = GenericTranslateManager.GetInstance().getValueByKey("IDS_RMC_139");
           
            var toKoConverter = new SizeToTextConverter();
            // The converter gets null for target type, parameter and culture. The size comes from
            // RescueDiskUserSelection, not from the ContentSize the worker sets later.
            object toKoResult = toKoConverter.Convert(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null, null, (CultureInfo)null);

            Description = string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_021"), toKoResult);

            
            IsCancelVisible = true;
			// Set here but not cleared anywhere in this class.
			IsLoadingDrives = true;
            // These handlers are attached to the process-wide SystemEnvironment instance and stay
            // attached until ClearEvent removes them.
            SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableDriveDetectionEvent += SystemDeviceHelperRemovableDriveDetectionEvent;
			SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent += DriveSelectionViewModelExternalDriveDetectionEvent;
            UsbDrivesList = new System.Collections.ObjectModel.ObservableCollection<RmcDrvInfo>();
            RetrieveAdrSize();
        }

        #endregion // Construction

        #region Properties
        
        public string FeatureDescription
        {
            get
            {
                return featureDescription;
            }

            set
            {
                // Change notification is raised only when the value actually differs.
                if(value != featureDescription)
                {
                featureDescription = value;
                    OnPropertyChanged("FeatureDescription");
                }
            }
        }

        #endregion // Properties

        #region Commands

        public ICommand ValidateDriveCommand { get; private set; }

        public ICommand CancelDriveCommand { get; private set; }

        #endregion // Commands

        #region Methods

        #region Destructors

        /// <summary>
        /// Destructor of the class
        /// </summary>
        ~UsbDriveSelectionViewModel()
        {
            // ClearEvent is also reached here, so the worker stop and the handler removal run on
            // finalization too.
            ClearEvent();
        }

        public override void ClearEvent()
        {
            // The worker is stopped first, then the handlers are detached. Removing a handler that
            // is not attached does nothing in C#.
            Cleanup();
            
            SystemEnvironment.GetInstance().SystemDeviceHelper.RemovableDriveDetectionEvent -= SystemDeviceHelperRemovableDriveDetectionEvent;
			SystemEnvironment.GetInstance().SystemDeviceHelper.ExternalDriveDetectionEvent -=DriveSelectionViewModelExternalDriveDetectionEvent;
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            if (bgwRetrieveSize != null)
            {
                // The worker is aborted only while it is still running, but it is disposed in both
                // cases. The field keeps its reference afterwards.
                if (bgwRetrieveSize.IsBusy)
                {
                    UILoger.Log("Worker to Content Size Aborting .. ", LogLevelEnum.INF);
                    bgwRetrieveSize.Abort();
                }
                bgwRetrieveSize.Dispose();
            }
        }

        #endregion // Destructors

        #region Validate commands

        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelDriveSelection(object o)
        {
            return true;
        }

        #endregion // Validate commands

        #region Handlers

        private void SystemDeviceHelperRemovableDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            // Drive events are ignored once the selection has been cancelled.
            if (IsCancel())
            {
                UILoger.Log("System Device Helper Removable Drive Detection Event Canceled .. ", LogLevelEnum.WRN);
                return;
            }

            // Events that arrive while the size is still being fetched are dropped, because the
            // worker's completion queues its own lookup. If RetrieveAdrSize returned early, the
            // field stays null and no event ever refreshes the list.
            if (bgwRetrieveSize!= null && bgwRetrieveSize.IsBusy == false)
            {
                // Runs on the thread that raised the event, with null state. The completion path
                // uses the thread pool instead.
                GetUsbDrivesList(null);
            }
        }

		
		/// <summary>
		/// DriveSelectionViewModelExternalDriveDetectionEvent
		/// </summary>
		private void DriveSelectionViewModelExternalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (IsCancel())
            {
                UILoger.Log("System Device Helper Removable DriveDetection Event Canceled .. ", LogLevelEnum.WRN);
                return;
            }

            // Same gate as the removable drive handler.
            if (bgwRetrieveSize!= null && bgwRetrieveSize.IsBusy == false)
            {
                GetUsbDrivesList(null);
        }
        }

        #endregion // Handlers

        private void RetrieveAdrSize()
        {
            // Returning here leaves bgwRetrieveSize null, which permanently disables the
            // event-driven refresh.
            if (IsCancel())
            {
                UILoger.Log("Retrieve Adr Size Info Canceled .. ", LogLevelEnum.WRN);
                return;
            }
            bgwRetrieveSize = new AbortableBackgroundWorker();
            bgwRetrieveSize.DoWork += BgwRetrieveSizeDoWork;
            bgwRetrieveSize.RunWorkerCompleted += BgwRetrieveSizeRunWorkerCompleted;
            bgwRetrieveSize.RunWorkerAsync();
        }

        private void BgwRetrieveSizeDoWork(object sender, DoWorkEventArgs e)
        {
            if (IsCancel())
            {
                UILoger.Log("Retrieve Size Info Canceled .. ", LogLevelEnum.WRN);
                e.Result = null;

                // Marking the result cancelled makes the completion handler return at its first
                // check.
                e.Cancel = true;
                return;
            }
            try
            {
                // The handler is created only once and then reused. It is set to USB, detection
                // starts in WinRE mode, and drives are refreshed before the size is requested.
                if (RecoveryMediaHdler == null)
                {
                    RecoveryMediaHdler = new RecoveryMediaHandler();
                    RecoveryMediaHdler.SetDeviceType(DeviceType.Usb);
                    RecoveryMediaHdler.StartMediaDetection(ArchiverMode.WinRE);
                    RecoveryMediaHdler.RefreshDrives();
                }
                e.Result = RecoveryMediaHdler.GetContentSize();
            }
            catch (Exception ex)
            {
                // After a failure the result is null, so the completion handler sets no
                // ContentSize and lists no drives.
                UILoger.Log("USBDriveSelectionViewModel : BgwRetrieveSizeDoWork" + ex.Message + "Stack " + ex.StackTrace, LogLevelEnum.ERR);
                e.Result = null;
            }
        }

        private void BgwRetrieveSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted");

            if (e.Cancelled || IsCancel())
            {
                UILoger.Log("Retrieve Size Info Canceled .. ", LogLevelEnum.WRN);
                return;
            }
            
            // Only a boxed Int64 passes, so any other type ends the flow with the drive list still
            // empty.
            if (e.Result == null || !(e.Result is Int64))
                return;

            UILoger.Log("About to set contentSize");
            ContentSize = (long)e.Result;
            
            UILoger.Log("About to call GetOpticalDrivesList");
            // The lookup is queued with null state, so drive listing runs off the completion
            // thread.
            ThreadPool.QueueUserWorkItem(GetUsbDrivesList);
        }

        /// <summary>
        /// Validates the drive selection.
        /// </summary>
        /// <param name="o">The o.</param>
        private void ValidateDriveSelection(object o)
        {
            // ConfirmCreationCallback receives the user's Yes/No answer.
            ViewModelFactory.ShowMessageBox.Invoke(GenericTranslateManager.Instance.getValueByKey("IDS_RMC_003"), MessageBoxButton.YesNo, ConfirmCreationCallback);           
        }

        private bool ConfirmCreationCallback(MessageBoxResult messageBoxResult)
        {
            // Any answer other than Yes leaves the view, the worker and the subscriptions as they
            // are. The callback returns true in both cases.
            if(messageBoxResult == MessageBoxResult.Yes)
            {
                ClearEvent();
                // The drive is stored only after ClearEvent, so no further drive events reach this
                // view model while it switches to media creation.
                ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = SelectedDrive;
                var mediaCreationView = new MediaCreationView { VM = new MediaCreationViewModel() };
                ViewBase.ChangeSubView(mediaCreationView, true);
            }
            return true;
        }

        /// <summary>
        /// Cancels the drive selection. Back to device type selection view.
        /// </summary>
        /// <param name="o">The o.</param>
        private void CancelDriveSelection(object o)
        {
            // The worker is stopped and the handlers are detached before the view goes back to
            // device type selection.
            ClearEvent();
            var deviceTypeSelectionView = new DeviceTypeSelectionView { VM = new DeviceTypeSelectionViewModel() };
            ViewBase.ChangeSubView(deviceTypeSelectionView, true);
        }

        #endregion // Methods

        #endregion // Interface
    }
}
