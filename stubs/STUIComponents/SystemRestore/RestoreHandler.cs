// Stand-in for the system restore by restart: the recovery points are the factory image of the recovery
// partition stand-in (Id 0, see STUICore.RecoveryMedia.RecoveryPartition), the recovery disc in an optical drive (Id -1) and the
// system-backup catalogue's points (their Id + 1, as SystemRestoreMainViewModel numbers them). Selecting one records it in DataFolder\SystemRestore.xml;
// RestartComputer records the restart request there and does not restart. Partition protection does nothing.
namespace STUIComponents.SystemRestore
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using STUICore.Backup.SystemBackup;
    using STUICore.Core;
    using STUICore.RecoveryMedia;

    public class RestoreHandler
    {
        public Action<bool, bool> GetSelectRecoveryPoint { get; set; }

        public static void ProtectAllSystemDiskPartitions(bool protect)
        {
        }

        public Description GetFactoryRecoveryPointInfo()
        {
            if (!Directory.Exists(RecoveryPartition.Folder) || !RecoveryPartition.FactoryFiles().Any())
            {
                return null;
            }

            return new Description { Id = 0, CreationDate = Directory.GetCreationTime(RecoveryPartition.Folder), Value = "Factory image" };
        }

        // Throws when the point does not exist (the caller then reports the failed selection).
        public void SelectRecoveryPoint(int id)
        {
            var chain = id > 0 ? STImageManagement.LoadImageList().SelectMany(x => x.Chain).ToList() : new System.Collections.Generic.List<Description>();
            Description point;
            if (id == 0)
            {
                point = this.GetFactoryRecoveryPointInfo();
            }
            else if (id == -1)
            {
                // the recovery disc in an optical drive, as SystemRestoreMainViewModel finds it
                var disc = SystemDeviceHelper.GetInstance().OpticalDriveList.Select(x => x.DriveLetter)
                    .FirstOrDefault(x => Directory.Exists(Path.Combine(x, "PRELOAD")) && File.Exists(Path.Combine(x, "Images.lst")));
                point = disc == null ? null : new Description { Id = -1, Value = "Recovery disc", CreationDate = File.GetCreationTime(Path.Combine(disc, "MASTER.log")) };
            }
            else
            {
                point = chain.FirstOrDefault(x => x.Id == id - 1);
            }

            if (point == null)
            {
                this.GetSelectRecoveryPoint?.Invoke(false, false);
                throw new InvalidOperationException("No recovery point " + id);
            }

            bool mostRecent = id != 0 && id != -1 && !chain.Any(x => x.CreationDate > point.CreationDate);
            new XElement(
                "SystemRestore",
                new XAttribute("Id", id),
                new XAttribute("Value", point.Value ?? string.Empty),
                new XAttribute("CreationDate", point.CreationDate.ToString("o")),
                new XAttribute("Restart", false)).Save(DataFolder.Combine("SystemRestore.xml"));
            this.GetSelectRecoveryPoint?.Invoke(true, mostRecent);
        }

        public void RestartComputer()
        {
            var path = DataFolder.Combine("SystemRestore.xml");
            var record = File.Exists(path) ? XElement.Load(path) : new XElement("SystemRestore");
            record.SetAttributeValue("Restart", true);
            record.SetAttributeValue("RestartRequested", DateTime.Now.ToString("o"));
            record.Save(path);
        }
    }
}
