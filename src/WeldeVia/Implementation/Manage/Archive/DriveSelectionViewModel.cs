/*
 * Runs the optical-drive selection screen for archiving backups to disc. The constructor
 * subscribes to drive and media detection events and starts a chain of two background workers. The
 * first worker locates the backup repository through LocalBackupHandler, whose callback records
 * whether that repository is missing. The second writes the archiving XML, creates the shared
 * RecoveryMediaHdler on first use and measures the content size. The drive list is loaded on the
 * thread pool only when that size comes back as a long. Validating or cancelling detaches the
 * detection handlers and swaps the sub view, either to media creation or back to the archive main
 * view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using DbrResources.Converters;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.Logging;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.ViewModel;
using STUIComponents.RecoveryMedia;
using STUIMvvmCommon.View;
using STUIViews;
using STUIViews.Common.Burning;
using STUIViews.Manage.Archive;
using STUIComponents.SystemBackup;
using WeldeVia.Implementation.Common.Burning;
using TranslateFrmk;

namespace WeldeVia.Implementation.Manage.Archive
{
    public class DriveSelectionViewModel : OddDriveSelectionBase
    {
        /// <summary>
        /// Created in the constructor; its GetFsbLocationDoneFunc callback feeds
        /// isFsbLocationMissing and the global FsbLocation.
        /// </summary>
        private readonly LocalBackupHandler localBackupHandler;

        /// <summary>
        /// Set by GetFsbLocationDone during the first worker's GetFsbLocation call and read by that
        /// worker's completion handler, which uses it to choose between the error branch and the
        /// size-retrieval branch.
        /// </summary>
        private bool isFsbLocationMissing = false;

        public DriveSelectionViewModel()
        {
            ValidateDriveCommand = new DelegateCommand<object>(ValidateDriveSelection, OnCanValidateDriveSelection);
            CancelDriveCommand = new DelegateCommand<object>(CancelDriveSelection, OnCanCancelDriveSelection);
            ShowSupportedMediaPopupCommand = new DelegateCommand<object>(OpenSupportedMediaPopup);

            IsDriveAvailable = true;

            Title = GenericTranslateManager.GetInstance().getValueByKey("IDS_MNGE_021");
            var sizeToTextConverter = new SizeToTextConverter();
            // Converts the size kept on the rescue disk user selection to display text, with the
            // converter's other arguments passed as null; the text is then formatted into the
            // IDS_RDIS_021 template.
            var text = sizeToTextConverter.Convert(ApplicationEnvironment.GetInstance().RescueDiskUserSelection.ContentSize, null, null, null);
            Description = String.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_RDIS_021"), text);
            
            IsCancelVisible = true;

            // Set before any drive list has been fetched.
            IsLoadingDrives = true;

            // These handlers stay attached until ClearEvent, ValidateDriveSelection or
            // CancelDriveSelection removes them; each one returns early until RecoveryMediaHdler
            // exists.
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent += SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent += OpticalMediaDetectionEvent;

            localBackupHandler = new LocalBackupHandler
            {
                GetFsbLocationDoneFunc = GetFsbLocationDone
            };

            // Starts the asynchronous chain: repository lookup, then content size, then drive
            // listing.
            RetrieveArchivingInfo();
        }

        public ICommand ValidateDriveCommand
        {
            get; private set;
        }

        public ICommand CancelDriveCommand
        {
            get; private set;
        }

        public ICommand ShowSupportedMediaPopupCommand
        {
            get; set;
        }

        /// <summary>
        /// Removes the same pair of handlers that validation and cancellation also detach.
        /// </summary>
        public override void ClearEvent()
        {
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= OpticalMediaDetectionEvent;
        }

        /// <summary>
        /// Message box callback for the case where the size worker yields no long result; it
        /// replaces the whole main view with a fresh Home page, not just the sub view.
        /// </summary>
        private static bool BurningEngineErrorCallback(MessageBoxResult messageBoxResult)
        {
            Home home = new Home();
            home.VM = new HomeViewModel();
            ViewBase.ChangeMainView(home, true);
            return true;
        }

        /// <summary>
        /// Message box callback for the case where no FSB exists; it returns the sub view to the
        /// archive main page.
        /// </summary>
        private static bool GoToArchiveHomePage(MessageBoxResult messageBoxResult)
        {
            ArchiveMainView archiveHomePage = new ArchiveMainView();
            archiveHomePage.VM = new ArchiveMainViewModel();
            ViewBase.ChangeSubView(archiveHomePage, true);
            return true;
        }

        private static bool OnCanValidateDriveSelection(object o)
        {
            return true;
        }

        private static bool OnCanCancelDriveSelection(object o)
        {
            return true;
        }

        /// <summary>
        /// Does nothing when no drive is selected or the size worker has not yet created the media
        /// handler; otherwise it opens a modal dialog listing the media types supported by the
        /// selected drive letter.
        /// </summary>
        private void OpenSupportedMediaPopup(object obj)
        {
            if (SelectedDrive != null && RecoveryMediaHdler != null)
            {
                var deviceMediaType = RecoveryMediaHdler.GetDeviceMediaType(SelectedDrive.DriveLetter);

                var suppportedMediaPopup = new SupportedMediaPopup()
                    {
                        VM = new SuppportedMediaViewModel(deviceMediaType),
                        ShowInTaskbar = false
                    };

                suppportedMediaPopup.ShowDialog();
            }
        }

        private void RetrieveArchivingInfo()
        {
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += BgwRetrieveInfoDoWork;
            bgw.RunWorkerCompleted += BgwRetrieveInfoRunWorkerCompleted;

            bgw.RunWorkerAsync();
        }

        private void BgwRetrieveInfoDoWork(object sender, DoWorkEventArgs e)
        {
            localBackupHandler.GetFsbLocation();
        }

        /// <summary>
        /// If the location is present but there are zero FSBs, this stops with an error box whose
        /// callback returns to the archive home page. If the location is missing, it shows a box
        /// with no callback and the view stays as it is. In every other case the size worker
        /// starts.
        /// </summary>
        private void BgwRetrieveInfoRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!isFsbLocationMissing)
            {
                if (STImageManagement.GetFsbCount() == 0)
                {
                    UILoger.Log("No FSB to perform archiving", LogLevelEnum.Warning);

                    // Dispatcher.Invoke runs the message box synchronously on the application's UI
                    // thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                          (Action)
                                                          (() =>
                                                               ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_010"),
                                                                                               MessageBoxButton.Ok,
                                                                                               GoToArchiveHomePage)));
                    return;
                }

                RetrieveContentSize();
            }
            else
            {
                UILoger.Log("Repo location is missing", LogLevelEnum.Warning);
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => ViewModelFactory.ShowMessageBox(GenericTranslateManager.GetInstance().getValueByKey("IDS_CONS_054"), MessageBoxButton.Ok, null)));
            }
        }

        /// <summary>
        /// Callback handed to LocalBackupHandler; it stores both results, so the size worker can
        /// read the repository info from ApplicationEnvironment.
        /// </summary>
        private void GetFsbLocationDone(bool isRepoLocationMissing, BkpDrvInfo repoLocationInfo)
        {
            this.isFsbLocationMissing = isRepoLocationMissing;
            ApplicationEnvironment.GetInstance().FsbLocation = repoLocationInfo;
        }

        /// <summary>
        /// Ignored until the size worker has created RecoveryMediaHdler; after that it refreshes
        /// the handler's drives and rebuilds the list, passing null as the state argument.
        /// </summary>
        private void OpticalMediaDetectionEvent(object sender, MediaDetectionEventArgs args)
        {
            if (RecoveryMediaHdler == null)
            {
                return;
            }

            RecoveryMediaHdler.RefreshDrives();
            GetOpticalDrivesList(null);
        }

        private void SystemDeviceHelperOpticalDriveDetectionEvent(object sender, DeviceDetectionEventArgs args)
        {
            if (RecoveryMediaHdler == null)
            {
                return;
            }

            RecoveryMediaHdler.RefreshDrives();
            GetOpticalDrivesList(null);
        }

        private void RetrieveContentSize()
        {
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += BgwRetrieveSizeDoWork;
            bgw.RunWorkerCompleted += BgwRetrieveSizeRunWorkerCompleted;
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// The completion handler expects Result to be a long size on success. A non-COM setup
        /// failure or a size error sets it to false. A COMException sets nothing, so Result stays
        /// null. Both failure values fail the long check and lead to the error branch.
        /// </summary>
        private void BgwRetrieveSizeDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                LocalBackupHandler.CreateXmlFileForArchiving(ApplicationEnvironment.GetInstance().FsbLocation);

                // The handler is created only once; later runs reuse the instance already started
                // in archiving mode for optical devices.
                if (RecoveryMediaHdler == null)
                {
                    RecoveryMediaHdler = new RecoveryMediaHandler();
                    RecoveryMediaHdler.SetDeviceType(DeviceType.Odd);
                    RecoveryMediaHdler.StartMediaDetection(ArchiverMode.Archiving);
                    RecoveryMediaHdler.RefreshDrives();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                UILoger.LogErrorStringFormatted("An error occurred while initializing ComSyrevanArchiver ({0}): {1} Stack: {2}", ex.ErrorCode, ex.Message, ex.StackTrace);

                return;
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("An error occurred while initializing ComSyrevanArchiver: {0} Stack: {1}", ex.Message, ex.StackTrace);

                e.Result = false;
                return;
            }

            try
            {
                e.Result = RecoveryMediaHdler.GetContentSize();
            }
            catch (Exception ex)
            {
                UILoger.LogErrorStringFormatted("An error occurred while retrieving RMC Size ComSyrevanArchiver: {0} Stack: {1}", ex.Message, ex.StackTrace);
                e.Result = false;
            }
        }

        /// <summary>
        /// Example: a worker result of false is not a long, so the error box appears and its
        /// callback goes to Home. A result of 4500000000L becomes ContentSize, and the drive list
        /// is then built on a thread-pool thread rather than the calling thread.
        /// </summary>
        private void BgwRetrieveSizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILoger.Log("Enter BgwRetrieveSizeRunWorkerCompleted");
            if (e.Result == null || !(e.Result is long))
            {
                ViewModelFactory.ShowMessageBox("The burning engine was not able to start, please restart the application",
                                                MessageBoxButton.Ok,
                                                BurningEngineErrorCallback);
                return;
            }

            UILoger.Log("About to set contentSize");
            ContentSize = (long)e.Result;
            UILoger.Log("About to call GetOpticalDrivesList");
            ThreadPool.QueueUserWorkItem(GetOpticalDrivesList);
        }

        /// <summary>
        /// Detaches the detection handlers first so later drive changes no longer rebuild this
        /// list. It then records the selected drive on the recovery media user selection before
        /// switching to the media creation view with an ArchiveProcessViewModel.
        /// </summary>
        private void ValidateDriveSelection(object o)
        {
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= OpticalMediaDetectionEvent;

            ApplicationEnvironment.GetInstance().RecoveryMediaUserSelection.SelectedDrive = SelectedDrive;

            var mediaCreation = new MediaCreationView();
            mediaCreation.VM = new ArchiveProcessViewModel();
            ViewBase.ChangeSubView(mediaCreation, true);
        }

        /// <summary>
        /// Detaches the same handlers as validation and returns to the archive main view without
        /// recording any selection.
        /// </summary>
        private void CancelDriveSelection(object o)
        {
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalDriveDetectionEvent -= SystemDeviceHelperOpticalDriveDetectionEvent;
            SystemEnvironment.GetInstance().SystemDeviceHelper.OpticalMediaDetectionEvent -= OpticalMediaDetectionEvent;

            var archiveMainView = new ArchiveMainView();
            archiveMainView.VM = new ArchiveMainViewModel();
            ViewBase.ChangeSubView(archiveMainView, true);
        }
    }
}
