namespace WeldeVia
{
    using System;
    using System.Windows;
    using STUIMvvmCommon;
    using STUIMvvmCommon.View;
    using STUIViews;
    using WeldeVia.Implementation;

    /// <summary>
    /// The program's start: the main window with its view model, the message popups handed to the factory,
    /// then the first screen (the startup router FinalizeEnvViewModel, or a scheduled backup).
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Starts the program. "/scheduled:System", "/scheduled:Data" or "/scheduled:Cloud" runs that backup unattended.
        /// </summary>
        /// <param name="args">The command line.</param>
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new App();

            // The screens' background work reports to this thread (BackgroundWorker), whose dispatcher only runs from app.Run.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
            var mainWindow = new MainWindowView { VM = ViewModelFactory.GetViewModel(ViewModelEnum.mainWindow) };
            ViewModelFactory.ShowMessageBox = mainWindow.ShowMessageBox;
            ViewModelFactory.ShowMessageBoxExtended = mainWindow.ShowMessageBoxExtended;
            ViewModelFactory.ShowQuotasMessage = mainWindow.ShowQuotasMessage;
            mainWindow.Show();

            // The local continuous-backup service (a Windows service in the product, here a stand-in) runs while local CDP
            // (premium) is on, as the CDP switch reads it, for a selection with content.
            if (STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded()
                && STUICore.Core.RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled") == bool.TrueString
                && STUICore.Backup.Cdp.CDPProfileManagement.LoadProfileInfo().ListFiles.Count > 0)
            {
                new STCDPIndexManagement.CDPBackupServiceManager().StartService();
            }

            var scheduled = Array.Find(args, a => a.StartsWith("/scheduled:", StringComparison.OrdinalIgnoreCase));
            var kind = scheduled == null ? null : scheduled.Substring("/scheduled:".Length).ToLowerInvariant();

            // A system backup (any kind but data and cloud) is Premium, as its screens are: without it the program starts as usual.
            if (kind != null && kind != "data" && kind != "cloud" && !STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded())
            {
                kind = null;
            }

            if (kind == null)
            {
                mainWindow.Tag = new FinalizeEnvViewModel();
            }
            else
            {
                ApplicationEnvironment.GetInstance().IsBackupScheduled = true;
                switch (kind)
                {
                    case "data":
                        ViewBase.ChangeMainView(new STUIViews.Backup.DataBackup.BackupProcessView { VM = ViewModelFactory.GetViewModel(ViewModelEnum.DataCreateProcess) });
                        break;
                    case "cloud":
                        ViewBase.ChangeMainView(new STUIViews.Backup.CloudBackup.CloudBackupProcessView { VM = ViewModelFactory.GetViewModel(ViewModelEnum.CloudCreateProcess) });
                        break;
                    default:
                        ViewBase.ChangeMainView(new STUIViews.Backup.SystemBackup.BackupProcessView { VM = ViewModelFactory.GetViewModel(ViewModelEnum.SystemCreateProcess) });
                        break;
                }
            }

            app.Run(mainWindow);
        }
    }
}
