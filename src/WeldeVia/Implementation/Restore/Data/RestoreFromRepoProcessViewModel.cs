/*
 * Runs a restore from the repository and shows its progress and outcome. The constructor hooks a
 * PhSelectRecoveryHandler's callbacks to this class, locks the UI and starts a BackgroundWorker
 * whose DoWork extracts the files listed in ExtractFiles.xml on the recovery partition. While the
 * worker runs, the handler callbacks update Progression and restoreErrorCode. The completion
 * handler reads that code to show a success, cancelled or error message, and each message leads
 * back to the data restore main view. Cancelling is cooperative: a confirmed cancel sets
 * responseCode to Abort, and that value is passed back to the handler on its next position report.
 */
using STUICore.Core;
using STUICore.Logging;
using STUICore.Notification;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using STUIViews.Restore.DataRestore;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Shell;
using System.IO;
using STUIComponents.SelectiveRecovery;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;
using TranslateFrmk;
using System.Globalization;
using WCFComm;

namespace WeldeVia.Implementation.Restore.Data
{
    /// <summary>
    /// This is the ViewModel for Restore From Repository (PH)
    /// </summary>
    public class RestoreFromRepoProcessViewModel : ViewModelBase
    {
        private readonly PhSelectRecoveryHandler restoreHandler;
        /// <summary>
        /// Starts as Success, the enum's zero value. Handler callbacks and the worker's catch block
        /// overwrite it, and once it is Cancelled or Error, RestoreEnd does not turn it back into
        /// Success.
        /// </summary>
        private RestoreErrorCode restoreErrorCode;
        /// <summary>
        /// Handed to the handler on every position change. It stays Continue until the user
        /// confirms cancellation, then becomes Abort.
        /// </summary>
        private byte responseCode = (byte)ResponseCode.Continue;

        private bool isCancelationAllowed;
        /// <summary>
        /// True, if the user can cancel the creation process; otherwise False.
        /// </summary>
        public bool IsCancelationAllowed
        {
            get
            {
                return isCancelationAllowed;
            }
            set
            {
                isCancelationAllowed = value;
                OnPropertyChanged("IsCancelationAllowed");
            }
        }

        private int progression;

        public int Progression
        {
            get
            {
                return progression;
            }
            set
            {
                progression = value;

                // Mirrors every progress value onto the taskbar, so Progression and the taskbar
                // bar stay in step.
                TaskBarManagerInfoView.GetInstance().ProgressValue = progression;

                OnPropertyChanged("Progression");
            }
        }

        public ICommand CancelCreationCommand { get; set; }

        public RestoreFromRepoProcessViewModel()
            : base()
        {
            Progression = 0;
            IsCancelationAllowed = false;

            CancelCreationCommand = new DelegateCommand<object>(CancelRestore, OnCanCancelRestore);

            // All callbacks are assigned before the worker starts, because ExtractFiles reports
            // progress, errors, cancellation and the end of the run only through them.
            restoreHandler = new PhSelectRecoveryHandler
            {
                RestoreEndEvent = RestoreEnd,
                PositionChanged = PositionChangedEventHandler,
                RangeChanged = ExtractionRangeChangedEventHandler,
                RestoreErrorEvent = RestoreErrorEventhandler,
                Cancelled = CancelledEventHandler,
                RestoreOverwrite = RestoreOverWriteFileInformationEventHandler
            };

            // Stays indeterminate until DoWork has built the extraction path and switches the
            // taskbar to Normal.
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            // The UI stays locked for the whole run and is released only in
            // BgwCreateFfbRunWorkerCompleted.
            ViewBase.LockUI(false);

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(BgwCreateFfbDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgwCreateFfbRunWorkerCompleted);
            // Started last, so every field and callback is ready before extraction begins.
            worker.RunWorkerAsync();
        }

        private enum RestoreErrorCode
        {
            Success = 0,
            Cancelled = 1,
            Error = 2
        };

        /// <summary>
        /// Shared callback for all three end-of-run messages. It resets the taskbar and replaces
        /// the current sub-view with a fresh DataRestoreMain, whatever button was pressed.
        /// </summary>
        private static bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            TaskBarManagerInfoView.GetInstance().ResetState();
            DataRestoreMain dataRestoreMainView = new DataRestoreMain();
            dataRestoreMainView.VM = new DataRestoreMainViewModel();
            ViewBase.ChangeSubView(dataRestoreMainView, true);
            return true;
        }

        /************ Event handlers **********/

        private static bool OnCanCancelRestore(object o)
        {
            return true;
        }

        private void BgwCreateFfbDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string recoveryLetter = SystemEnvironment.GetInstance().RecoveryPartition.Letter;
                string preloadFilesExtractionInfo = Path.Combine(recoveryLetter, "PRELOAD\\ExtractFiles.xml");
                TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;

                restoreHandler.ExtractFiles(preloadFilesExtractionInfo);
            }
            catch (Exception ex)
            {
                UILoger.Log(string.Format(CultureInfo.InvariantCulture, "Restore From Repo Error {0}", ex.Message), LogLevelEnum.Error);
                // An exception does not overwrite Cancelled, so a cancel that ends in an exception
                // is still reported as a cancellation.
                if (restoreErrorCode != RestoreErrorCode.Cancelled)
                {
                    restoreErrorCode = RestoreErrorCode.Error;
                }
            }
        }

        /// <summary>
        /// Call Back when the Restore From PH process finishes
        /// </summary>
        private void BgwCreateFfbRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ViewBase.UnLockUI();

            // Progression is forced to 100 only on success, because the last position report may
            // fall short of it.
            if (restoreErrorCode == RestoreErrorCode.Success)
            {
                Progression = 100;
                TaskBarManagerInfoView.GetInstance().EndState(true);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_019"), MessageBoxButton.OK, GoToHomePage);
            }
            else
            {
                if (restoreErrorCode == RestoreErrorCode.Cancelled)
                {
                    NotificationManager.Instance.AddNotif(NotificationType.RestoreCanceled);
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_022"), MessageBoxButton.OK, GoToHomePage);
                }
                else
                {
                    // The error path posts the same RestoreCanceled notification as a cancel and
                    // differs only in its message key.
                    NotificationManager.Instance.AddNotif(NotificationType.RestoreCanceled);
                    TaskBarManagerInfoView.GetInstance().EndState(false);
                    ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_021"), MessageBoxButton.OK, GoToHomePage);
                }
            }
        }

        private void RestoreEnd(RestoreEndEventArgs e)
        {
            // Keeps an earlier Cancelled or Error from being replaced by Success, whatever order
            // the handler fires its events in.
            if (restoreErrorCode != RestoreErrorCode.Cancelled && restoreErrorCode != RestoreErrorCode.Error)
            {
                restoreErrorCode = RestoreErrorCode.Success;
            }
        }

        private void ExtractionRangeChangedEventHandler(ExtractionRangeChangedEventArgs e)
        {
        }

        private void RestoreErrorEventhandler(RestoreErrorEventArgs e)
        {
            restoreErrorCode = RestoreErrorCode.Error;
        }

        private void PositionChangedEventHandler(PositionChangedEventArgs e)
        {
            // newPosition is truncated to int. Writing responseCode back into the event args is
            // how a confirmed Abort reaches the handler.
            Progression = (int)e.newPosition;
            e.ResponseCode = responseCode;
        }

        private void CancelledEventHandler(CancelEventArgs e)
        {
            restoreErrorCode = RestoreErrorCode.Cancelled;
        }

        private void RestoreOverWriteFileInformationEventHandler(RestoreOverWriteFileInformationeventArgs e)
        {
        }

        /// <summary>
        /// Yes disables further cancellation and arms Abort for the next position callback. Any
        /// other answer leaves the restore running.
        /// </summary>
        private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
        {
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;
                responseCode = (byte)ResponseCode.Abort;
            }
            return true;
        }

        private void CancelRestore(object o)
        {
            // Only asks for confirmation. The restore stops later, when the handler next reports a
            // position and reads Abort.
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YesNo, ConfirmCancellationCallback);
        }
    }
}
