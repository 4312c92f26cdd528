namespace WeldeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using STCommonData.Context;
    using STUIComponents.AppDrvRestore;
    using STUIComponents.DataBackup;
    using STUIComponents.DataRestore;
    using STUIComponents.SystemBackup;
    using STUIComponents.SystemRestore;
    using STUICore;
    using STUICore.Backup.DataBackup;
    using STUICore.Backup.SystemBackup;
    using STUICore.Core;
    using STUICore.Restore.Common;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using WCFComm;
    using WeldeVia.Implementation;
    using WeldeVia.Implementation.Restore.Adr;
    using WeldeVia.Implementation.Restore.Data;
    using Xunit;
    using ErrorCode = STUIComponents.DataBackup.ErrorCode;
    using IndexerHandler = STUIComponents.Indexer.IndexerHandler;
    using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
    using AdrRestoreProcessViewModel = WeldeVia.Implementation.Restore.Adr.RestoreProcessViewModel;
    using DataRestoreProcessViewModel = WeldeVia.Implementation.Restore.Data.RestoreProcessViewModel;
    using SystemRestoreMainViewModel = WeldeVia.Implementation.Restore.System.SystemRestoreMainViewModel;

    public class RestoreTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "RestoreTests_" + Guid.NewGuid().ToString("N"));

        public RestoreTests()
        {
            Directory.CreateDirectory(this.temp);
            DataFolder.Path = Path.Combine(this.temp, "Data");
            WorkContext.Instance.ContextSettings.Remove("CDPTargetPath");
        }

        public void Dispose()
        {
            SystemEnvironment.GetInstance().RecoveryPartition.InitLetter();
            Directory.Delete(this.temp, true);
        }

        // D1: the screen (whose constructor, list and message boxes need WPF) cannot select a recovery disc that is not
        // in a drive (IDS_ERR_025); it selects the newest catalogue point, numbered as it lists them (Id + 1), as the
        // most recent one (IDS_FR_126); Yes requests the restart.
        [Fact]
        public void D1_CataloguePointIsSelectedAndTheRestartRequested()
        {
            var source = Directory.CreateDirectory(Path.Combine(this.temp, "Source")).FullName;
            File.WriteAllText(Path.Combine(source, "f.txt"), "x");
            TestSettings.Set("SystemBackupSource", source);
            var backup = new LocalBackupHandler { MoveEndFunc = code => { }, BackupDoneFunc = code => { } };
            backup.SetMoveInfo(null, new BkpDrvInfo { DriveLetter = Directory.CreateDirectory(Path.Combine(this.temp, "Fsb")).FullName });
            backup.MoveFsb();
            backup.CreateRecoveryPoint();
            backup.CreateRecoveryPoint();
            var vm = (SystemRestoreMainViewModel)FormatterServices.GetUninitializedObject(typeof(SystemRestoreMainViewModel));
            Probe.SetField(vm, "restoreHandler", new RestoreHandler { GetSelectRecoveryPoint = Probe.Callback<Action<bool, bool>>(vm, "GetSelectRecoveryPoint") });

            Assert.ThrowsAny<Exception>(() => Probe.Call(vm, "BgwSelectRepoDoWork", null, new DoWorkEventArgs(-1)));
            Assert.False(Probe.Field<bool>(vm, "isRepoSelected"));
            Probe.Call(vm, "BgwSelectRepoDoWork", null, new DoWorkEventArgs(STImageManagement.LoadImageList()[0].Chain.Last().Id + 1));
            Assert.Equal(new[] { true, true }, new[] { Probe.Field<bool>(vm, "isRepoSelected"), Probe.Field<bool>(vm, "isRepoMostRecent") });
            Probe.Call(vm, "ConfirmRestartCallback", MessageBoxResult.Yes);
            Assert.True(vm.IsRestarting);
            var record = DataFolder.Combine("SystemRestore.xml");
            for (var i = 0; i < 50 && !File.ReadAllText(record).Contains("Restart=\"true\""); i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            Assert.Contains("Restart=\"true\"", File.ReadAllText(record));
        }

        // D2: the search finds the saved files of the data backup (through the index the backup engine writes),
        // of the CDP store and of the cloud store; the checked ones go to the basket, and the engines the process
        // screen uses copy them under the chosen folder.
        [Fact]
        public void D2_SearchedFilesOfTheBackupsAreRestoredToChosenFolder()
        {
            var localFile = this.Original("docs", "report-1.txt");
            File.WriteAllText(localFile, "local");
            var profile = ProfileManagement.LoadProfileInfo();
            profile.DestinationFolder = Directory.CreateDirectory(Path.Combine(this.temp, "Backup")).FullName;
            profile.ListFiles = new List<FileSystemInfo> { new FileInfo(localFile) };
            ProfileManagement.SaveProfileInfo(profile);
            new DataBackupHandler { BackupEndFunc = (code, count) => { } }.CreateBackup(profile);
            new IndexerHandler().IndexDataBackup(Path.Combine(profile.DestinationFolder, profile.ProfileName));
            var cloudFile = this.Original("docs", "report-2.txt");
            var cdpFile = this.Original("work", "report-3.txt");
            this.Save(DataFolder.Combine("CloudStore"), cloudFile, "cloud");
            this.Save(Path.Combine(this.temp, "Cdp"), cdpFile, "cdp");
            this.Save(DataFolder.Combine("CloudStore"), this.Original("docs", "other.txt"), "x");
            WorkContext.Instance.ContextSettings["CDPTargetPath"] = Path.Combine(this.temp, "Cdp");

            var index = new VMDataIndexManager();
            index.SearchRoot.Query.FileNameConstraint = "report";
            index.SearchRoot.RequestSearch();
            Assert.Equal(3, index.SearchResult.SelectMany(x => x.Children).Count());

            index.StartBuildRestoreList(true, true);
            Assert.Empty(index.RestoreList);
            index.SearchResult.ForEach(x => x.IsChecked = true);
            index.StartBuildRestoreList(true, true);

            var chosen = Directory.CreateDirectory(Path.Combine(this.temp, "Chosen")).FullName;
            var settings = new DataRestoreSettingsViewModel(new FileRestorationProfile { VersionsToRestore = index.RestoreList });
            settings.RestoreTargetPath = chosen;
            settings.RestoreTargetType = RestoreTargetPathEnum.Custom;
            Assert.True(settings.IsNextAllowed);
            Assert.True(Probe.Field<bool>(settings, "hasOlFile")); // the cloud login step

            var restore = new FileRestorationProfile { VersionsToRestore = index.RestoreList, TargetPath = chosen };
            foreach (var part in restore.SplitByArchivePath())
            {
                var archive = part.VersionsToRestore[0].Backup.ArchiveName;
                if (archive == "ONLINE")
                {
                    new OnlineRecoveryHandler().RestoreFiles(part);
                }
                else if (archive == "LD_ST_CDP")
                {
                    new CDPRecoveryHandler().RestoreFiles(part);
                }
                else
                {
                    new PhSelectRecoveryHandler().ExtractFiles(new RestorationFileCreator().CreateFileForRestoration(part));
                }
            }

            Assert.Equal("local", File.ReadAllText(Path.Combine(chosen, StorePath(localFile))));
            Assert.Equal("cloud", File.ReadAllText(Path.Combine(chosen, StorePath(cloudFile))));
            Assert.Equal("cdp", File.ReadAllText(Path.Combine(chosen, StorePath(cdpFile))));
        }

        // D3: the content of a browsed archive comes from its index file, and a file of it is restored to its place.
        [Fact]
        public void D3_BrowsedArchiveContentIsListedAndRestoredToOriginalLocation()
        {
            var archive = Path.Combine(this.temp, "Backup", "PROFILE_Mine");
            var file = this.Original("docs", "plan.txt");
            this.Save(archive, file, "saved");
            File.WriteAllText(Path.Combine(archive, "PROFILE_Mine_FFB.inp"), file + Environment.NewLine);

            RecoveryImageFileCollection content = null;
            new PhSelectRecoveryHandler { EnumerateContentDoneFunc = x => content = x }.EnumerateFFBContent(archive, "PROFILE_Mine_FFB");
            Assert.Equal(new[] { file }, content.Select(x => x.ArchiveFileName));

            var version = new LBFileVersion
            {
                Backup = new LBBackup { ArchiveName = Path.Combine(archive, "PROFILE_Mine_FFB.inp"), TargetVolume = new LBVolume() },
                File = new LBFile { Name = "plan.txt", ParentFolder = new LBFolder { FullPath = Path.GetDirectoryName(file) } }
            };
            var profile = new FileRestorationProfile { VersionsToRestore = new List<IFileVersion> { version }, TargetPath = "ORIGINAL_LOCATION" };
            var ended = false;
            new PhSelectRecoveryHandler { RestoreEndEvent = e => ended = true }.ExtractFiles(new RestorationFileCreator().CreateFileForRestoration(profile));

            Assert.True(ended);
            Assert.Equal("saved", File.ReadAllText(file));

            // The restore-from-repository screen (its constructor needs WPF): a cancel confirmed there stops the extraction.
            var repo = FormatterServices.GetUninitializedObject(typeof(RestoreFromRepoProcessViewModel));
            Probe.Call(repo, "ConfirmCancellationCallback", MessageBoxResult.Yes);
            new PhSelectRecoveryHandler
            {
                PositionChanged = Probe.Callback<Action<PositionChangedEventArgs>>(repo, "PositionChangedEventHandler"),
                Cancelled = Probe.Callback<Action<STUIComponents.SelectiveRecovery.CancelEventArgs>>(repo, "CancelledEventHandler")
            }.ExtractFiles(new RestorationFileCreator().CreateFileForRestoration(profile));
            Assert.Equal("Cancelled", Probe.Field<object>(repo, "restoreErrorCode").ToString());
        }

        // D4: the data backup of the profile is restored by the restore screen's background work (its constructor needs
        // WPF) to <user>\Desktop\<profile name>: the chosen files and those of the chosen categories; no backup: TargetMissing.
        [Fact]
        public void D4_DataProfileRestoresChosenFilesAndCategoriesToDesktop()
        {
            var files = new[] { this.Original("docs", "a.txt"), this.Original("photos", "b.jpg"), this.Original("music", "c.mp3") };
            files.ToList().ForEach(x => File.WriteAllText(x, "x"));
            var profile = ProfileManagement.LoadProfileInfo();
            profile.DestinationFolder = Directory.CreateDirectory(Path.Combine(this.temp, "Backup")).FullName;
            profile.ListFiles = files.Select(x => (FileSystemInfo)new FileInfo(x)).ToList();
            ProfileManagement.SaveProfileInfo(profile);
            new DataBackupHandler { BackupEndFunc = (code, count) => { } }.CreateBackup(profile);
            ApplicationEnvironment.GetInstance().RestoreProfile = new RestoreProfile { ListFiles = new List<object> { Path.GetDirectoryName(files[0]) }, IsPicture = true };
            var desktop = Path.Combine(PathHelper.GetUserPath(), "Desktop", profile.ProfileName);
            var created = new[] { Path.GetDirectoryName(desktop), desktop }.FirstOrDefault(x => !Directory.Exists(x)) ?? Path.Combine(desktop, StorePath(this.temp));
            var vm = FormatterServices.GetUninitializedObject(typeof(DataRestoreProcessViewModel));
            Probe.SetField(vm, "dataRestoreHandler", new DataRestoreHandler { BackupEndFunc = Probe.Callback<Action<ErrorCode>>(vm, "BackupEnd") });
            try
            {
                Probe.Call(vm, "BgwRestoreFfbDoWork", null, new DoWorkEventArgs(null));
                Assert.Equal(ErrorCode.Success, Probe.Field<ErrorCode>(vm, "creationErrorCode"));
                Assert.Equal(new[] { true, true, false }, files.Select(x => File.Exists(Path.Combine(desktop, StorePath(x)))));
            }
            finally
            {
                Directory.Delete(created, true);
            }

            profile.DestinationFolder = Path.Combine(this.temp, "Missing");
            ProfileManagement.SaveProfileInfo(profile);
            Probe.Call(vm, "BgwRestoreFfbDoWork", null, new DoWorkEventArgs(null));
            Assert.Equal(ErrorCode.TargetMissing, Probe.Field<ErrorCode>(vm, "creationErrorCode"));
        }

        // D5: the counts and the lists of applications, drivers and utilities come from the recovery partition.
        [Fact]
        public void D5_AdrScreensListTheRecoveryPartitionItems()
        {
            foreach (var folder in new[] { "Applications/AppA", "Applications/AppB", "Drivers/Network/Lan", "Drivers/Sound/Audio", "Utilities/Tool" })
            {
                Directory.CreateDirectory(Path.Combine(this.temp, "Recovery", "ADR", folder));
            }

            // the partition is this folder until Dispose reads the setting again (the setting is left alone)
            typeof(PartitionInfo).GetProperty("Letter").SetValue(SystemEnvironment.GetInstance().RecoveryPartition, Path.Combine(this.temp, "Recovery") + Path.DirectorySeparatorChar);

            var main = new AdrRestoreMainViewModel();
            Assert.Equal(new[] { 2, 2, 1 }, new[] { main.AppsCount, main.DriversCount, main.UtilsCount });

            var selection = ApplicationEnvironment.GetInstance().AppDrvRestoreUserSelection;
            selection.RecoveryType = RecoveryType.Driver;
            selection.DriverType = DriverType.Sound;
            var list = new AdrListViewModel();
            Assert.Single(list.ItemsList);
            Assert.Same(list.ItemsList[0], list.SelectedItem);

            // install: OpenInstallAdr (which Mono cannot compile, as it makes a view) hands the chosen item to the
            // process screen, whose background work installs it
            selection.RestoreItem = list.SelectedItem;
            var work = new DoWorkEventArgs(null);
            Probe.Call(FormatterServices.GetUninitializedObject(typeof(AdrRestoreProcessViewModel)), "BgwInstallAdrDoWork", null, work);
            Assert.Equal(STUIViews.Restore.ErrorCode.Success, work.Result);
            Assert.StartsWith("Driver|Audio|", File.ReadAllText(DataFolder.Combine("AdrInstalled.txt")));
        }

        // D6: the MyTorritix download tab shows only when the machine's SDR file names a part number of section DbrDwPartNumbers.
        [Theory]
        [InlineData("SKU XN4-42 A00", true)]
        [InlineData("SKU XN5-10 A00", false)]
        public void D6_DownloadTabShowsOnlyForListedPartNumbers(string sdr, bool shown)
        {
            var configuration = TestSettings.Loaded;
            var section = configuration.GetSection("DbrDwPartNumbers") as WeldeVia.DbrPartNumber.DbrPartNumberConfigSection;
            if (section == null)
            {
                configuration.Sections.Add("DbrDwPartNumbers", section = new WeldeVia.DbrPartNumber.DbrPartNumberConfigSection());
            }

            Probe.Call(section.DbrPartNumberCollection, "BaseAdd", new WeldeVia.DbrPartNumber.DbrPartNumberElement { Value = "XN4-42" });
            File.WriteAllText(Path.Combine(this.temp, "SDR.xml"), sdr);
            TestSettings.Set("SdrFile", Path.Combine(this.temp, "SDR.xml"));
            var vm = (WeldeVia.Implementation.Restore.RestoreMainViewModel)FormatterServices.GetUninitializedObject(typeof(WeldeVia.Implementation.Restore.RestoreMainViewModel));
            try
            {
                Assert.ThrowsAny<Exception>(() => Probe.Call(vm, "Init")); // at the first tab's view
            }
            finally
            {
                Probe.Call(section.DbrPartNumberCollection, "BaseClear");
                TestSettings.Set("SdrFile", null);
            }

            Assert.Equal(shown, vm.IsMyTorritixDw);
        }

        // The restore target: the original place is always allowed, a chosen folder only when it exists.
        [Fact]
        public void TargetFolderMustExistUnlessTheOriginalPlaceIsChosen()
        {
            var settings = new DataRestoreSettingsViewModel(new FileRestorationProfile());
            settings.RestoreTargetPath = Path.Combine(this.temp, "Nowhere");
            settings.RestoreTargetType = RestoreTargetPathEnum.Custom;
            Assert.False(settings.IsNextAllowed);

            settings.RestoreTargetType = RestoreTargetPathEnum.Origin;
            Assert.True(settings.IsNextAllowed);
            Assert.Equal(RestorationTypeEnum.ByDate, settings.RestoreTypeListEx.Single(x => x.IsSelected).RestoreTypeEnum);
        }

        private static string StorePath(string original)
        {
            return original.Replace(":", string.Empty).TrimStart('\\', '/');
        }

        private string Original(string folder, string name)
        {
            return Path.Combine(Directory.CreateDirectory(Path.Combine(this.temp, "Machine", folder)).FullName, name);
        }

        private void Save(string store, string original, string content)
        {
            var path = Path.Combine(store, StorePath(original));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
