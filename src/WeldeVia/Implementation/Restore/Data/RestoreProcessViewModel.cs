/*
 * Runs a data restore on a background worker as soon as it is constructed, reporting progress and
 * outcome to the UI, taskbar, notifications and activity log. While the worker runs, the
 * DataRestoreHandler calls back into ProgressionReport, BackupStart and BackupEnd. BackupEnd
 * stores the error code, and the completion handler turns that code into one of three outcomes.
 * The restore uses the application-wide RestoreProfile with its destination forced to the user's
 * Desktop. Cancelling asks for confirmation first.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using STUIComponents.DataBackup;
using STUIComponents.DataRestore;
using STUICore.ActivityLog;
using Component = STUICore.ActivityLog.Component;
using STUICore.Backup.DataBackup;
using STUICore.Core;
using STUICore.Logging;
using STUICore.Notification;
using STUICore.Restore.Common;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;
using TranslateFrmk;

namespace WeldeVia.Implementation.Restore.Data
{
    public class RestoreProcessViewModel : ViewModelBase
    {
        #region Members
        /// <summary>
        /// Its three callbacks are bound to this instance's methods; the confirmation callback
        /// calls CancelBackup on it.
        /// </summary>
        protected readonly DataRestoreHandler dataRestoreHandler;

        private int progression;
        private bool isCancelationAllowed;
        /// <summary>
        /// Written by BackupEnd during the restore and read by the completion handler to choose the
        /// outcome.
        /// </summary>
        private ErrorCode creationErrorCode;
        #endregion

        #region Constructor

        public RestoreProcessViewModel()
        {
            // Init properties
            Progression = 0;

            IsCancelationAllowed = false;

            CancelCreationCommand = new DelegateCommand<object>(CancelBackupCreation, OnCanCancelBackupCreation);

            dataRestoreHandler = new DataRestoreHandler
            {
                BackupProgressFunc = ProgressionReport,
                BackupStartFunc = BackupStart,
                BackupEndFunc = BackupEnd
            };

            // The taskbar shows indeterminate progress until BackupStart switches it to Normal.
            TaskBarManagerInfoView.GetInstance().Description = string.Empty;
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;
            //lock UI while indeterminate
            ViewBase.LockUI(false);

            // The handler and its callbacks are set up before RunWorkerAsync, because the restore
            // begins the moment the worker starts.
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += BgwRestoreFfbDoWork;
            bgw.RunWorkerCompleted += BgwRestoreFfbRunWorkerCompleted;

            bgw.RunWorkerAsync();
        }

        #endregion

        #region Properties
        /// <summary>
        /// ProgressionReport routes worker-side updates here through the dispatcher; each set also
        /// moves the taskbar value.
        /// </summary>
        public int Progression
        {
            get { return progression; }
            set
            {
                progression = value;
                // Update task bar progress
                TaskBarManagerInfoView.GetInstance().ProgressValue = progression;
                OnPropertyChanged("Progression");
            }
        }

        public bool IsCancelationAllowed
        {
            get { return isCancelationAllowed; }
            set
            {
                isCancelationAllowed = value;
                OnPropertyChanged("IsCancelationAllowed");
            }
        }

        /// <summary>
        /// Gets or sets the cancel creation command.
        /// </summary>
        /// <value>
        /// The cancel creation command.
        /// </value>
        public global::System.Windows.Input.ICommand CancelCreationCommand { get; set; }

        #endregion
        #region Private methods

        /// <summary>
        /// Records one restore activity stamped with the current time. Any exception from the
        /// activity log is logged and swallowed, so it does not escape the completion handler.
        /// </summary>
        private static void AddActivitylog(string msg, bool success)
        {
            try
            {
                RestoreFilesInfo logElement = new RestoreFilesInfo
                {
                    ComponentID =  Component.Restore,
                    Success = success,  
                    ErrorMessage = msg,
                    Date = DateTime.Now
                };

                ActivityLogHandler.Instance.AddActivity(logElement);
            }
            catch (Exception exception)
            {
                UILoger.Log(exception.Message);
            }
        }

        /// <summary>
        /// Determines whether this instance [can cancel backup creation] the specified parameter.
        /// </summary>
        /// <param name="o">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can cancel backup creation] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCanCancelBackupCreation(object o)
        {
            return true;
        }

        #endregion

        #region EventHandler
        /// <summary>
        /// Handles the DoWork event of the BgwRestoreFfb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void BgwRestoreFfbDoWork(object sender, DoWorkEventArgs e)
        {
            // Restore backup
            try
            {
                // The destination is overwritten on the shared profile right before the restore,
                // becoming the Desktop folder under PathHelper.GetUserPath().
                ApplicationEnvironment.GetInstance().RestoreProfile.DestinationFolder = global::System.IO.Path.Combine(PathHelper.GetUserPath(), "Desktop");
                dataRestoreHandler.RestoreBackup(ProfileManagement.LoadProfileInfo(), ApplicationEnvironment.GetInstance().RestoreProfile);
            }
            catch (Exception ex)
            {
                // The exception is only logged. The outcome shown afterwards still depends on
                // whatever creationErrorCode holds.
                UILoger.Log(string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_035"), ex.Message));
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the BgwRestoreFfb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void BgwRestoreFfbRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ViewBase.UnLockUI();
            // Success sets progress to 100 and ends the taskbar as successful. BackupCanceled and
            // every other code raise a notification, end the taskbar as failed and log a failure.
            // All three message boxes lead to GoToHomePage.
            if (creationErrorCode == ErrorCode.Success)
            {
                Progression = 100;
                TaskBarManagerInfoView.GetInstance().EndState(true);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_REST_019"),
                    STUIMvvmCommon.Service.MessageBoxButton.OK, GoToHomePage);
                AddActivitylog(string.Empty, true);
            }
            else if (creationErrorCode == ErrorCode.BackupCanceled)
            {
                NotificationManager.Instance.AddNotif(NotificationType.RestoreFailed);
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_022"), false);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_022"),
                    STUIMvvmCommon.Service.MessageBoxButton.OK, GoToHomePage);
            }
            else
            {
                // Only TargetMissing gets its own notification type; every other failing code is
                // reported as RestoreFailed.
                NotificationManager.Instance.AddNotif(creationErrorCode == ErrorCode.TargetMissing ? NotificationType.RestoreTargetMissing : NotificationType.RestoreFailed);
                TaskBarManagerInfoView.GetInstance().EndState(false);
                AddActivitylog(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_021"), false);
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_021"),
                    STUIMvvmCommon.Service.MessageBoxButton.OK, GoToHomePage);
            }
        }

        /// <summary>
        /// Progressions the report.
        /// </summary>
        /// <param name="progressionValue">The progression value.</param>
        private void ProgressionReport(int progressionValue)
        {
            // Invoke is synchronous, so the worker waits until the UI thread has applied each
            // progress value.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                Progression = progressionValue;
            }));
        }

        /// <summary>
        /// Backups the start.
        /// </summary>
        private void BackupStart()
        {
            // Update task bar progress
            TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;
            UILoger.Log("Backup Started", LogLevelEnum.Info);
        }

        /// <summary>
        /// Backups the end.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        private void BackupEnd(ErrorCode errorCode)
        {
            // Only stores the code; every reaction happens later in the completion handler.
            creationErrorCode = errorCode;
        }

        /// <summary>
        /// Gotoes to home page.
        /// </summary>
        /// <param name="messageBoxResult">The message box result.</param>
        private bool GoToHomePage(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            // Reset Taskbar
            TaskBarManagerInfoView.GetInstance().ResetState();

            // The taskbar is reset first so the next operation starts from a reset progress state.
            STUIViews.Home home = new STUIViews.Home();
            ViewBase.ChangeMainView(home, false);
            home.VM = new HomeViewModel();
            return true;
        }

        /// <summary>
        /// Confirms the cancellation callback.
        /// </summary>
        /// <param name="messageBoxResult">The message box result.</param>
        /// <returns></returns>
        private bool ConfirmCancellationCallback(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            // Only Yes cancels: cancellation is disabled, then the handler is asked to stop. Any
            // other answer leaves the restore running.
            if (messageBoxResult == STUIMvvmCommon.Service.MessageBoxResult.Yes)
            {
                IsCancelationAllowed = false;
                dataRestoreHandler.CancelBackup();
            }

            return true;
        }

        #endregion

        #region  ICommand: RelayCommands implementation

        /// <summary>
        /// Cancels the backup creation.
        /// </summary>
        /// <param name="o">The o.</param>
        private void CancelBackupCreation(object o)
        {
            // Nothing here pauses the worker; the decision is handled in
            // ConfirmCancellationCallback.
            ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"),
                STUIMvvmCommon.Service.MessageBoxButton.YesNo, ConfirmCancellationCallback);
        }

        #endregion
    }
}
