/*
 * Runs the installation of the one item the user picked for restore and reports its outcome. The
 * constructor marks the single progress step as running, puts the taskbar into indeterminate
 * progress, loads the localized texts for the chosen RecoveryType, and starts a BackgroundWorker
 * that calls AppDrvHandler to install the item. The handler reports an InstallationStatus through
 * a callback, which is stored in a field. When the worker completes, the returned ErrorCode sets
 * the progress and the taskbar end state, while the stored status picks the message shown and
 * logged. Closing that message navigates back to the restore main screen.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using STUIComponents.AppDrvRestore;
using STUICore.ActivityLog;
using Component = STUICore.ActivityLog.Component;
using STUICore.Logging;
using STUICore.RecoveryMedia.Adr;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Restore;
using STUIViews.Restore.AdrRestore;
using TranslateFrmk;

namespace WeldeVia.Implementation.Restore.Adr
{
    public class RestoreProcessViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds one entry; index 0 is the install step whose state the constructor and the
        /// completion handler change.
        /// </summary>
        private ObservableCollection<ProcessInfo> processInfos;
        private int progression;
        private bool isInstallationRunning;
        private string restoreTitle;
        private string restoreDescription;
        /// <summary>
        /// Set by InstallationDone from the handler callback and read only in the completion
        /// handler. If the callback never runs, it keeps the enum's default value.
        /// </summary>
        private InstallationStatus installationStatus;
        private string finishErrorText;
        private string finishUnknownText;
        private string finishSuccessText;
        private string installOtherItem;

        #region Constructor
        public RestoreProcessViewModel()
        {
            // progression already starts at 0, so this assignment raises no change and does not
            // touch the taskbar value.
            Progression = 0;
            IsInstallationRunning = true;

            ProcessInfos = new ObservableCollection<ProcessInfo>
            {
                new ProcessInfo
                {
                    Description = GenericTranslateManager.Instance.getValueByKey("IDS_ADRLGG_008"),
                    State = ProcessControlState.Started
                }
            };
            // The step is added as Started and then switched to Running, so the list shows it as
            // active while the install runs.
            ProcessInfos[0].State = ProcessControlState.Running;

            TaskBarManagerInfoView.GetInstance().ProgressState = global::System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

            // The texts are loaded here, before the worker starts, because the completion handler
            // uses them to pick its message.
            RetrieveIds();

            ViewBase.LockUI(false);

            var bgwInstallAdr = new BackgroundWorker();
            bgwInstallAdr.DoWork += BgwInstallAdrDoWork;
            bgwInstallAdr.RunWorkerCompleted += BgwInstallAdrRunWorkerCompleted;
            // Only the work runs on the background thread. The completion handler is raised on the
            // thread that started the worker when that thread has a synchronization context, as a
            // WPF UI thread does, so the handler can update bound properties and views.
            bgwInstallAdr.RunWorkerAsync();
        }

        #endregion

        #region Properties

        public int Progression
        {
            get { return progression; }
            set
            {
                if (value != progression)
                {
                    progression = value;

                    // Every real change is mirrored to the taskbar progress value, for example 100
                    // on success and 0 on error.
                    TaskBarManagerInfoView.GetInstance().ProgressValue = progression;
                    OnPropertyChanged("Progression");
                }
            }
        }

        public bool IsInstallationRunning
        {
            get { return isInstallationRunning; }
            set
            {
                if (value != isInstallationRunning)
                {
                    isInstallationRunning = value;
                    OnPropertyChanged("IsInstallationRunning");
                }
            }
        }

        public string RestoreTitle
        {
            get { return restoreTitle; }
            set
            {
                if (value != restoreTitle)
                {
                    restoreTitle = value;
                    OnPropertyChanged("RestoreTitle");
                }
            }
        }

        public string RestoreDescription
        {
            get { return restoreDescription; }
            set
            {
                if (value != restoreDescription)
                {
                    restoreDescription = value;
                    OnPropertyChanged("RestoreDescription");
                }
            }
        }

        public ICommand CancelCreationCommand { get; set; }

        public ObservableCollection<ProcessInfo> ProcessInfos
        {
            get { return processInfos; }
            set
            {
                processInfos = value;
                OnPropertyChanged("ProcessInfos");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Used as the callback for every outcome message. It clears the taskbar state, rebuilds
        /// the restore main screen, selects feature index 2 after the view is set, and shows a
        /// fresh AdrRestoreMainViewModel as the sub view, which also clears the shared selection.
        /// It returns true without looking at the button result.
        /// </summary>
        private static bool ConfirmInstallOtherAdr(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();

            var restoreMainViewModel = new RestoreMainViewModel();

            var restoreMainView = new RestoreMain
                {
                    VM = restoreMainViewModel
                };

            ViewBase.ChangeMainView(restoreMainView, true);
            restoreMainViewModel.SelectedFeatureIndex = 2;

            var adrRestoreMainView = new MainView
                {
                    VM = new AdrRestoreMainViewModel()
                };

            ViewBase.ChangeSubView(adrRestoreMainView, true);
            return true;
        }

        private static void AddActivityLog(bool success, string msg)
        {
            // Logging failures are caught and written to the UI log, so they cannot stop the
            // completion handler from showing its message.
            try
            {
                var adrInfo = new RestorationADRInfo
                {
                    Success = success,
                    ComponentID = Component.RecoverySystemApplication,
                    ErrorMessage = msg,
                    Date = DateTime.Now
                };

                ActivityLogHandler.Instance.AddActivity(adrInfo);
            }
            catch (Exception ex)
            {
                UILoger.Log(ex.Message, LogLevelEnum.Error);
            }
        }

        private void RetrieveIds()
        {
            finishErrorText = GenericTranslateManager.Instance.getValueByKey("IDS_INSTALL_FAILURE");
            finishUnknownText = GenericTranslateManager.Instance.getValueByKey("IDS_INSTALL_NO_RETURN");

            // Each type sets its own title, description, success text and next-item text. For
            // RecoveryType.None no case matches, so the title and description stay unset and the
            // success text ends up holding only the reboot message.
            switch (ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType)
            {
                case RecoveryType.Application:
                    RestoreTitle = GenericTranslateManager.Instance.getValueByKey("IDS_REINSTALLING_INSTALL_SOFTWARE");
                    RestoreDescription = GenericTranslateManager.Instance.getValueByKey("IDS_REINSTALLING_INSTALL_SOFTWARE_DESC");
                    finishSuccessText = GenericTranslateManager.Instance.getValueByKey("IDS_CONGRATULATIONS_INSTALL_SOFTWARE");
                    installOtherItem = GenericTranslateManager.Instance.getValueByKey("IDS_NEXT_FINISH_APP");

                    var software = GenericTranslateManager.Instance.getValueByKey("IDS_SOFTWARE_RECOVERY");
                    break;

                case RecoveryType.Driver:
                    RestoreTitle = GenericTranslateManager.Instance.getValueByKey("IDS_REINSTALLING_INSTALL_DRV");
                    RestoreDescription = GenericTranslateManager.Instance.getValueByKey("IDS_REINSTALLING_INSTALL_DRV_DESC");
                    finishSuccessText = GenericTranslateManager.Instance.getValueByKey("IDS_CONGRATULATIONS_INSTALL_DRV");

                    var driver = GenericTranslateManager.Instance.getValueByKey("IDS_DEVICE_DRIVER_RECOVER");

                    installOtherItem = GenericTranslateManager.Instance.getValueByKey("IDS_NEXT_FINISH_DRV");
                    // Keeps only the first line of the driver text. A text with two lines
                    // separated by CRLF is cut to the first line, and a text without CRLF is kept
                    // whole.
                    if (installOtherItem.IndexOf("\r\n") != -1)
                        installOtherItem = installOtherItem.Substring(0, installOtherItem.IndexOf("\r\n"));

                    break;

                case RecoveryType.Utility:
                    RestoreTitle = GenericTranslateManager.Instance.getValueByKey("IDS_REINSTALLING_INSTALL_APP");
                    RestoreDescription = GenericTranslateManager.Instance.getValueByKey("IDS_REINSTALLING_INSTALL_APP_DESC");
                    finishSuccessText = GenericTranslateManager.Instance.getValueByKey("IDS_CONGRATULATIONS_INSTALL_APP");
                    installOtherItem = GenericTranslateManager.Instance.getValueByKey("IDS_NEXT_FINISH_UTIL");

                    var application = GenericTranslateManager.Instance.getValueByKey("IDS_APPLICATION_RECOVERY");
                    break;
            }

            // The reboot notice is added to the success and no-return texts but not to the failure
            // text.
            finishSuccessText += GenericTranslateManager.Instance.getValueByKey("IDS_REBOOT_MESSAGE");
            finishUnknownText += GenericTranslateManager.Instance.getValueByKey("IDS_REBOOT_MESSAGE");
        }

        private ErrorCode InstallRecoveryItem()
        {
            try
            {
                // Reads the item chosen on earlier screens. With none chosen, no install is
                // attempted and Error is returned.
                var recoveryItem = ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RestoreItem;

                if (recoveryItem == null)
                    return ErrorCode.Error;

                // The callback is wired before the install call, so the handler can report the
                // status that the completion handler reads later.
                var adrHandler = new AppDrvHandler { InstallationDoneFunc = InstallationDone };

                // A type other than the three handled falls through to the Error return below, as
                // does any exception, which is logged rather than rethrown.
                switch (ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection.RecoveryType)
                {
                    case RecoveryType.Application:
                        return adrHandler.InstallApplication(recoveryItem.Index);
                    case RecoveryType.Driver:
                        return adrHandler.InstallDriver(recoveryItem.Index);
                    case RecoveryType.Utility:
                        return adrHandler.InstallUtility(recoveryItem.Index);
                }
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "An error occurred while Installing Recovery Item: {0}", ex.Message), LogLevelEnum.Error);
            }
            return ErrorCode.Error;
        }

        private void InstallationDone(InstallationStatus status)
        {
            installationStatus = status;
        }

        #region Background Installation Sequence
        private void BgwInstallAdrDoWork(object sender, DoWorkEventArgs e)
        {
            // Because InstallRecoveryItem catches exceptions, e.Result is always set, and reading
            // it in the completion handler does not rethrow a worker error.
            e.Result = InstallRecoveryItem();
        }

        private void BgwInstallAdrRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The boxed ErrorCode is compared by value. Only Error counts as failure; any other
            // code is treated as success for the progress and the taskbar.
            if (Equals(e.Result, ErrorCode.Error))
            {
                Progression = 0;
                ProcessInfos[0].State = ProcessControlState.Started;
                TaskBarManagerInfoView.GetInstance().EndState(false);
            }
            else
            {
                Progression = 100;
                ProcessInfos[0].State = ProcessControlState.FinishedSuccessfully;
                TaskBarManagerInfoView.GetInstance().EndState(true);
            }

            IsInstallationRunning = false;

            // The message and the log entry follow the status stored by InstallationDone rather
            // than the ErrorCode above. A status outside these three cases shows no message and
            // logs nothing.
            switch (installationStatus)
            {
                case InstallationStatus.Installed:
                    // Success logs an empty message, while the failure cases log the same text the
                    // user is shown.
                    AddActivityLog(true, string.Empty);
                    ViewModelFactory.ShowMessageBox.Invoke(finishSuccessText, MessageBoxButton.OK, ConfirmInstallOtherAdr);
                    break;
                case InstallationStatus.Unknown:
                    AddActivityLog(false, finishUnknownText);
                    ViewModelFactory.ShowMessageBox.Invoke(finishUnknownText, MessageBoxButton.OK, ConfirmInstallOtherAdr);
                    break;
                case InstallationStatus.Error:
                        AddActivityLog(false, finishErrorText);
                    ViewModelFactory.ShowMessageBox.Invoke(finishErrorText, MessageBoxButton.OK, ConfirmInstallOtherAdr);
                    break;
            }
        }
        #endregion

        #endregion

    }
}
