// Stand-in for the rescue-disk ("master disk") engine (see StMasterDiskHelper for the layout). Creating a
// rescue disk does not wipe the drive: it writes the rescue-disk list there. The factory content and the
// ADR archive copied to this computer's folder are the recovery partition (SystemEnvironment.RecoveryPartition)
// and its ADR folder. The calls are synchronous.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STUICore;
using STUICore.Backup.SystemBackup;
using STUICore.Core;

namespace STUIComponents.RescueDisk
{
    public class StMasterDiskHandler
    {
        private string root;

        private volatile bool cancelled;

        public StMasterDiskHandler()
        {
        }

        public Action<ErrorCode, long> CheckDiskMasterDoneCallBack { get; set; }

        public Action<int> ContentCopyProgressionReport { get; set; }

        public Action<int> DiskCreationProgressionReport { get; set; }

        // Receives the answer of GetDriveFullPath and GetDisksList.
        public Action<string> DriveInfo { get; set; }

        public Action<List<ComputerInfo>> GetEntriesListDone { get; set; }

        // Selects the rescue disk the next calls work on: a drive letter ("E") or a root folder.
        public ErrorCode SetStMasterDiskLetter(string letter)
        {
            this.root = letter.Length == 1 ? letter + ":" + Path.DirectorySeparatorChar : letter;
            return Directory.Exists(this.root) ? ErrorCode.Success : ErrorCode.Error;
        }

        // Makes the drive a rescue disk serving this computer.
        public ErrorCode CreateBackupDisk(string letter)
        {
            if (this.SetStMasterDiskLetter(letter) != ErrorCode.Success)
            {
                return ErrorCode.PathNotFound;
            }

            if (StMasterDiskHelper.IsMasterDisk(this.root))
            {
                return ErrorCode.AlreadyExist;
            }

            StMasterDiskHelper.SaveEntries(this.root, new string[0]);
            this.Report(this.DiskCreationProgressionReport, 50);
            var result = this.AddEntryForCurrentComputer();
            this.Report(this.DiskCreationProgressionReport, 100);
            return result;
        }

        public ErrorCode AddEntryForCurrentComputer()
        {
            if (this.root == null || !StMasterDiskHelper.IsMasterDisk(this.root))
            {
                return ErrorCode.PathNotFound;
            }

            var entries = StMasterDiskHelper.Entries(this.root);
            if (!entries.Contains(Environment.MachineName))
            {
                entries.Add(Environment.MachineName);
                StMasterDiskHelper.SaveEntries(this.root, entries);
            }

            Directory.CreateDirectory(this.ComputerFolder());
            UserCfgTool.Set("RescueDisk", this.root);
            return ErrorCode.Success;
        }

        public ErrorCode CopyFactoryToMasterDisk()
        {
            return this.CopyContent(FactorySource(), "Factory");
        }

        public ErrorCode CopyAdrToMasterDisk()
        {
            return this.CopyContent(AdrSource(), "ADR");
        }

        // Answers (DriveInfo) the roots of the rescue disks plugged in, separated by ';'.
        public void GetDisksList()
        {
            this.DriveInfo(string.Join(";", StMasterDiskHelper.Roots().Where(StMasterDiskHelper.IsMasterDisk)));
        }

        // Answers (DriveInfo) this computer's folder on its rescue disk, empty when none is plugged in.
        public void GetDriveFullPath()
        {
            var found = StMasterDiskHelper.CurrentComputerRoot();
            this.DriveInfo(found == null ? string.Empty : Path.Combine(found, StMasterDiskHelper.MarkerFolder, Environment.MachineName));
        }

        // The computers of the selected rescue disk; Path is the drive's first two characters and the name.
        public ErrorCode GetEntriesList(BkpDrvInfo drive)
        {
            if (this.root == null || !StMasterDiskHelper.IsMasterDisk(this.root))
            {
                return ErrorCode.Error;
            }

            var prefix = this.root.PadRight(2).Substring(0, 2);
            this.GetEntriesListDone(StMasterDiskHelper.Entries(this.root).Select(n => new ComputerInfo { Path = prefix + n }).ToList());
            return ErrorCode.Success;
        }

        public ErrorCode RemoveEntryByComputerName(string computerName)
        {
            var name = computerName.TrimStart('\\', '/');
            var entries = StMasterDiskHelper.Entries(this.root);
            if (!entries.Remove(name))
            {
                return ErrorCode.PathNotFound;
            }

            StMasterDiskHelper.SaveEntries(this.root, entries);
            var folder = Path.Combine(this.root, StMasterDiskHelper.MarkerFolder, name);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            return ErrorCode.Success;
        }

        // Checks this computer's folder on its rescue disk and copies again what is missing or changed.
        public ErrorCode CheckCurrentMasterDisk()
        {
            this.root = StMasterDiskHelper.CurrentComputerRoot();
            if (this.root == null)
            {
                this.CheckDiskMasterDoneCallBack(ErrorCode.PathNotFound, 0);
                return ErrorCode.PathNotFound;
            }

            var repaired = this.Repair(FactorySource(), "Factory") + this.Repair(AdrSource(), "ADR");
            this.CheckDiskMasterDoneCallBack(ErrorCode.Success, repaired);
            return ErrorCode.Success;
        }

        // Links this computer again to the rescue disk plugged in that holds its entry.
        public ErrorCode RelinkEntryForCurrentComputer()
        {
            var found = StMasterDiskHelper.CurrentComputerRoot();
            if (found == null)
            {
                return ErrorCode.PathNotFound;
            }

            UserCfgTool.Set("RescueDisk", found);
            return ErrorCode.Success;
        }

        public void UpdateAfterUpgradeToWin81()
        {
            this.RelinkEntryForCurrentComputer();
        }

        public void OperationCancelled()
        {
            this.cancelled = true;
        }

        // The recovery partition's folder, null when there is none.
        internal static string FactorySource()
        {
            var partition = SystemEnvironment.GetInstance().RecoveryPartition;
            return partition.IsAvailable ? partition.Letter : null;
        }

        internal static string AdrSource()
        {
            var factory = FactorySource();
            return factory == null ? null : Path.Combine(factory, "ADR");
        }

        private string ComputerFolder()
        {
            return Path.Combine(this.root, StMasterDiskHelper.MarkerFolder, Environment.MachineName);
        }

        private ErrorCode CopyContent(string source, string name)
        {
            if (this.root == null || !Directory.Exists(this.root))
            {
                return ErrorCode.PathNotFound;
            }

            var files = Files(source, name);
            for (var i = 0; i < files.Length && !this.cancelled; i++)
            {
                this.CopyOne(source, files[i], name);
                this.Report(this.ContentCopyProgressionReport, (i + 1) * 100 / files.Length);
            }

            return this.cancelled ? ErrorCode.Error : ErrorCode.Success;
        }

        private int Repair(string source, string name)
        {
            var repaired = 0;
            foreach (var file in Files(source, name))
            {
                var copy = new FileInfo(this.Target(source, file, name));
                if (!copy.Exists || copy.Length != new FileInfo(file).Length)
                {
                    this.CopyOne(source, file, name);
                    repaired++;
                }
            }

            return repaired;
        }

        // The files of a source; the factory content leaves out the recovery partition's ADR folder.
        private static string[] Files(string source, string name)
        {
            if (string.IsNullOrEmpty(source) || !Directory.Exists(source))
            {
                return new string[0];
            }

            var adr = Path.Combine(source, "ADR") + Path.DirectorySeparatorChar;
            return Directory.GetFiles(source, "*", SearchOption.AllDirectories)
                .Where(f => name != "Factory" || !f.StartsWith(adr, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        private void CopyOne(string source, string file, string name)
        {
            var target = this.Target(source, file, name);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }

        private string Target(string source, string file, string name)
        {
            return Path.Combine(this.ComputerFolder(), name, file.Substring(source.Length).TrimStart('\\', '/'));
        }

        private void Report(Action<int> report, int value)
        {
            if (report != null)
            {
                report(value);
            }
        }
    }
}
