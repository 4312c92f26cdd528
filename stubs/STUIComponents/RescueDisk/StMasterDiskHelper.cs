// Stand-in for the rescue-disk ("master disk") engine's drive queries. A rescue disk is a drive whose root
// holds StMasterDisk\Computers.xml, the list of the computers it serves; each computer has its folder
// StMasterDisk\<computer name> there. The drives are the ready drives of System.IO.DriveInfo plus the
// rescue disk this computer was last linked to (UserCfg). Sizes are in MB; the calls are synchronous.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using STUICore.Backup.SystemBackup;

namespace STUIComponents.RescueDisk
{
    public class StMasterDiskHelper
    {
        internal const string MarkerFolder = "StMasterDisk";

        public StMasterDiskHelper()
        {
        }

        public Action<ObservableCollection<BkpDrvInfo>> GetAvailableDrivesListDone { get; set; }

        public Action<long> GetContentSizeDone { get; set; }

        public Action<string> GetLetter { get; set; }

        public Action<bool> IsDiskMasterDiskDone { get; set; }

        // Drives that can become a rescue disk: the external hard disks the drive list offers too, not named DBR_ROOT;
        // those that already are one say so.
        public void GetAvailableDrivesList(long contentSize)
        {
            var drives = STUICore.Core.SystemDeviceHelper.GetInstance();
            drives.RetrieveAllDrivesInfo();
            var offered = drives.ExternalHardDiskMediaList.Where(d => d.DriveName != "DBR_ROOT").ToList();
            offered.ForEach(d => d.IsMasterDisk = IsMasterDisk(d.DriveLetter));
            this.GetAvailableDrivesListDone(new ObservableCollection<BkpDrvInfo>(offered));
        }

        public void GetMasterDiskDrivesList()
        {
            this.GetAvailableDrivesListDone(new ObservableCollection<BkpDrvInfo>(
                Roots().Where(IsMasterDisk).Select(r =>
                {
                    var drive = BkpDrvInfo.FromPath(r);
                    drive.IsMasterDisk = true;
                    drive.IsMasterDiskOfCurrentComputer = Entries(r).Contains(Environment.MachineName);
                    return drive;
                })));
        }

        public void GetRescueDiskLetter()
        {
            this.GetLetter(CurrentComputerRoot() ?? string.Empty);
        }

        public bool IsMasterDiskForCurrentComputerPlugged()
        {
            return CurrentComputerRoot() != null;
        }

        public void IsSelectedDiskMasterDisk(BkpDrvInfo drive)
        {
            this.IsDiskMasterDiskDone(drive != null && IsMasterDisk(drive.DriveLetter));
        }

        public bool IsThereAnStMasterDiskAlreadyMade()
        {
            return !string.IsNullOrEmpty(UserCfgTool.Get("RescueDisk"));
        }

        public void OperationCancelled()
        {
        }

        // Size of what a rescue disk receives: the recovery partition (factory content and ADR archive).
        public void RetrieveContentSize()
        {
            this.GetContentSizeDone(FolderSize(StMasterDiskHandler.FactorySource()) / (1024 * 1024));
        }

        internal static IEnumerable<string> Roots()
        {
            var roots = DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory.FullName).ToList();
            var linked = UserCfgTool.Get("RescueDisk");
            if (!string.IsNullOrEmpty(linked) && Directory.Exists(linked) && !roots.Contains(linked))
            {
                roots.Add(linked);
            }

            return roots;
        }

        internal static bool IsMasterDisk(string root)
        {
            return !string.IsNullOrEmpty(root) && File.Exists(ListPath(root));
        }

        internal static string ListPath(string root)
        {
            return Path.Combine(root, MarkerFolder, "Computers.xml");
        }

        internal static List<string> Entries(string root)
        {
            return IsMasterDisk(root) ? XElement.Parse(File.ReadAllText(ListPath(root))).Elements("Computer").Select(c => (string)c.Attribute("Name")).ToList() : new List<string>();
        }

        internal static void SaveEntries(string root, IEnumerable<string> names)
        {
            Directory.CreateDirectory(Path.Combine(root, MarkerFolder));
            new XElement("Computers", names.Select(n => new XElement("Computer", new XAttribute("Name", n)))).Save(ListPath(root));
        }

        // The rescue disk plugged in that holds this computer's entry.
        internal static string CurrentComputerRoot()
        {
            return Roots().FirstOrDefault(r => Entries(r).Contains(Environment.MachineName));
        }

        internal static long FolderSize(string folder)
        {
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                ? 0
                : Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
        }
    }
}
