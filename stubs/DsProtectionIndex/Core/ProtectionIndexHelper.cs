// Working replacement for the product's DsProtectionIndex library, which is not available (DsProtectionIndex.Core): written from what the program calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DsProtectionIndex.ProtectionIndexItems;
using STUIComponents.RescueDisk;
using STUIComponents.Upgrade;
using STUICore.Backup.Common;
using STUICore.Backup.DataBackup;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUICore.RecoveryMedia;
using STUICore.RecoveryMedia.Adr;
using STUICore.RecoveryMedia.OsMedia;
using STUICore.RecoveryMedia.Rmc;

namespace DsProtectionIndex.Core
{
    // The protection items of this machine and how each is computed from its protection state. Without a good recovery
    // environment only the upgrade, the cloud and continuous protection are offered.
    public static class ProtectionIndexHelper
    {
        public static void InitiliazeItems()
        {
            var items = new List<ProtectionIndexItem>();
            bool good = SystemEnvironment.GetInstance().GoodSystemEnvironment;
            if (good)
            {
                items.Add(new RmcProtectionIndexItem(ProtectionIndexType.Rmc, 15, () => Directory.Exists(RecoveryPartition.Folder) && RecoveryPartition.FactoryFiles().Any(), () => Done(RmcManagement.Count() > 0)));
                items.Add(new RmcProtectionIndexItem(ProtectionIndexType.Adr, 5, () => AdrArchiveCountManagement.GetAdrArchivingInfos().Items.Any(), () => Done(AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count == 0)));
                items.Add(new RmcProtectionIndexItem(ProtectionIndexType.OsMedia, 5, () => OsMediaManagement.OsMediaAvailable(true) || OsMediaManagement.LastCreation() != null, () => Done(OsMediaManagement.LastCreation() != null)));
                items.Add(new ProtectionIndexItem(ProtectionIndexType.FsbSchedule, 15, () => true, () => Done(IsSystemBackupScheduled())));
                items.Add(new ProtectionIndexItem(ProtectionIndexType.FsbLocation, 20, () => true, () => Done(STImageManagement.GetFsbCount() > 0)));
                items.Add(new ProtectionIndexItem(ProtectionIndexType.RescueDisk, 10, () => true, () => Done(new StMasterDiskHelper().IsThereAnStMasterDiskAlreadyMade())));
            }

            items.Add(new ProtectionIndexItem(ProtectionIndexType.Upgrade, good ? 10 : 30, () => true, () => Done(UpgradeHandler.IsSystemUpgraded())));
            items.Add(new CloudActivationProtectionIndeItem(good ? 10 : 35, () => true, () => Done(!string.IsNullOrEmpty(RegistryHelper.ReadInRegistryDataSafe("MachineID")))));
            items.Add(new ProtectionIndexItem(ProtectionIndexType.Cdp, good ? 10 : 35, () => true, DataProtection));
            ProtectionIndex.ProtectionIndexItems = items;
        }

        private static double Done(bool done)
        {
            return done ? 1 : 0;
        }

        private static bool IsSystemBackupScheduled()
        {
            var scheduler = SchedulerManagement.LoadSchedulerInfo();
            return scheduler != null && scheduler.Type != ScheduleType.None && scheduler.Type != ScheduleType.none;
        }

        // Continuous protection (local or cloud) on: all its points; only a data backup done: half of them.
        private static double DataProtection()
        {
            if (IsOn("LocalCDPEnabled") || IsOn("OnlineCDPEnabled"))
            {
                return 1;
            }

            var profile = ProfileManagement.LoadProfileInfo();
            return profile != null && profile.SchedulerInfo != null && profile.SchedulerInfo.Last > System.DateTime.MinValue ? 0.5 : 0;
        }

        private static bool IsOn(string registryValue)
        {
            bool enabled;
            return bool.TryParse(RegistryHelper.ReadInRegistryDataSafe(registryValue), out enabled) && enabled;
        }
    }
}
