/*
 * Builds the protection-index screen. It first refreshes the shared protection index. It then
 * turns each index entry into a display item with a translated title, description, action label
 * and navigation command, all looked up by the entry's type. Items go into slots fixed by an order
 * table that depends on the environment, and items whose points are fully earned are then moved to
 * the end of the list. Each command replaces the main view with a newly built view and view model,
 * and the backup route goes to the upgrade page first when the system is not upgraded.
 */
using System.Collections.Generic;
using DsProtectionIndex;
using DsProtectionIndex.Core;
using DsProtectionIndex.ProtectionIndexItems;
using STUICore.Core;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIViews.Backup;
using STUIViews.Backup.CloudBackup.UserAccount;
using STUIViews.DiskMaster;
using STUIViews.DiskMaster.Create;
using STUIViews.Restore;
using STUIViews.Upgrade;
using WeldeVia.Implementation.Backup;
using WeldeVia.Implementation.Backup.CloudBackup.UserAccount;
using WeldeVia.Implementation.DiskMaster;
using WeldeVia.Implementation.DiskMaster.Create;
using WeldeVia.Implementation.Restore;
using WeldeVia.Implementation.Upgrade;
using STUIComponents.Upgrade;
using STUICore.Backup;
using STUIComponents.RescueDisk;
using TranslateFrmk;

namespace WeldeVia.Implementation.ProtectionIndex
{
    /// <summary>
    /// Display-side form of an index entry, filled only by the view model's constructor. Title,
    /// Description, ActionText and Action come from the per-type tables there, not from the entry
    /// itself.
    /// </summary>
    public class ProtectionIndexItem
    {
        public ProtectionIndexType Type { get; set; }
        public bool IsAvailable { get; set; }
        /// <summary>
        /// True when the entry has earned all its available points; such items are moved to the end
        /// of the list.
        /// </summary>
        public bool IsPerformed { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ActionText { get; set; }
        public ICommand Action { get; set; }
    }

    /// <summary>
    /// Screen model for the protection index. It exposes the ordered item list, the score read at
    /// construction and a command that returns to the home screen.
    /// </summary>
    public class ProtectionIndexMainViewModel : ViewModelBase
    {
        #region constructor
        /// <summary>
        /// The list and the score are built only here, so they reflect the index state at the
        /// moment the screen model is created.
        /// </summary>
        public ProtectionIndexMainViewModel()
        {
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            // Order matters here: the items are initialised, then the index is updated, and only
            // after that is the score read.
            ProtectionIndexHelper.InitiliazeItems();
            DsProtectionIndex.ProtectionIndex.GetInstance().UpdateIndex();
            ProtectionIndex = DsProtectionIndex.ProtectionIndex.GetInstance().Index;

            // The raw entries are read from a static collection, while the score came from the
            // singleton instance.
            ICollection<DsProtectionIndex.ProtectionIndexItems.ProtectionIndexItem> indexItems = DsProtectionIndex.ProtectionIndex.ProtectionIndexItems;

            // One slot per raw entry. Slots are filled by position from the order table, so any
            // slot that no entry maps to stays null.
            var orderedProtectionIndex = new ProtectionIndexItem[indexItems.Count];

            #region Titles
            // There are four tables keyed by type. An entry is shown only when its type is in
            // titles, and the other three tables are then indexed without a check, so a type added
            // to titles must also be added to descriptions, actionTexts and commands.
            var titles = new Dictionary<ProtectionIndexType, string>
                {
                    { ProtectionIndexType.Rmc, GenericTranslateManager.Instance.getValueByKey("IDS_RMC_026") },
                    { ProtectionIndexType.Adr, GenericTranslateManager.Instance.getValueByKey("IDS_RMC_117") },
                    { ProtectionIndexType.OsMedia, GenericTranslateManager.Instance.getValueByKey("IDS_NAVIGATION_BAR_ITEM") },
                    { ProtectionIndexType.Upgrade, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_234") },
                    { ProtectionIndexType.FsbSchedule, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_347") },
                    { ProtectionIndexType.FsbLocation, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_066") },
                    { ProtectionIndexType.RescueDisk, GenericTranslateManager.Instance.getValueByKey("IDS_HOME_004") },
                    { ProtectionIndexType.CloudActivation, GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_090") },
                    { ProtectionIndexType.Cdp, GenericTranslateManager.Instance.getValueByKey("IDS_CDP_001") }
                };
            #endregion Titles

            #region Descriptions
            var descriptions = new Dictionary<ProtectionIndexType, string>
                {
                    { ProtectionIndexType.Rmc, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_055") },
                    { ProtectionIndexType.Adr, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_058") },
                    { ProtectionIndexType.OsMedia, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_081") },
                    { ProtectionIndexType.Upgrade, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_061") },
                    { ProtectionIndexType.FsbSchedule, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_065") },
                    { ProtectionIndexType.FsbLocation, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_071") },
                    { ProtectionIndexType.RescueDisk, GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_012") },
                    { ProtectionIndexType.CloudActivation, GenericTranslateManager.Instance.getValueByKey("IDS_HOME_039") },
                    { ProtectionIndexType.Cdp, GenericTranslateManager.Instance.getValueByKey("IDS_NOTIF_014") }
                };
            #endregion Descriptions

            #region Actions
            var actionTexts = new Dictionary<ProtectionIndexType, string>
                {
                    { ProtectionIndexType.Rmc, GenericTranslateManager.Instance.getValueByKey("IDS_RMC_119") },
                    { ProtectionIndexType.Adr, GenericTranslateManager.Instance.getValueByKey("IDS_RMC_123") },
                    { ProtectionIndexType.OsMedia, GenericTranslateManager.Instance.getValueByKey("IDS_WINDOW_TITLE") },
                    { ProtectionIndexType.Upgrade, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_003") },
                    { ProtectionIndexType.FsbSchedule, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_027") },
                    { ProtectionIndexType.FsbLocation, GenericTranslateManager.Instance.getValueByKey("IDS_TOAST_086") },
                    { ProtectionIndexType.RescueDisk, GenericTranslateManager.Instance.getValueByKey("IDS_RDIS_002") },
                    { ProtectionIndexType.CloudActivation, GenericTranslateManager.Instance.getValueByKey("IDS_HOME_035") },
                    { ProtectionIndexType.Cdp, GenericTranslateManager.Instance.getValueByKey("IDS_NOTIF_015") }
                };
            #endregion Actions

            #region Commands
            // FsbSchedule and FsbLocation both open the backup page, each through its own command
            // instance.
            var commands = new Dictionary<ProtectionIndexType, ICommand>
                {
                    { ProtectionIndexType.Rmc, new DelegateCommand<object>(OpenRecoveryMediaPage, OnCanOpenRecoveryMediaPage) },
                    { ProtectionIndexType.Adr, new DelegateCommand<object>(OpenADRPage, OnCanOpenADRPage) },
                    { ProtectionIndexType.OsMedia, new DelegateCommand<object>(OpenOsMediaPage, OnCanOpenOsMediaPage) },
                    { ProtectionIndexType.Upgrade, new DelegateCommand<object>(OpenUpgradePage, OnCanOpenUpgradePage) },
                    { ProtectionIndexType.FsbSchedule, new DelegateCommand<object>(OpenBackupPage, OnCanOpenBackupPage) },
                    { ProtectionIndexType.FsbLocation, new DelegateCommand<object>(OpenBackupPage, OnCanOpenBackupPage) },
                    { ProtectionIndexType.RescueDisk, new DelegateCommand<object>(OpenRescueDiskPage, OnCanOpenRescueDiskPage) },
                    { ProtectionIndexType.CloudActivation, new DelegateCommand<object>(OpenCloudActivationPage, OnCanOpenCloudActivationPage) },
                    { ProtectionIndexType.Cdp, new DelegateCommand<object>(OpenCdpPage, OnCanOpenCdpPage) }
                };
            #endregion Actions

            #region Items order
            // Maps a type to its slot index in orderedProtectionIndex. A slot index at or above
            // indexItems.Count would make the assignment below throw IndexOutOfRangeException.
            Dictionary<ProtectionIndexType, int> order=null;
            // In a good environment all nine types get a slot, in table order. Otherwise only
            // Upgrade, CloudActivation and Cdp get slots, numbered 0 to 2.
            if (STUICore.Core.SystemEnvironment.GetInstance().GoodSystemEnvironment)
            {
                order = new Dictionary<ProtectionIndexType, int>
                {
                    { ProtectionIndexType.Rmc, 0 },
                    { ProtectionIndexType.Adr, 1 },
                    { ProtectionIndexType.OsMedia, 2 },
                    { ProtectionIndexType.Upgrade, 3 },
                    { ProtectionIndexType.FsbSchedule, 4 },
                    { ProtectionIndexType.FsbLocation, 5 },
                    { ProtectionIndexType.RescueDisk, 6 },
                    { ProtectionIndexType.CloudActivation, 7 },
                    { ProtectionIndexType.Cdp, 8 }
                };
            }
            else
            {
                order = new Dictionary<ProtectionIndexType, int>
                {
                    { ProtectionIndexType.Upgrade, 0 },
                    { ProtectionIndexType.CloudActivation, 1 },
                    { ProtectionIndexType.Cdp , 2 }
                };
            }
            #endregion Items order

            // Entries whose type is not in titles are skipped and leave their slot empty.
            foreach (var item in indexItems)
            {
                if (titles.ContainsKey(item.Type))
                {
                    // IsAvailable is copied from the entry, while IsPerformed is computed by
                    // IsChecked.
                    var orderedItem = new ProtectionIndexItem
                    {
                        IsAvailable = item.IsAvailable,
                        IsPerformed = IsChecked(item),
                        Type = item.Type,
                        Title = titles[item.Type],
                        Description = descriptions[item.Type],
                        ActionText = actionTexts[item.Type],
                        Action = commands[item.Type]
                    };

                    // Placement follows the order table, not the collection order: with the
                    // good-environment table an Adr entry always lands in slot 1, wherever it sits
                    // in indexItems. Two entries of the same type would write the same slot, and
                    // the later one would win.
                    orderedProtectionIndex[order[item.Type]] = orderedItem;
                }
            }

            // The list copies every slot, null ones included. The moves below change only the
            // list, so the array keeps the slot order.
            LstProtectionIndexItem = new List<ProtectionIndexItem>(orderedProtectionIndex);

            // The loop scans the array rather than the list, so each slot is visited once in slot
            // order and performed items keep their relative order at the end. For example, slots
            // Rmc (performed), Adr, OsMedia (performed) end up as Adr, Rmc, OsMedia.
            for (int i = 0; i < orderedProtectionIndex.Length; i++)
            {
                // The null check skips empty slots. IndexOf matches by reference, because
                // ProtectionIndexItem does not override equality.
                if (orderedProtectionIndex[i] != null && orderedProtectionIndex[i].IsPerformed)
                {
                    // Move Solutions from the top to the bottom of the list
                    LstProtectionIndexItem.RemoveAt(LstProtectionIndexItem.IndexOf(orderedProtectionIndex[i]));
                    LstProtectionIndexItem.Add(orderedProtectionIndex[i]);
                }
            }
        }
        #endregion Constructor

        #region Private Methods
        /// <summary>
        /// Every can-execute predicate in this class returns true, so all of its commands are
        /// always enabled.
        /// </summary>
        private static bool OnCanOpenOsMediaPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenRecoveryMediaPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenRescueDiskPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenBackupPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenBack(object o)
        {
            return true;
        }

        private static bool OnCanOpenADRPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenRestorePage(object o)
        {
            return true;
        }

        private static bool OnCanOpenUpgradePage(object o)
        {
            return true;
        }

        private static bool OnCanOpenCloudActivationPage(object o)
        {
            return true;
        }

        private static bool OnCanOpenCdpPage(object o)
        {
            return true;
        }

        /// <summary>
        /// Builds the account sub-view and links it to its view model. It then shows the backup
        /// page in cloud mode and sets the account view as the sub-view, changing the main view
        /// before the sub-view.
        /// </summary>
        private static void OpenCloudActivationPage(object o)
        {
            var userAccountView = new CloudBackupUserAccountView();
            var userAccountVM = new CloudBackupUserAccountViewModel(userAccountView);
            userAccountView.VM = userAccountVM;

            var backupMainView = new BackupMainView();
            backupMainView.VM = new BackupMainViewModel(Features.Cloud);

            ViewBase.ChangeMainView(backupMainView);
            ViewBase.ChangeSubView(userAccountView, true);
        }

        /// <summary>
        /// The argument is not read. The view is shown first and its view model attached afterward,
        /// as in most Open methods here.
        /// </summary>
        private static void OpenUpgradePage(object firstConnexion)
        {
            var view = new UpgradeMainView();
            ViewBase.ChangeMainView(view);
            view.VM = new UpgradeMainViewModel();
        }

        /// <summary>
        /// Attaches the home view model before the view change and passes true as the extra
        /// ChangeMainView argument.
        /// </summary>
        private static void OpenBack(object o)
        {
            var view = new STUIViews.Home();
            view.VM = new HomeViewModel();
            ViewBase.ChangeMainView(view, true);
        }

        private static void OpenRestorePage(object o)
        {
            var view = new RestoreMain();
            ViewBase.ChangeMainView(view);
            view.VM = new RestoreMainViewModel();
        }

        /// <summary>
        /// The backup page opens only once the upgrade check passes; otherwise the same argument is
        /// passed on to OpenUpgradePage. On a system that is not upgraded, both backup items
        /// therefore lead to the upgrade page.
        /// </summary>
        private static void OpenBackupPage(object o)
        {
            if (UpgradeHandler.IsSystemUpgraded())
            {
                var view = new BackupMainView();
                ViewBase.ChangeMainView(view);
                view.VM = new BackupMainViewModel();
            }
            else
            {
                OpenUpgradePage(o);
            }
        }

        /// <summary>
        /// Opens the rescue-media view with the default DiskMaster feature. The next three methods
        /// open the same view with Rmc, OsMedia or Adr selected.
        /// </summary>
        private static void OpenRescueDiskPage(object o)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel();
        }

        private static void OpenRecoveryMediaPage(object o)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel(DiskMasterMainViewModel.Features.Rmc);
        }

        private static void OpenOsMediaPage(object o)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel(DiskMasterMainViewModel.Features.OsMedia);
        }

        private static void OpenADRPage(object o)
        {
            var view = new RescueMediaMain();
            ViewBase.ChangeMainView(view);
            view.VM = new DiskMasterMainViewModel(DiskMasterMainViewModel.Features.Adr);
        }

        /// <summary>
        /// bool.TryParse leaves a flag false when the registry text is missing or is not "True" or
        /// "False" (case-insensitive), so an unreadable value counts as disabled. Online CDP off
        /// opens backup in cloud mode, and online on with local off opens it in data mode. When
        /// both flags are on, the current view is left as it is.
        /// </summary>
        private static void OpenCdpPage(object o)
        {
            bool onlineCdpEnabled;
            bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("OnlineCDPEnabled"), out onlineCdpEnabled);

            if (!onlineCdpEnabled)
            {
                var backupMainView = new BackupMainView();
                ViewBase.ChangeMainView(backupMainView);
                var view = new BackupMainViewModel(Features.Cloud);
                backupMainView.VM = view;
            }
            else
            {
                bool localCdpEnabled;
                bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled"), out localCdpEnabled);
                if (!localCdpEnabled)
                {
                    var backupMainView = new BackupMainView();
                    ViewBase.ChangeMainView(backupMainView);
                    var view = new BackupMainViewModel(Features.Data);
                    backupMainView.VM = view;
                }
            }
        }

        /// <summary>
        /// An entry counts as performed when Point equals AvailablePoint. For example,
        /// AvailablePoint 10 with Point 10 gives true, and Point 5 gives false.
        /// </summary>
        private bool IsChecked(DsProtectionIndex.ProtectionIndexItems.ProtectionIndexItem protectionIndexItem)
        {
            return protectionIndexItem.AvailablePoint == protectionIndexItem.Point;
        }
        #endregion

        #region Public Types

        /// <summary>
        /// Set once in the constructor; it returns to the home screen.
        /// </summary>
        public ICommand OpenBackCommand { get; private set; }

        #endregion Public Types

        #region Public Properties
        /// <summary>
        /// Ordered display list with performed items last. It can hold null entries for slots that
        /// were never filled.
        /// </summary>
        public List<ProtectionIndexItem> LstProtectionIndexItem { get; set; }

        /// <summary>
        /// Score copied once from the index singleton; its setter raises no change notification.
        /// </summary>
        public int ProtectionIndex { get; set; }
        #endregion
    }
}
