namespace WeldeVia.Implementation
{
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using STUIComponents.Upgrade;
    using STUICore.Backup.SystemBackup;
    using STUICore.Core;
    using STUICore.Logging;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Manage.Archive;
    using STUIViews.Manage.Merge;
    using STUIViews.Migration;
    using WeldeVia.Implementation.Manage.Archive;
    using WeldeVia.Implementation.Manage.Merge;
    using WeldeVia.Implementation.Migration;

    /// <summary>
    /// Class which manages migration finalization.
    /// </summary>
    public class FinalizeEnvViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FinalizeEnvViewModel" /> class.
        /// </summary>
        public FinalizeEnvViewModel()
        {
            UILoger.Log("FinalizeEnvViewModel");
            // Registry polling runs on a BackgroundWorker to keep the UI responsive; Redirect runs
            // from RunWorkerCompleted once polling ends.
            var bgw = new BackgroundWorker();
            bgw.DoWork += this.CheckTagInRegistry;
            bgw.RunWorkerCompleted += this.Redirect;
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Redirect to the next page
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event data</param>
        private void Redirect(object sender, RunWorkerCompletedEventArgs e)
        {
            // Checks run in priority order: migration, then merge, then archive, and Home only
            // when none applies.
            var migCondition = new SystemBackupConditions();
            //// If we are after windows upgrade, go on migration notification
            if (this.IsSystemMigrated())
            {
                UILoger.Log("Migration detected");
                // Read after IsSystemMigrated, which may have just written "1" here when no fsb
                // exists.
                string currentStep = RegistryHelper.ReadInRegistryDataSafe("CurrentMigrationStep");
                // Step "1" shows the end view; any other value, or none, shows the notification.
                if (!string.IsNullOrEmpty(currentStep) && currentStep.Equals("1"))
                {
                    MigrationEndView endView = new MigrationEndView { VM = new MigrationEndViewModel() };
                    ViewBase.ChangeMainView(endView, true);
                }
                else
                {
                    MigrationNotificationView ntfView = new MigrationNotificationView { VM = new MigrationNotificationViewModel() };
                    ViewBase.ChangeMainView(ntfView, true);
                }
            }
            else if (migCondition.IsMergeConditions() && UpgradeHandler.IsSystemUpgraded())
            {
                UILoger.Log("Have to merge !");
                MergeNotificationView mergeView = new MergeNotificationView { VM = new MergeNotificationModel() };
                ViewBase.ChangeMainView(mergeView, true);
            }
            else if (migCondition.IsArchiveConditions() && UpgradeHandler.IsSystemUpgraded())
            {
                UILoger.Log("Have to archive !");
                ArchiveNotificationView archView = new ArchiveNotificationView { VM = new ArchiveNotificationModel() };
                ViewBase.ChangeMainView(archView, true);
            }
            else
            {
                Home home = new Home { VM = ViewModelFactory.GetViewModel(STUIMvvmCommon.ViewModelEnum.HomeDiskMaster) };
                ViewBase.ChangeMainView(home, true);
            }
        }

        /// <summary>
        /// Determine if a fsb exists
        /// </summary>
        /// <returns>Return true if there is at least one fsb</returns>
        private bool IsThereFsb()
        {
            // A count of zero means no fsb exists.
            return STImageManagement.GetFsbCount() > 0;
        }

        /// <summary>
        /// Determine if migration
        /// </summary>
        /// <returns>Return true if migration</returns>
        private bool IsSystemMigrated()
        {
            //// If we are after windows upgrade
            string currentOs = RegistryHelper.ReadInRegistryDataSafe("CurrentWindows");
            // Exact, case-sensitive match; any other value, or a missing one, is treated as no
            // migration.
            if ("UPGRADETOWIN8".Equals(currentOs))
            {                
                // Side effect: with no fsb the migration step is forced to "1", which Redirect
                // then reads.
                if (this.IsThereFsb() == false)
                {
                    RegistryHelper.WriteInRegistryDataSafe("CurrentMigrationStep", "1");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if exits Tag in Registry when Finalization thread finished
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event data</param>
        private void CheckTagInRegistry(object sender, DoWorkEventArgs e)
        {
            UILoger.Log("CheckTagInRegistry");
            string isEnvFinalized;

            do
            {
                // Polls every 100 ms with no timeout; the loop ends only when envFinalized parses
                // to true.
                Thread.Sleep(100);

                isEnvFinalized = RegistryHelper.ReadInRegistryDataSafe("envFinalized");

                // Logged on each poll that finds the tag, so a "False" value is logged every 100
                // ms.
                if (isEnvFinalized != null)
                {
                    UILoger.Log("TAG IN REGISTRY => " + isEnvFinalized);
                }
            }
            while (string.IsNullOrEmpty(isEnvFinalized) || !bool.Parse(isEnvFinalized));
        }
    }
}
