/*
 * Drives a two-step cloud backup migration screen. The constructor queues two ProcessInfo steps,
 * starts network monitoring, keeps the machine powered and launches a BackgroundWorker at once.
 * The worker marks the first step done after a short pause. It then waits in a polling loop until
 * the migration flag clears or cancellation is requested, either by the network monitor going
 * offline or by the user confirming the cancel dialog. The outcome travels back as a
 * MigrationError in the worker result, which the completion handler maps to an activity-log
 * message and a taskbar end state. GoToHomePage restores power and returns to the back view or to
 * a fresh cloud backup main view.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using STCommonData.Context;
using STOLIndexManagement;
using STUICore.ActivityLog;
using STUICore.Core;
using STUICore.Logging;
using STUICore.MonitorNetwork;
using STUICore.Pipe;
using STUICore.Power;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.TaskBar;
using STUIMvvmCommon.UI;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.CloudBackup;
using TranslateFrmk;
using WCFComm;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;


namespace WeldeVia.Implementation.Backup.CloudBackup.Migration
{
	public class CloudBackupMigrationProcessViewModel : ViewModelBase
	{		
		/// <summary>
		/// View to return to when the process ends; when it is null, GoToHomePage builds a new
		/// CloudBackupMainView instead.
		/// </summary>
		private readonly ViewBase backToView;
	
		#region members

		/// <summary>
		/// Runs the migration off the UI thread. It supports cancellation so that both the network
		/// callback and the confirm dialog can stop it through CancelAsync.
		/// </summary>
		private readonly BackgroundWorker bgwCreateOnlinedataMigration;

		/// <summary>
		/// Network monitor whose NetworkUpdated event can cancel the worker. CloseEvent sets it to
		/// null, which is why the handler checks it for null before use.
		/// </summary>
		private CheckNetworkStatus cns;

		private int progression;
		private int fileProgression;
		private bool isCancelationAllowed;
		private ObservableCollection<ProcessInfo> processInfos;

		/// <summary>
		/// Loop condition for the worker's wait. DoWork sets it to true when it starts, and the
		/// wait ends as soon as it becomes false.
		/// </summary>
		private bool continueProcessBackup;

	    #endregion

        #region constructors

		/// <summary>
		/// Runs the parameterless constructor first, so the worker is already running before
		/// backToView is assigned.
		/// </summary>
		public CloudBackupMigrationProcessViewModel(ViewBase targetBackView)
            : this()
        {
            backToView = targetBackView;
        }

		public CloudBackupMigrationProcessViewModel()
		{
			UILoger.Log("CloudBackupMigrationProcessViewModel");
			
			// Goes through the setter, so the taskbar progress value is reset to 0 as well.
			Progression = 0;
			IsCancelationAllowed = false;
						
            CancelCreationCommand = new DelegateCommand<object>(CancelMigration, OnCanCancelMigration);

			// Two steps are shown. Index 0 is the preparation step, which the worker finishes
			// after its pause, and index 1 is the migration itself. The worker addresses both by
			// these indexes.
			ProcessInfos = new ObservableCollection<ProcessInfo>
							   {
							   	new ProcessInfo
							   		{
							   			Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_042"),
							   			State = ProcessControlState.Queued
							   		},
								new ProcessInfo
							   		{
							   			Description = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_043"),
							   			State = ProcessControlState.Queued
							   		}
							   };

			ProcessInfos[0].State = ProcessControlState.IsInProgress;

			TaskBarManagerInfoView.GetInstance().Description = ProcessInfos[0].Description;

			// Stays Indeterminate until the worker finds an online network and switches it to
			// Normal.
			TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Indeterminate;

			cns = new CheckNetworkStatus();
			cns.NetworkUpdated += CnsNetworkUpdated;

			cns.StartNetworkCheck();

			UILoger.Log("After initialization of properties");

			ViewBase.LockUI(false);


			// Continuous power stays set for the whole run; RestorePowerState in GoToHomePage
			// undoes it.
			PowerNativeMethods.SetContinuousPower();

			UILoger.Log("After lock ui and set continious power");

			// Update pulse
			if (ApplicationEnvironment.GetInstance().IsBackupScheduled)
			{
				// For a scheduled backup, a toaster message is sent and the main view's component
				// is hidden. Because of this, the completion handler later skips its message box.
				PipeClient.sendMsg(ToasterMessageEnum.BACKUPPROCESSLNCH_MSG.ToString());

				// A failure here is only logged, so the worker still starts.
				try
				{
					IInteractModelView matchingView = ViewBase.CurrentMainView.DataContext as IInteractModelView;
					if (matchingView != null)
					{
						matchingView.VisibleComponent = Visibility.Hidden;
					}
				}
				catch (Exception ex)
				{
					UILoger.Log("Exception catch : " + ex.Message + ex.StackTrace);
				}
			}

			// Created and started last, once ProcessInfos and cns, which the worker reads, are
			// already set.
			bgwCreateOnlinedataMigration = new BackgroundWorker {WorkerSupportsCancellation = true};
			bgwCreateOnlinedataMigration.DoWork += BgwCreateOnlinedataBackupDoWork;
			bgwCreateOnlinedataMigration.RunWorkerCompleted += BgwCreateOnlinedataBackupRunWorkerCompleted;

			bgwCreateOnlinedataMigration.RunWorkerAsync();
		}

	    #endregion


        #region properties

		/// <summary>
		/// Each set, even of an unchanged value, pushes the value to the taskbar progress and
		/// raises the change notification.
		/// </summary>
		public int Progression
		{
			set
			{
				progression = value;

				TaskBarManagerInfoView.GetInstance().ProgressValue = progression;

				OnPropertyChanged("Progression");
			}

			get { return progression; }
		}

		/// <summary>
		/// Raises a notification only when the value actually changes.
		/// </summary>
		public int FileProgression
		{
			set
			{
                if (fileProgression != value)
				{
					fileProgression = value;
					OnPropertyChanged("FileProgression");
				}
			}

			get { return fileProgression; }
		}

		/// <summary>
		/// ConfirmCancellationCallback clears this once the user agrees to cancel.
		/// </summary>
		public bool IsCancelationAllowed
		{
			set
			{
				isCancelationAllowed = value;
				OnPropertyChanged("IsCancelationAllowed");
			}

			get { return isCancelationAllowed; }
		}

		public ObservableCollection<ProcessInfo> ProcessInfos
        {
            set
            {
                processInfos = value;
                OnPropertyChanged("ProcessInfos");
            }

            get { return processInfos; }
        }

		#endregion



        #region commands

        public ICommand CancelCreationCommand { private set; get; }

        #endregion

        #region public methods

        /// <summary>
        /// Detaches the network handler right away, then stops the monitor on a thread-pool thread
        /// through CloseEvent, which also sets cns to null.
        /// </summary>
        public override void ClearEvent()
		{
			if(cns != null)
			{
				cns.NetworkUpdated -= CnsNetworkUpdated;
			}
			ThreadPool.QueueUserWorkItem(CloseEvent);
		}

        #endregion


        #region private methods

        private static bool OnCanCancelMigration(object o)
        {
            return true;
        }


		/// <summary>
		/// Acts only on an offline report, by asking the worker to cancel. DoWork later tells this
		/// case apart from a user cancel by checking the network again.
		/// </summary>
		private void CnsNetworkUpdated()
		{
			if (cns != null && !cns.OnlineNetWorkIsAvaible)
			{
				bgwCreateOnlinedataMigration.CancelAsync();
			}
		}

		/// <summary>
		/// The worker never sets e.Cancel, so a cancelled run still completes with Cancelled false
		/// and carries its reason in e.Result as a MigrationError. A run that leaves the loop
		/// without cancellation leaves e.Result null, which the completion handler treats as
		/// success.
		/// </summary>
		private void BgwCreateOnlinedataBackupDoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				continueProcessBackup = true;

				Thread.Sleep(2000);
				ProcessInfos[0].State = ProcessControlState.Done;

				// The network is checked once here. If it is offline, step two never starts and
				// the result is MIGRATION_ERROR_NETWORK.
				if (cns.OnlineNetWorkIsAvaible)
				{
					TaskBarManagerInfoView.GetInstance().ProgressState = TaskbarItemProgressState.Normal;

					ProcessInfos[1].State = ProcessControlState.IsInProgress;

                    UILoger.Log("Launch Migration !");

					if (continueProcessBackup)
					{
						// Polls once a second; either clearing continueProcessBackup or a
						// CancelAsync call ends the wait.
						while (continueProcessBackup && !bgwCreateOnlinedataMigration.CancellationPending)
						{
							Thread.Sleep(1000);
						}

						if (bgwCreateOnlinedataMigration.CancellationPending)
						{
                            // Both cancel sources end up here. If the network is still online, the
                            // cancel is attributed to the user; otherwise it is attributed to the
                            // network.
                            if (cns.OnlineNetWorkIsAvaible)
                            {
                                e.Result = MigrationError.MIGRATION_CANCEL_BY_USER;
                                UILoger.Log("cancel by user");
                            }
                            else
                            {
                                e.Result = MigrationError.MIGRATION_ERROR_NETWORK;
                                UILoger.Log("No online network is available");
                            }
						}
                        else
                        {
                            UILoger.Log("Migration done");
                        }
					}
					else
					{
						e.Result = MigrationError.MIGRATION_ERROR;
						UILoger.Log("Can't launch backup app");
					}
				}
				else
				{
					e.Result = MigrationError.MIGRATION_ERROR_NETWORK;
					UILoger.Log("No online network is available");
				}
			}
			catch (Exception except)
			{
				// Any exception becomes MIGRATION_ERROR in e.Result instead of surfacing as
				// e.Error.
				UILoger.Log("An error occurred during migration : " + except.Message);
				e.Result = MigrationError.MIGRATION_ERROR;
			}
		}

		/// <summary>
		/// Unlocks the UI and forces both progress values to 100 whatever the outcome. The
		/// activity-log key starts as IDS_ERR_003 and is only refined in the MigrationError branch.
		/// </summary>
		private void BgwCreateOnlinedataBackupRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ViewBase.UnLockUI();

			Progression = 100;
			FileProgression = 100;

			UILoger.Log("Migration ended !");

			string activityLogMsg = "IDS_ERR_003";
		    bool isActivitySuccess;

		    if ((e.Error != null) || (e.Cancelled))
			{
			    TaskBarManagerInfoView.GetInstance().EndState(false);
			    isActivitySuccess = false;
			}
			else if ((e.Cancelled) )
			{
			    TaskBarManagerInfoView.GetInstance().EndState(false);
			    isActivitySuccess = false;
			}
			else if(e.Result != null && e.Result is MigrationError)
			{
				TaskBarManagerInfoView.GetInstance().EndState(false);

				// The result is tested as a bit mask. CANCEL_BY_USER (2) gives IDS_ERR_002.
				// MIGRATION_ERROR_NETWORK (4) gives IDS_ERR_120, since 4 & 2 is 0. MIGRATION_ERROR
				// (3) first matches mask 2 and then mask 3 below, ending at IDS_ERR_003.
				if ((((MigrationError)e.Result) & MigrationError.MIGRATION_CANCEL_BY_USER) == MigrationError.MIGRATION_CANCEL_BY_USER)
				{
					activityLogMsg = "IDS_ERR_002";
				}
                else if ((((MigrationError)e.Result) & MigrationError.MIGRATION_ERROR_NETWORK) == MigrationError.MIGRATION_ERROR_NETWORK)
                {
                    activityLogMsg = "IDS_ERR_120";
                }

				// This test runs after the pair above, so it overrides their key. Since 2 & 3 is
				// 2, not 3, a user cancel keeps IDS_ERR_002.
				if ((((MigrationError)e.Result) & MigrationError.MIGRATION_ERROR) == MigrationError.MIGRATION_ERROR)
				{
					activityLogMsg = "IDS_ERR_003";
				}
			    isActivitySuccess = false;
			}
			else
			{
				TaskBarManagerInfoView.GetInstance().EndState(true);
				// On success, the translated text itself rather than a key is logged and passed on
				// to the message box lookup.
				activityLogMsg = GenericTranslateManager.Instance.getValueByKey("IDS_END_001");
				isActivitySuccess = true;
			}

            WriteLogCloudHandler.AddActivitylog(activityLogMsg, isActivitySuccess, ApplicationEnvironment.GetInstance().IsBackupScheduled);

			// Update pulse
			IInteractModelView matchingView = ViewBase.CurrentMainView.DataContext as IInteractModelView;
			// The dialog, and with it the GoToHomePage navigation, happens only when the main
			// view's component is Visible. A scheduled run hid that component in the constructor,
			// so it ends without a dialog.
			if (matchingView != null && matchingView.VisibleComponent == Visibility.Visible)
			{
				ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey(activityLogMsg), MessageBoxButton.OK, GoToHomePage);
			}
		}

		/// <summary>
		/// Callback for the final dialogs: it ignores the button result, restores power, resets the
		/// taskbar, navigates away and returns true.
		/// </summary>
		private bool GoToHomePage(MessageBoxResult messageBoxResult)
		{
			PowerNativeMethods.RestorePowerState();

			TaskBarManagerInfoView.GetInstance().ResetState();
            if (backToView == null)
            {
                CloudBackupMainView view = new CloudBackupMainView();
                view.VM = new CloudBackupMainViewModel();
                ViewBase.ChangeSubView(view, true);
            }
            else
            {
                // The back view's model is refreshed before the view is shown again.
                ViewModelBase vm = backToView.DataContext as ViewModelBase;
                if (vm != null)
                {
                    vm.RefreshDataContent();
                }

                ViewBase.ChangeSubView(backToView, true);
            }

			return true;
		}

		/// <summary>
		/// Acts only on Yes. It disables further cancelling, asks the worker to stop, ends the
		/// taskbar state and shows the cancel message, whose OK leads to GoToHomePage. The worker
		/// then finishes through its cancellation branch.
		/// </summary>
		private bool ConfirmCancellationCallback(MessageBoxResult messageBoxResult)
		{

			if (messageBoxResult == MessageBoxResult.Yes)
			{
				IsCancelationAllowed = false;
				bgwCreateOnlinedataMigration.CancelAsync();

				TaskBarManagerInfoView.GetInstance().EndState(false);

				ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_002"), MessageBoxButton.OK, GoToHomePage);
			}

			return true;
		}

		/// <summary>
		/// Runs on the thread-pool thread queued by ClearEvent. It stops monitoring, detaches the
		/// handler and drops the monitor.
		/// </summary>
		private void CloseEvent(object state)
		{
			if (cns != null)
			{
				cns.StopNetworkCheck();
				cns.NetworkUpdated -= CnsNetworkUpdated;
				cns = null;
			}
		}

		/// <summary>
		/// Only opens a Yes/No confirmation; the actual cancel happens in
		/// ConfirmCancellationCallback.
		/// </summary>
		private void CancelMigration(object o)
		{
			ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_HOME_024"), MessageBoxButton.YesNo, ConfirmCancellationCallback);
		}
		#endregion

		/// <summary>
		/// The values are overlapping bit patterns (3 shares bits with 1 and 2), and the completion
		/// handler's key selection depends on this.
		/// </summary>
		public enum MigrationError
		{
			NONE = 0,
			SUCESS = 1,
			MIGRATION_CANCEL_BY_USER = 2,
			MIGRATION_ERROR = 3,
            MIGRATION_ERROR_NETWORK = 4
		}
	}
}
