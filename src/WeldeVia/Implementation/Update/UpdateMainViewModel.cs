/*
 * Lets the user check for and start an application web update. The constructor queues network
 * monitoring on a thread-pool thread, and each network notification sets CanUpdate. ButtonAction
 * disables updating, locks the UI and asks UpdateManager for web update info, then offers the
 * update, reports none, or reports an error. The lock and CanUpdate are restored on each path
 * except an accepted update. There, ConfirmWebUpdate hands off to StartWebUpdate, which launches
 * the setup program and shuts the application down, restoring the UI only if the launch throws.
 * OpenBackCommand swaps the main view back to Home.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using TranslateFrmk;
using STUICore.Core;
using STUICore.Logging;
using STUICore.MonitorNetwork;
using STUICore.UpdateService;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews;

namespace WeldeVia.Implementation.Update
{
    public class UpdateMainViewModel : ViewModelBase
    {
        private bool isChecked;
        private bool isCheckingUpdate;
        private bool canUpdate;
        private CheckNetworkStatus cns;
        private ComputerDataCollector computerDataCollector;
        private string description;

        public UpdateMainViewModel()
        {
            // Network monitoring runs on a pool thread, so construction does not wait for it;
            // BgWorkerDoWork recreates cns only if it is null.
            cns = new CheckNetworkStatus();
            ThreadPool.QueueUserWorkItem(BgWorkerDoWork);
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            CheckBoxCommand = new DelegateCommand<object>(CheckBoxChecked, OnCanCheckBox);
            ButtonCommand = new DelegateCommand<object>(ButtonAction, OnCanButtonAction);
            IsCheckingUpdate = false;
            // Update stays disabled until NetworkUpdated reports a status or a button action
            // finishes.
            CanUpdate = false;
            computerDataCollector = new ComputerDataCollector();
            // IDS_UPDT_002 is a format string whose {0} receives the version from
            // Helper.GetVersion(); the same text is also logged.
            Description = string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_UPDT_002"), STUICore.Core.Helper.GetVersion());
            UILoger.Log(string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_UPDT_002"), STUICore.Core.Helper.GetVersion()));
        }

        private void BgWorkerDoWork(object state)
        {
            if (cns == null)
            {
                cns = new CheckNetworkStatus();
            }

            // The handler is attached before checking starts, so every notification raised once
            // checking begins reaches NetworkUpdated.
            cns.NetworkUpdated += NetworkUpdated;
            cns.StartNetworkCheck();
        }

        private void NetworkUpdated()
        {
            if (cns != null)
            {
                // CanUpdate follows the latest reported online status; the null check skips the
                // update if cns is not set.
                CanUpdate = cns.OnlineNetWorkIsAvaible;
            }
        }

        public ICommand OpenBackCommand { get; private set; }
        public ICommand CheckBoxCommand { get; private set; }
        public ICommand ButtonCommand { get; private set; }

        public bool IsCheckingUpdate
        {
            get
            {
                return isCheckingUpdate;
            }

            set
            {
                isCheckingUpdate = value;
                OnPropertyChanged("IsCheckingUpdate");
            }
        }

        public bool CanUpdate
        {
            get
            {
                return canUpdate;
            }

            set
            {
                canUpdate = value;
                OnPropertyChanged("CanUpdate");
            }
        }

        public bool Checked
        {
            get
            {
                return isChecked;
            }

            set
            {
                if (value != isChecked)
                {
                    isChecked = value;
                    OnPropertyChanged("Checked");
                }
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                if (value != description)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Go back to previous view
        /// </summary>
        /// <param name="o">Parameter object</param>
        private static void OpenBack(object o)
        {
            // Replaces the whole main view with a new Home view and view model rather than
            // restoring a previous instance.
            var mainView = new Home { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(mainView);
        }

        /// <summary>
        /// Called if the user can go back
        /// </summary>
        /// <param name="o">Parameter object</param>
        /// <returns>Boolean indicating whether it is possible to execute the command</returns>
        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanButtonAction(object o)
        {
            return true;
        }

        private static bool OnCanCheckBox(object o)
        {
            return true;
        }

        private void CheckBoxChecked(object o)
        {
        }

        private void ButtonAction(object o)
        {
            // Updating is disabled and the UI locked before the query; every path that does not
            // start the web update must undo both.
            CanUpdate = false;
            ViewBase.LockUI();
            try
            {
                WebUpdateInfo webInfo = UpdateManager.GetInstance().GetWebUpdateInfo();
                // When an update exists, the method returns early with the UI still locked;
                // ConfirmWebUpdate or StartWebUpdate's failure path releases it.
                if (webInfo.IsUpdateAvailable)
                {
                    string message = string.Format("{0}\r\n{1}", TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_036"), TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_WEB_EULA_MANUAL_UPDATE_NOW"));
                    ViewModelFactory.ShowMessageBox(message, STUIMvvmCommon.Service.MessageBoxButton.YesNo, ConfirmWebUpdate);
                    return;
                }
                else
                {
                    ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_DS_099"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
                }
            }
            catch (Exception e)
            {
                // Any exception from the query lands here, including a null info object, since
                // reading IsUpdateAvailable on null throws.
                UILoger.Log(string.Format("Error while checking update availability: {0}", e.Message));
                ViewModelFactory.ShowMessageBox(TranslateFrmk.GenericTranslateManager.Instance.getValueByKey("IDS_DS_102"), STUIMvvmCommon.Service.MessageBoxButton.OK, null);
            }

            // Reached after the "no update" message or the error message.
            ViewBase.UnLockUI();
            CanUpdate = true;
        }

        private bool ConfirmWebUpdate(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            // Yes passes control to StartWebUpdate; any other answer releases the lock and
            // re-enables updating.
            if (messageBoxResult == STUIMvvmCommon.Service.MessageBoxResult.Yes)
            {
                StartWebUpdate();
            }
            else
            {
                ViewBase.UnLockUI();
                CanUpdate = true;
            }

            return true;
        }

        private void StartWebUpdate()
        {
            try
            {
                // The setup program is started with the /webupdate argument.
                ProcessStartInfo startInfo = new ProcessStartInfo { Arguments = "/webupdate", FileName = "DbrFactorySetup.exe" };
                Process.Start(startInfo);
                // Both the WPF and the Windows Forms application objects are shut down only after
                // Process.Start succeeds; if it throws, the catch restores the UI instead.
                System.Windows.Application.Current.Shutdown();
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception e)
            {
                UILoger.Log(string.Format("Error while calling Web Update: {0}", e.Message));
                ViewBase.UnLockUI();
                CanUpdate = true;
            }
        }
    }
}
