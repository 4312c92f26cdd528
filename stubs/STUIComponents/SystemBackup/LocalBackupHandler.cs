// Stand-in for the backup engine's system backup (its Windows service is not rebuilt). A recovery point is
// a folder RP<id> in the system-backup folder (BkpDrvInfo.FullPathRepoLocation) holding Image.lst, the list
// of the files it covers (the folder of app setting "SystemBackupSource", by default the user's profile,
// less the excluded kinds and the files above the size limit), and an entry in the catalogue that STImageManagement reads.
// The calls are synchronous: the view models call them on their background workers, and the callbacks
// come on that thread before the call returns.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using STUICore.Backup.SystemBackup;
using STUICore.Core;

namespace STUIComponents.SystemBackup
{
    public class LocalBackupHandler
    {
        private volatile bool cancelled;

        // The move asked for by SetMoveInfo, kept by the engine: the move screen's own handler carries it out.
        private static string moveSource;

        private static BkpDrvInfo moveTarget;

        public delegate void GetFsbLocationDoneFunction(bool isRepoLocationMissing, BkpDrvInfo drvInfo);

        public Action<ErrorCode> BackupDoneFunc { get; set; }

        public Action<string> BackupFileReportFunc { get; set; }

        public Action<int> BackupProgressFunc { get; set; }

        public Action<bool, List<BkpDrvInfo>, bool?, long?> GetAvailableLocationsDoneFunc { get; set; }

        public GetFsbLocationDoneFunction GetFsbLocationDoneFunc { get; set; }

        public Action<ErrorCode> MoveEndFunc { get; set; }

        public Action<int> MoveProgressFunc { get; set; }

        public string OobeMsg { get; set; }

        public string SystemBackupMsg { get; set; }

        // Image.lst of the last recovery point created.
        public string SysDiskFilePath { get; private set; }

        public static bool IsRepoChainOnDrive(BkpDrvInfo drive)
        {
            return File.Exists(Path.Combine(drive.FullPathRepoLocation, STImageManagement.CatalogName));
        }

        public static void RenameOldRepoChainOnDrive(BkpDrvInfo drive)
        {
            var folder = drive.FullPathRepoLocation;
            if (Directory.Exists(folder))
            {
                Directory.Move(folder, folder + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
            }
        }

        // The next backup starts a new chain: the current one is kept aside under another name, or, when its
        // drive is missing, the location is forgotten (the next backup goes to the default drive).
        public static void CreateNewRepoChain()
        {
            var location = UserCfgTool.GetFsbLocation();
            if (location != null && location.IsReady)
            {
                RenameOldRepoChainOnDrive(location);
            }
            else
            {
                UserCfgTool.Set("FsbDrive", null);
            }
        }

        // Lists the recovery points to burn in Archive.xml of the system-backup folder.
        public static void CreateXmlFileForArchiving(BkpDrvInfo drive)
        {
            var folder = drive.FullPathRepoLocation;
            new System.Xml.Linq.XElement(
                "Archive",
                STImageManagement.ReadChain(folder).Select(d => new System.Xml.Linq.XElement(
                    "Point",
                    new System.Xml.Linq.XAttribute("Id", d.Id),
                    new System.Xml.Linq.XAttribute("Folder", d.Location),
                    new System.Xml.Linq.XAttribute("Manifest", Path.Combine((string)d.Location, STImageManagement.ManifestName)))))
                .Save(Path.Combine(folder, "Archive.xml"));
        }

        // Writes the image list of the archived recovery points (Images.lst.copy, put in place after burning).
        public static void RegisterRecoveryPointsCd(BkpDrvInfo drive, int mediaCount)
        {
            var text = new StringBuilder();
            text.AppendLine("[Images]");
            text.AppendLine("MediaCount=" + mediaCount.ToString(CultureInfo.InvariantCulture));
            foreach (var point in STImageManagement.ReadChain(drive.FullPathRepoLocation))
            {
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Image{0}={1:o}|{2}", point.Id, point.CreationDate, point.Value));
            }

            File.WriteAllText(SystemEnvironment.GetInstance().GetImageLstPath() + ".copy", text.ToString());
        }

        public void GetFsbLocation()
        {
            var location = UserCfgTool.GetFsbLocation();
            this.GetFsbLocationDoneFunc(location == null || !location.IsReady, location);
        }

        // The current location first, then every ready drive that can hold a chain.
        public void GetAvailableFsbLocation()
        {
            var location = UserCfgTool.GetFsbLocation();
            var drives = new List<BkpDrvInfo>();
            if (location != null)
            {
                drives.Add(location);
            }

            drives.AddRange(DriveInfo.GetDrives()
                .Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable))
                .Select(d => BkpDrvInfo.FromPath(d.RootDirectory.FullName)));
            var missing = location == null || !location.IsReady;
            this.GetAvailableLocationsDoneFunc(
                missing,
                drives,
                location == null || !IsRepoChainOnDrive(location),
                location == null ? 0 : STImageManagement.GetChainSize(location.FullPathRepoLocation));
        }

        public void CancelBackup()
        {
            this.cancelled = true;
        }

        public void CreateRecoveryPoint()
        {
            this.cancelled = false;
            var location = UserCfgTool.GetFsbLocation();
            if (location == null || !location.IsReady)
            {
                this.BackupDoneFunc(ErrorCode.TargetMissing);
                return;
            }

            var files = new List<KeyValuePair<string, long>>();
            var exclusions = ExclusionManagement.LoadExclusionInfo();
            CollectFiles(SourceFolder(), exclusions, files);
            var size = files.Sum(f => f.Value);
            if (size > new DriveInfo(location.DriveLetter).AvailableFreeSpace)
            {
                this.BackupDoneFunc(ErrorCode.NotEnoughSpace);
                return;
            }

            var folder = location.FullPathRepoLocation;
            var chain = STImageManagement.ReadChain(folder);
            var sizes = STImageManagement.ReadSizes(folder);
            var id = chain.Count == 0 ? 0 : chain.Max(d => d.Id) + 1;
            var pointFolder = Path.Combine(folder, "RP" + id.ToString("D3", CultureInfo.InvariantCulture));
            Directory.CreateDirectory(pointFolder);
            var done = new List<KeyValuePair<string, long>>();
            foreach (var file in files)
            {
                if (this.cancelled)
                {
                    Directory.Delete(pointFolder, true);
                    this.BackupDoneFunc(ErrorCode.BackupCanceled);
                    return;
                }

                done.Add(file);
                if (this.BackupFileReportFunc != null)
                {
                    this.BackupFileReportFunc(file.Key);
                }

                if (this.BackupProgressFunc != null && done.Count % 100 == 0)
                {
                    this.BackupProgressFunc(done.Count * 100 / files.Count);
                }
            }

            STImageManagement.WriteManifest(pointFolder, done);
            chain.Add(new Description
            {
                Id = id,
                CreationDate = DateTime.Now,
                Value = chain.Count == 0 ? this.OobeMsg : this.SystemBackupMsg,
                Location = pointFolder
            });
            sizes[Path.GetFileName(pointFolder)] = size;
            STImageManagement.WriteChain(folder, chain, sizes);
            UserCfgTool.SetFsbLocation(location);
            this.SysDiskFilePath = Path.Combine(pointFolder, STImageManagement.ManifestName);
            if (this.BackupProgressFunc != null)
            {
                this.BackupProgressFunc(100);
            }

            this.BackupDoneFunc(ErrorCode.Success);
        }

        public ErrorCode DeleteAllRecoveryPoint(BkpDrvInfo drive)
        {
            if (drive == null || !Directory.Exists(drive.FullPathRepoLocation))
            {
                return ErrorCode.TargetMissing;
            }

            Directory.Delete(drive.FullPathRepoLocation, true);
            return ErrorCode.Success;
        }

        // Deletes the recovery points of the chain from the given position on (0: all of them).
        public void DeleteRecoveryPoint(string fsbFolder, int firstIndex)
        {
            var chain = STImageManagement.ReadChain(fsbFolder);
            var sizes = STImageManagement.ReadSizes(fsbFolder);
            foreach (var point in chain.Skip(firstIndex))
            {
                if (Directory.Exists((string)point.Location))
                {
                    Directory.Delete((string)point.Location, true);
                }
            }

            STImageManagement.WriteChain(fsbFolder, chain.Take(firstIndex), sizes);
        }

        // Removes the chain's catalogue: the folder no longer holds a registered chain.
        public void UnRegisterImage(string fsbFolder)
        {
            if (Directory.Exists(fsbFolder))
            {
                File.Delete(Path.Combine(fsbFolder, STImageManagement.CatalogName));
            }
        }

        public void SetMoveInfo(BkpDrvInfo current, BkpDrvInfo target)
        {
            moveSource = current == null ? null : current.FullPathRepoLocation;
            moveTarget = target;
        }

        public void SetMoveInfoToRescueDisk(string currentFsbFolder, string targetFsbFolder)
        {
            moveSource = currentFsbFolder;
            var masterDiskPath = Path.GetDirectoryName(targetFsbFolder);
            moveTarget = new BkpDrvInfo
            {
                DriveLetter = Path.GetPathRoot(targetFsbFolder),
                IsFsbOnMasterDisk = true,
                MasterDiskPath = masterDiskPath
            };
        }

        public bool TargetMoveDriveIsReady()
        {
            return moveTarget != null && moveTarget.IsReady;
        }

        // Moves the chain to the target given by SetMoveInfo, which becomes the system-backup location.
        public void MoveFsb()
        {
            if (!this.TargetMoveDriveIsReady())
            {
                this.MoveEndFunc(ErrorCode.TargetMissing);
                return;
            }

            var target = moveTarget.FullPathRepoLocation;
            if (!string.IsNullOrEmpty(moveSource) && Directory.Exists(moveSource)
                && !string.Equals(Path.GetFullPath(moveSource), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            {
                var files = Directory.GetFiles(moveSource, "*", SearchOption.AllDirectories);
                if (files.Sum(f => new FileInfo(f).Length) > new DriveInfo(moveTarget.DriveLetter).AvailableFreeSpace)
                {
                    this.MoveEndFunc(ErrorCode.NotEnoughSpace);
                    return;
                }

                for (var i = 0; i < files.Length; i++)
                {
                    var destination = Path.Combine(target, files[i].Substring(moveSource.Length).TrimStart('\\', '/'));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(files[i], destination, true);
                    if (this.MoveProgressFunc != null)
                    {
                        this.MoveProgressFunc((i + 1) * 100 / files.Length);
                    }
                }

                Directory.Delete(moveSource, true);
            }

            UserCfgTool.SetFsbLocation(moveTarget);
            UserCfgTool.Set("MoveSource", moveSource);
            UserCfgTool.Set("MoveTarget", target);
            this.MoveEndFunc(ErrorCode.Success);
        }

        private static string SourceFolder()
        {
            var source = ConfigurationManager.AppSettings["SystemBackupSource"];
            return string.IsNullOrEmpty(source)
                ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
                : Environment.ExpandEnvironmentVariables(source);
        }

        private static void CollectFiles(string folder, STUIViews.ExclusionInfo exclusions, List<KeyValuePair<string, long>> files)
        {
            try
            {
                foreach (var file in new DirectoryInfo(folder).GetFiles())
                {
                    if (!IsExcluded(file, exclusions))
                    {
                        files.Add(new KeyValuePair<string, long>(file.FullName, file.Length));
                    }
                }

                foreach (var directory in Directory.GetDirectories(folder))
                {
                    CollectFiles(directory, exclusions, files);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }

        private static bool IsExcluded(FileInfo file, STUIViews.ExclusionInfo exclusions)
        {
            if (exclusions == null)
            {
                return false;
            }

            var extension = file.Extension.ToLowerInvariant();
            return (exclusions.IsPictures && FileCategories.Pictures.Contains(extension))
                || (exclusions.IsAudios && FileCategories.Audio.Contains(extension))
                || (exclusions.IsVideos && FileCategories.Videos.Contains(extension))
                || (exclusions.IsSize && file.Length > Convert.ToInt64(exclusions.Size, CultureInfo.InvariantCulture) << 20);
        }
    }
}
