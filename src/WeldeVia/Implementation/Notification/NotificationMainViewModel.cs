/*
 * Builds the notifications screen. On construction it makes sure the static map from notification
 * type to factory method is filled. It then reads the stored notifications from
 * NotificationManager. Each notification whose type has a factory becomes a NotifDescription with
 * translated labels and an optional button command, gets a sequential ID and is added to the bound
 * collection. The collection is then sorted and the notifications are marked as viewed. Changing
 * SelectedIndex re-sorts the same collection in place. A button command swaps in another screen
 * through ViewBase, and the delete command removes an item from the manager and then from the
 * list.
 */
using STOLIndexManagement;
using STUIComponents;
using STUICore;
using STUICore.Core;
using STUICore.UpdateService;
using STUICore.Notification;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using WeldeVia.Implementation.ActivityLog;
using WeldeVia.Implementation.Backup;
using WeldeVia.Implementation.Backup.CDP;
using WeldeVia.Implementation.Backup.CloudBackup.CDP;
using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
using WeldeVia.Implementation.Backup.System;
using WeldeVia.Implementation.DiskMaster;
using WeldeVia.Implementation.Manage;
using WeldeVia.Implementation.Manage.Cloud;
using WeldeVia.Implementation.ProtectionIndex;
using WeldeVia.Implementation.Upgrade;
using WeldeVia.Implementation.Update;
using STUIViews;
using STUIViews.ActivityLog;
using STUIViews.Backup;
using STUIViews.Backup.CDP;
using STUIViews.Backup.CloudBackup.CDP;
using STUIViews.Backup.CloudBackup.UserAccount;
using STUIViews.Backup.SystemBackup;
using STUIViews.DiskMaster;
using STUIViews.Manage;
using STUIViews.Manage.Cloud;
using STUIViews.ProtectionIndex;
using STUIViews.Upgrade;
using STUIViews.Update;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TranslateFrmk;

namespace WeldeVia.Implementation.Notification
{
    /// <summary>
    /// View model behind the notifications list, exposing the sort choices, the sorted
    /// notifications and a command back to the home screen.
    /// </summary>
    public class NotificationMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NotificationMainViewModel()
        {
            // The map is static and starts empty, so only the first instance fills it and later
            // instances reuse it. The environment check inside FillAssoc is therefore evaluated
            // only once, at first construction.
            if (assoc.Count == 0)
            {
                FillAssoc();
            }

            // The back command is always enabled, because OnCanOpenBack returns true
            // unconditionally.
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            // The collection must exist before FillNotificationList runs, since that method adds
            // to it and SortBy clears and refills it.
            Notifications = new ObservableCollection<NotifDescription>();
            // The order of these three labels matches the cases in SortBy: index 0 is newest
            // first, 1 is oldest first, 2 is most critical first. Each label is translated once,
            // when the instance is constructed.
            SortByItems = new List<string> { GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_004"), GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_005"), GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_006") };

            // Runs last because it depends on both the collection and the map being ready.
            FillNotificationList();
        }

        #region properties
        /// <summary>
        /// Labels for the sort selector; their positions are the values SelectedIndex is expected
        /// to take.
        /// </summary>
        public List<string> SortByItems
        {
            get;
            private set;
        }

        private int selectedIndex;
        /// <summary>
        /// Setting a new value re-sorts the list before raising the change notification. Setting
        /// the same value does nothing at all. A value outside 0 to 2 is stored, but the list keeps
        /// its current order because SortBy has no case for it.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SortBy();
                    OnPropertyChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// Backing field of the bound list; SortBy and DeleteCommand mutate this same instance
        /// rather than replacing it.
        /// </summary>
        private ObservableCollection<NotifDescription> notifications;
        /// <summary>
        /// The setter raises a change only when the reference changes, so in-place edits raise
        /// "Notifications" explicitly instead.
        /// </summary>
        public ObservableCollection<NotifDescription> Notifications       
        {
            get => notifications;
            set
            {
                if (notifications != value)
                {
                    notifications = value;
                    OnPropertyChanged("Notifications");
                }
            }
        }

        /// <summary>
        /// Bound to the back button; it is built in the constructor from OpenBack and
        /// OnCanOpenBack.
        /// </summary>
        public ICommand OpenBackCommand { get; set; }
        #endregion properties

        #region private functions
        /// <summary>
        /// Replaces the map with a fresh dictionary of factory methods, one per notification type.
        /// Entries are set with the indexer, so assigning a type twice would keep the last factory.
        /// Types left out of the map get no factory, and FillNotificationList silently skips stored
        /// notifications of those types.
        /// </summary>
        private static void FillAssoc()
        {
            assoc = new Dictionary<NotificationType, Func<NotifDescription>>();
            assoc[NotificationType.Welcome] = GetWelcomeNotif;
            assoc[NotificationType.Overview] = GetOverviewNotif;
            assoc[NotificationType.TipsTricks] = GetTipsTricksNotif;
            assoc[NotificationType.HelpSupport] = GetHelpSupportNotif;
            assoc[NotificationType.PremiumUpsell] = GetPremiumUpsellNotif;
            assoc[NotificationType.CloudUpsell] = GetCloudUpsellNotif;
            assoc[NotificationType.UpdateAvailable] = GetUpdateAvailableNotif;
            assoc[NotificationType.UpdateFailed] = GetUpdateFailedNotif;

            // The schedule, backup-error and rescue-disk entries are added only when the system
            // environment is reported as good. Otherwise those notifications never appear in the
            // list.
            if (SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                assoc[NotificationType.SetupScheduleForBackupDevice] = GetSetupBackupWithScheduleNotif;
                assoc[NotificationType.BackupError] = GetBackupErrorDeviceFullNotif;
                assoc[NotificationType.SubscriptionRescue] = GetCreateRescueDiskNotif;
            }

            assoc[NotificationType.SubscriptionDevice] = GetRestoreDeviceUseNotif;
            assoc[NotificationType.CloudMaintenance] = GetCloudMaintenanceNotif;
            assoc[NotificationType.RestoreError] = GetRestoreErrorNotif;
            assoc[NotificationType.FreeUseOverSoon] = GetFreePeriodOverSoonNotif;
            assoc[NotificationType.RenewSubscription] = GetRenewalDateNotif;
            assoc[NotificationType.CloudFull] = GetCloudFullNotif;
            assoc[NotificationType.AccountNotActivated] = GetAccountNotActivatedNotif;
            assoc[NotificationType.AccountSuspended] = GetAccountSuspendedNotif;
            assoc[NotificationType.CloudMigrated] = GetCloudMigratedNotif;
            assoc[NotificationType.OSMigration] = GetOSMigrationNotif;
            assoc[NotificationType.OSMigrationOldRecovery] = GetOSMigrationOldRecoveryNotif;
            assoc[NotificationType.OSMigrationNewMedia] = GetOSMigrationNewMediaNotif;
        }

        #region call views
        #region openWindows
        /// <summary>
        /// Shows the activity log screen. The view becomes the main view first and then receives
        /// its view model. Restore errors, device-use notifications and, through
        /// ViewBackupErrorCommand, backup errors all lead here.
        /// </summary>
        private static void OpenActivityLogCommand(object obj)
        {
            ActivityLogMainView ActivityLogView = new ActivityLogMainView();
            ViewBase.ChangeMainView(ActivityLogView);
            ActivityLogView.VM = new ActivityLogViewModel();
        }

        /// <summary>
        /// Opens the manage screen on its cloud feature with the cloud management page as subview.
        /// It then runs that page's upgrade-storage command with a null parameter. Both view models
        /// are attached before the views are swapped in. Used by the free-period and renewal
        /// notifications.
        /// </summary>
        private static void RenewalCommand(object obj)
        {
            ManageMainView manageView = new ManageMainView();
            manageView.VM = new ManageMainViewModel(Implementation.Manage.Features.Cloud);
            CloudMainView cloudManage = new CloudMainView();
            CloudMainViewModel MVM = new CloudMainViewModel();
            cloudManage.VM = MVM;
            ViewBase.ChangeMainView(manageView);
            ViewBase.ChangeSubView(cloudManage);
            MVM.UpgradeStorageCommand.Execute(null);
        }

        /// <summary>
        /// Opens the protection index screen, attaching its view model after the view is shown.
        /// </summary>
        private static void WelcomeCommand(object obj)
        {
            ProtectionIndexMain view = new ProtectionIndexMain();
            ViewBase.ChangeMainView(view);
            view.VM = new ProtectionIndexMainViewModel();
        }

        /// <summary>
        /// Returns to the home screen. The overview, cloud-maintenance and account-not-activated
        /// notifications all use this.
        /// </summary>
        private static void OverviewNotifCommand(object obj)
        {
            Home view = new Home();
            ViewBase.ChangeMainView(view);
            view.VM = new HomeViewModel();
        }

        /// <summary>
        /// Picks a destination depending on account state. It first refreshes the account
        /// information, passing false. A logged-in cloud account opens the cloud continuous-backup
        /// settings. Failing that, an upgraded system opens the local continuous-backup page. If
        /// neither holds, the click has no effect.
        /// </summary>
        private static void TipsTicksCommand(object obj)
        {
            OLAccountManager manager = new OLAccountManager();
            manager.RefreshCurrentAccountInfoExtended(false);

            // A login counts only when the current account exists and its login string is
            // non-empty.
            if (manager.CurrentAccount != null && !string.IsNullOrEmpty(manager.CurrentAccount.Login))
            {
                BackupMainView dataBackupWindow = new BackupMainView();
                ViewBase.ChangeMainView(dataBackupWindow);
                dataBackupWindow.VM = new BackupMainViewModel(Implementation.Backup.Features.Cloud);
                CloudBackupCDPSettingsView dataBackupCDPView = new CloudBackupCDPSettingsView();
                dataBackupCDPView.VM = new CloudBackupCDPSettingsViewModel();
                ViewBase.ChangeSubView(dataBackupCDPView, true);
            }

            else if (STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded())
            {
                // This view model is attached before the view is swapped in, unlike the cloud
                // branch above, which attaches it after.
                BackupMainView dataBackupWindow = new BackupMainView();
                dataBackupWindow.VM = new BackupMainViewModel(Implementation.Backup.Features.Data);
                ViewBase.ChangeMainView(dataBackupWindow);
                // Fully qualified names select the local data-backup continuous-protection view
                // and view model.
                STUIViews.Backup.CDP.CDPMainView dataBackupCDPView = new STUIViews.Backup.CDP.CDPMainView();
                dataBackupCDPView.VM = new WeldeVia.Implementation.Backup.CDP.CDPMainViewModel();
                ViewBase.ChangeSubView(dataBackupCDPView, true);
            }
        }

        private static void HelpSupportCommand(object obj)
        {
            // The path is built as <InstallPath>\locale\Help\<BaseLanguage>\index.htm, with the
            // install path read from the registry and the folder named by the translator's base
            // language.
            String helpPath = string.Format(@"{0}\locale\Help\{1}\index.htm", RegistryHelper.ReadInRegistryDataSafe("InstallPath"), GenericTranslateManager.GetInstance().BaseLanguage);
            if (File.Exists(helpPath))
            {
                // The help page is handed to the operating system to open.
                Process.Start(new ProcessStartInfo(helpPath));
            }
            else
            {
                // A missing help file is only logged, so the user sees no feedback for the click.
                STUICore.Logging.UILoger.Log("HELP : File not found : " + helpPath);
            }
        }

        /// <summary>
        /// Opens the upgrade screen. Used by the premium upsell notification and by the OS
        /// migration notification when the system is not upgraded.
        /// </summary>
        private static void PremiumUpsellCommand(object obj)
        {
            UpgradeMainViewModel upgradeVM = new UpgradeMainViewModel();
            UpgradeMainView upgVw = new UpgradeMainView();
            upgVw.VM = upgradeVM;
            ViewBase.ChangeMainView(upgVw);
        }

        /// <summary>
        /// Opens the backup screen on its system feature with the backup-process subview, driven by
        /// a CreateProcessViewModel. Used by the OS migration notification when the system is
        /// already upgraded.
        /// </summary>
        private static void Win81FsbCommand(object obj)
        {
            BackupProcessView win81Vw = new BackupProcessView();
            CreateProcessViewModel win81VM = new CreateProcessViewModel();
            win81Vw.VM = win81VM;

            BackupMainView dataBackupWindow = new BackupMainView();
            dataBackupWindow.VM = new BackupMainViewModel(Implementation.Backup.Features.System);
            ViewBase.ChangeMainView(dataBackupWindow);
            ViewBase.ChangeSubView(win81Vw);
        }

        /// <summary>
        /// The account view model receives its own view in its constructor before the view is given
        /// that view model. The account page is then shown as a subview of the backup screen on its
        /// cloud feature.
        /// </summary>
        private static void CloudUpsellCommand(object obj)
        {
            CloudBackupUserAccountView cloudAccountView = new CloudBackupUserAccountView();
            CloudBackupUserAccountViewModel cloudAccountVM = new CloudBackupUserAccountViewModel(cloudAccountView);
            cloudAccountView.VM = cloudAccountVM;

            BackupMainView dataBackupWindow = new BackupMainView();
            dataBackupWindow.VM = new BackupMainViewModel(Implementation.Backup.Features.Cloud);
            ViewBase.ChangeMainView(dataBackupWindow);
            ViewBase.ChangeSubView(cloudAccountView, true);
        }

        /// <summary>
        /// Shared by the update-available and update-failed notifications. It fetches update info
        /// and passes it to CheckForUpdate. Depending on IsUpdateAvailable, it then shows either an
        /// up-to-date popup or a what's-new popup, each modal and owned by the main window. Any
        /// exception is logged with its message and reported to the user through a translated
        /// message box.
        /// </summary>
        private static void UpdateAvailableCommand(object obj)
        {
            try
            {
                WebUpdateInfo uinfo = UpdateManager.GetInstance().GetWebUpdateInfo();
                UpdateManager.GetInstance().CheckForUpdate(uinfo);

                // The flag is read from the same info object after CheckForUpdate has been called
                // with it.
                if (!uinfo.IsUpdateAvailable)
                {
                    UpToDateViewModel upToDateViewModel = new UpToDateViewModel();
                    UpToDatePopup upToDatePopup = new UpToDatePopup() { VM = upToDateViewModel, Owner = Application.Current.MainWindow };
                    upToDatePopup.ShowDialog();
                }
                else
                {
                    // The registry value is written as the string "true" before the what's-new
                    // popup opens.
                    RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", "true");
                    WhatsNewPopupViewModel whatsNewViewModel = new WhatsNewPopupViewModel(uinfo);
                    WhatsNewPopup whatsNewPopup = new WhatsNewPopup() { VM = whatsNewViewModel, Owner = Application.Current.MainWindow };
                    whatsNewPopup.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                STUICore.Logging.UILoger.Log(String.Format("Error while checking for update: {0}", ex.Message));
                ViewModelFactory.ShowMessageBox(
                        GenericTranslateManager.GetInstance().getValueByKey("IDS_ERR_006"), STUIMvvmCommon.Service.MessageBoxButton.Ok, null);
            }
        }

        /// <summary>
        /// Opens the backup screen with the parameterless BackupMainViewModel, unlike the other
        /// backup paths that pass a feature. The schedule frequency page is shown as its subview.
        /// </summary>
        private static void SetupScheduleCommand(object obj)
        {
            BackupMainView dataBW = new BackupMainView();
            ViewBase.ChangeMainView(dataBW);
            dataBW.VM = new BackupMainViewModel();
            FrequencyView dataScheduleV = new FrequencyView();
            FrequencyViewModel dataScheduleVM = new FrequencyViewModel();
            dataScheduleV.VM = dataScheduleVM;
            ViewBase.ChangeSubView(dataScheduleV, true);
        }

        /// <summary>
        /// Backup errors are shown through the same activity log screen as restore errors.
        /// </summary>
        private static void ViewBackupErrorCommand(object obj)
        {
            OpenActivityLogCommand(obj);
        }

        /// <summary>
        /// Opens the rescue media screen, with its view model attached after the view is shown.
        /// </summary>
        private static void CreateRescueDiskCommand(object obj)
        {
            RescueMediaMain rescueMediaView = new RescueMediaMain();
            ViewBase.ChangeMainView(rescueMediaView);
            rescueMediaView.VM = new DiskMasterMainViewModel();
        }

        /// <summary>
        /// Same destination as RenewalCommand, but here the views are swapped in before the cloud
        /// page receives its view model. The upgrade-storage command then runs with a null
        /// parameter.
        /// </summary>
        private static void CloudFullCommand(object obj)
        {
            ManageMainView manageView = new ManageMainView();
            manageView.VM = new ManageMainViewModel(Implementation.Manage.Features.Cloud);
            ViewBase.ChangeMainView(manageView);
            CloudMainView cloudManage = new CloudMainView();
            ViewBase.ChangeSubView(cloudManage);
            CloudMainViewModel MVM = new CloudMainViewModel();
            cloudManage.VM = MVM;
            MVM.UpgradeStorageCommand.Execute(null);
        }

        /// <summary>
        /// The account view model is switched to its edit page before it is attached to the view.
        /// The view then opens as a subview of the cloud backup screen.
        /// </summary>
        private static void AccoutNotActivateCommand(object obj)
        {
            CloudBackupUserAccountView cloudAccountView = new CloudBackupUserAccountView();
            CloudBackupUserAccountViewModel cloudAccountVM = new CloudBackupUserAccountViewModel(cloudAccountView);
            cloudAccountVM.GoToEditPage();
            cloudAccountView.VM = cloudAccountVM;

            BackupMainView dataBackupWindow = new BackupMainView();
            dataBackupWindow.VM = new BackupMainViewModel(Implementation.Backup.Features.Cloud);
            ViewBase.ChangeMainView(dataBackupWindow);
            ViewBase.ChangeSubView(cloudAccountView, true);
        }

        /// <summary>
        /// Same steps as AccoutNotActivateCommand: the account page opens on its edit page inside
        /// the cloud backup screen.
        /// </summary>
        private static void AccountSuspendedCommand(object obj)
        {
            CloudBackupUserAccountView cloudAccountView = new CloudBackupUserAccountView();
            CloudBackupUserAccountViewModel cloudAccountVM = new CloudBackupUserAccountViewModel(cloudAccountView);
            cloudAccountVM.GoToEditPage();
            cloudAccountView.VM = cloudAccountVM;

            BackupMainView dataBackupWindow = new BackupMainView();
            dataBackupWindow.VM = new BackupMainViewModel(Implementation.Backup.Features.Cloud);
            ViewBase.ChangeMainView(dataBackupWindow);
            ViewBase.ChangeSubView(cloudAccountView, true);
        }
        #endregion openWindows

        /// <summary>
        /// Shows a fresh home screen, passing true to ChangeMainView. Used by the back command, and
        /// by DeleteCommand when the last notification is removed.
        /// </summary>
        private static void OpenBack(object o)
        {
            Home view = new Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }
        #endregion call views

        #region Obtains Notifications
        /// <summary>
        /// Each factory builds a new description on every call, with labels translated at that
        /// moment. FillNotificationList then overwrites the date, criticality, delete command, ID
        /// and type on the result.
        /// </summary>
        private static NotifDescription GetWelcomeNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_040"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_009"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_010"),
                BtnCommand = new DelegateCommand<object>(WelcomeCommand),
                NotifType = NotificationType.Welcome
            };

            return notif;
        }

        /// <summary>
        /// No button: HasCommand is false and no command is set.
        /// </summary>
        private static NotifDescription GetCloudMigratedNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_CDP_014"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_OCDP_ARCHIVED"),
                HasCommand = false,
                NotifType = NotificationType.CloudMigrated
            };

            return notif;
        }

        /// <summary>
        /// The description depends on whether the system is upgraded. Not upgraded leads to the
        /// upgrade screen; upgraded leads to the system backup process page.
        /// </summary>
        private static NotifDescription GetOSMigrationNotif()
        {
            bool sysUpgraded = STUIComponents.Upgrade.UpgradeHandler.IsSystemUpgraded();
            if (!sysUpgraded)
            {
                NotifDescription notif = new NotifDescription
                {
                    TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_WIN81_TITLE"),
                    DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_WIN81_UPGRADE_BASIC"),
                    HasCommand = true,
                    BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_SHOW_UPGRADE_FEATURES"),
                    BtnCommand = new DelegateCommand<object>(PremiumUpsellCommand),
                    NotifType = NotificationType.OSMigration
                };

                return notif;
            }
            else
            {
                // This branch sets no NotifType; FillNotificationList assigns the stored type
                // afterwards in either case.
                NotifDescription notif = new NotifDescription
                {
                    TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_WIN81_TITLE"),
                    DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_WIN81_UPGRADE_PREMIUM_NO_MERGE"),
                    HasCommand = true,
                    BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_WIN81_SYSTEM_BACKUP"),
                    BtnCommand = new DelegateCommand<object>(Win81FsbCommand)
                };

                return notif;
            }
        }

        /// <summary>
        /// Informational only, with no button.
        /// </summary>
        private static NotifDescription GetOSMigrationOldRecoveryNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_WIN81_TITLE"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_WIN81_OLDER_RECOVERY_MEDIA"),
                HasCommand = false,
                NotifType = NotificationType.OSMigrationOldRecovery
            };

            return notif;
        }

        /// <summary>
        /// Informational only, with no button.
        /// </summary>
        private static NotifDescription GetOSMigrationNewMediaNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_WIN81_TITLE"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_022"),
                HasCommand = false,
                NotifType = NotificationType.OSMigrationNewMedia
            };

            return notif;
        }

        private static NotifDescription GetOverviewNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_042"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_012"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_013"),
                BtnCommand = new DelegateCommand<object>(OverviewNotifCommand),
                NotifType = NotificationType.Overview
            };

            return notif;
        }

        /// <summary>
        /// The button leads to TipsTicksCommand, which may do nothing when no account is logged in
        /// and the system is not upgraded.
        /// </summary>
        private static NotifDescription GetTipsTricksNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_043"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_014"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_015"),
                BtnCommand = new DelegateCommand<object>(TipsTicksCommand),
                NotifType = NotificationType.TipsTricks
            };

            return notif;
        }

        /// <summary>
        /// The button opens the localized help page, or only logs a message if the file is absent.
        /// </summary>
        private static NotifDescription GetHelpSupportNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_044"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_016"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_017"),
                BtnCommand = new DelegateCommand<object>(HelpSupportCommand),
                NotifType = NotificationType.HelpSupport
            };

            return notif;
        }

        private static NotifDescription GetPremiumUpsellNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_045"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_018"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_033"),
                BtnCommand = new DelegateCommand<object>(PremiumUpsellCommand),
                NotifType = NotificationType.PremiumUpsell
            };

            return notif;
        }

        /// <summary>
        /// Shares its button label key with the premium upsell notification, but opens the cloud
        /// account page instead.
        /// </summary>
        private static NotifDescription GetCloudUpsellNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_046"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_020"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_033"),
                BtnCommand = new DelegateCommand<object>(CloudUpsellCommand),
                NotifType = NotificationType.CloudUpsell
            };

            return notif;
        }

        private static NotifDescription GetUpdateAvailableNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_047"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_021"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_022"),
                BtnCommand = new DelegateCommand<object>(UpdateAvailableCommand),
                NotifType = NotificationType.UpdateAvailable
            };

            return notif;
        }

        /// <summary>
        /// Reuses the update-available button label and command, so a failed update leads to a
        /// fresh update check.
        /// </summary>
        private static NotifDescription GetUpdateFailedNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_048"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_023"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_022"),
                BtnCommand = new DelegateCommand<object>(UpdateAvailableCommand),
                NotifType = NotificationType.UpdateFailed
            };

            return notif;
        }

        /// <summary>
        /// Only reachable when FillAssoc ran with a good system environment.
        /// </summary>
        private static NotifDescription GetSetupBackupWithScheduleNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_049"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_024"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_025"),
                BtnCommand = new DelegateCommand<object>(SetupScheduleCommand),
                NotifType = NotificationType.SetupScheduleForBackupDevice
            };

            return notif;
        }

        /// <summary>
        /// Only reachable when FillAssoc ran with a good system environment; the button shows the
        /// activity log.
        /// </summary>
        private static NotifDescription GetBackupErrorDeviceFullNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_050"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_026"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_027"),
                BtnCommand = new DelegateCommand<object>(ViewBackupErrorCommand),
                NotifType = NotificationType.BackupError
            };

            return notif;
        }

        private static NotifDescription GetRestoreErrorNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_052"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_032"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_033"),
                BtnCommand = new DelegateCommand<object>(OpenActivityLogCommand),
                NotifType = NotificationType.RestoreError
            };

            return notif;
        }

        /// <summary>
        /// Uses the same title and description keys as GetRestoreDeviceUseNotif. The title key
        /// doubles as the button label, and the button opens the rescue media screen.
        /// </summary>
        private static NotifDescription GetCreateRescueDiskNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_053"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_034"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_053"),
                BtnCommand = new DelegateCommand<object>(CreateRescueDiskCommand),
                NotifType = NotificationType.SubscriptionRescue
            };

            return notif;
        }

        /// <summary>
        /// Same title and description as the rescue-disk notification, but a different button label
        /// and a different destination, the activity log.
        /// </summary>
        private static NotifDescription GetRestoreDeviceUseNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_053"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_034"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_035"),
                BtnCommand = new DelegateCommand<object>(OpenActivityLogCommand),
                NotifType = NotificationType.SubscriptionDevice
            };

            return notif;
        }

        /// <summary>
        /// Shares its button label and RenewalCommand with the renewal notification; only the title
        /// and description differ.
        /// </summary>
        private static NotifDescription GetFreePeriodOverSoonNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_059"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_058"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_036"),
                BtnCommand = new DelegateCommand<object>(RenewalCommand),
                NotifType = NotificationType.FreeUseOverSoon
            };

            return notif;
        }

        private static NotifDescription GetRenewalDateNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_054"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_035"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_036"),
                BtnCommand = new DelegateCommand<object>(RenewalCommand),
                NotifType = NotificationType.RenewSubscription
            };

            return notif;
        }

        /// <summary>
        /// The button just returns to the home screen.
        /// </summary>
        private static NotifDescription GetCloudMaintenanceNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_051"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_031"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_TOAST_108"),
                BtnCommand = new DelegateCommand<object>(OverviewNotifCommand),
                NotifType = NotificationType.CloudMaintenance
            };

            return notif;
        }

        /// <summary>
        /// No button: HasCommand is false and no command is set.
        /// </summary>
        private static NotifDescription GetCloudFullNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_055"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_037"),
                HasCommand = false,
                NotifType = NotificationType.CloudFull
            };

            return notif;
        }

        /// <summary>
        /// The button returns to the home screen rather than the account edit page.
        /// </summary>
        private static NotifDescription GetAccountNotActivatedNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_056"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_038"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_013"),
                BtnCommand = new DelegateCommand<object>(OverviewNotifCommand),
                NotifType = NotificationType.AccountNotActivated
            };

            return notif;
        }

        /// <summary>
        /// The button opens the cloud account page in edit mode.
        /// </summary>
        private static NotifDescription GetAccountSuspendedNotif()
        {
            NotifDescription notif = new NotifDescription
            {
                TitleLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_057"),
                DescripLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_039"),
                HasCommand = true,
                BtnLabel = GenericTranslateManager.GetInstance().getValueByKey("IDS_NOTIF_022"),
                BtnCommand = new DelegateCommand<object>(AccountSuspendedCommand),
                NotifType = NotificationType.AccountSuspended
            };

            return notif;
        }
        #endregion Obtains Notifications

        /// <summary>
        /// Fill the list
        /// </summary>
        private void FillNotificationList()
        {
            // The counter advances only for notifications that have a factory. IDs are therefore
            // contiguous from 0, in the manager's order, before sorting. For example, if the
            // stored types are Welcome, an unmapped type, then Overview, the IDs come out as 0 and
            // 1. DeleteCommand finds items by this ID.
            int i = 0;
            List<STUICore.Notification.Notification> notifs = NotificationManager.Instance.GetNotifs();
            foreach (STUICore.Notification.Notification notif in notifs)
            {
                Func<NotifDescription> func = null;
                // A type with no factory leaves func null, and that notification is skipped.
                assoc.TryGetValue(notif.Type, out func);
                if (func != null)
                {
                    // Invokes the same delegate through the map, producing a new description from
                    // that factory.
                    NotifDescription nD = assoc[notif.Type]();
                    nD.CreationDate = notif.CreationDate;
                    nD.Criticality = notif.Criticality;
                    nD.DeleteCommand = new DelegateCommand<object>(DeleteCommand);
                    nD.NotificationID = i;
                    // Copies the stored type over whatever the factory set, so every listed item
                    // carries the type the manager reported.
                    nD.NotifType = notif.Type;

                    Notifications.Add(nD);

                    i++;
                }
            }
            // On a new instance the field is already 0, so this setter does not fire SortBy. That
            // is why SortBy is called explicitly on the next line.
            SelectedIndex = 0;
            SortBy();
            // Notifications are marked as viewed only after the list has been built and sorted.
            NotificationManager.Instance.MarkAsViewed();
        }

        /// <summary>
        /// Builds a sorted copy, then clears and refills the same collection so bindings keep their
        /// instance. LINQ ordering is stable, so ties keep their current relative order. For
        /// example, items dated 1, 3, 2 become 3, 2, 1 under index 0 and 1, 2, 3 under index 1.
        /// </summary>
        private void SortBy()
        {
            List<NotifDescription> lNotifs = null;

            switch (SelectedIndex)
            {
                case 0:
                    lNotifs = Notifications.OrderByDescending(p => p.CreationDate).ToList();
                    break;

                case 1:
                    lNotifs = Notifications.OrderBy(p => p.CreationDate).ToList();
                    break;

                case 2:
                    lNotifs = Notifications.OrderByDescending(p => p.Criticality).ToList();
                    break;

                default:
                    break;
            }

            // The copy stays null only when SelectedIndex is outside 0 to 2, and then the list is
            // left untouched.
            if (lNotifs != null)
            {
                Notifications.Clear();
                foreach (NotifDescription nd in lNotifs)
                {
                    Notifications.Add(nd);
                }

                // Raised in addition to the collection's own change events, since the property's
                // setter is not used here.
                OnPropertyChanged("Notifications");
            }
        }

        /// <summary>
        /// Deletes the notification whose ID is passed as a boxed int; any other parameter type is
        /// ignored. The lookup uses the IDs assigned in FillNotificationList. SingleOrDefault would
        /// throw if two items shared an ID, but the counter keeps them unique.
        /// </summary>
        private void DeleteCommand(object obj)
        {
            if (obj is int)
            {
                int id = (int)obj;
                var notifDest = Notifications.SingleOrDefault(s => s.NotificationID.Equals(id));
                // The manager identifies the notification by type and creation date. The item
                // leaves the list only if the manager reports a successful delete; otherwise
                // nothing changes.
                if (notifDest != null && NotificationManager.Instance.DeleteNotif(notifDest.NotifType, notifDest.CreationDate))
                {
                    // The list update runs through the application dispatcher with Invoke, which
                    // waits for it to finish.
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                            {
                                Notifications.Remove(notifDest);
                                OnPropertyChanged("Notifications");
                                // When the last notification is removed, the screen returns to
                                // home.
                                if (Notifications.Count == 0)
                                {
                                    OpenBack(null);
                                }
                            }));
                }
            }
        }
        #endregion private functions

        #region private attributes
        /// <summary>
        /// Static map from notification type to factory, shared by all instances. It is created
        /// empty and replaced by FillAssoc on first construction.
        /// </summary>
        private static IDictionary<NotificationType, Func<NotifDescription>> assoc = new Dictionary<NotificationType, Func<NotifDescription>>();
        #endregion private attributes
    }
}
