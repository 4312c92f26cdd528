using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using STUIComponents.RescueDisk;
using STUIComponents.SystemBackup;
using BackupError = STUIComponents.SystemBackup.ErrorCode;
using RescueError = STUIComponents.RescueDisk.ErrorCode;
using STUICore.Backup.Cdp;
using STUICore.Backup.Common;
using STUICore.Backup.DataBackup;
using STUICore.Backup.SystemBackup;
using STUICore.Core;
using STUIViews;
using TranslateFrmk;
using WCFComm;
using WeldeVia.Implementation;
using WeldeVia.Implementation.Backup.CDP;
using WeldeVia.Implementation.DiskMaster.Repair;
using WeldeVia.Implementation.Manage.Quotas;
using Xunit;
using SystemBackup = WeldeVia.Implementation.Backup.System;

namespace WeldeVia.Tests
{
    // Not runnable under Mono (WPF absent): A1's backup itself and B4 (the process view models touch the task bar
    // state and Application.Current in their workers), B1 (content validation unlocks the view first), B2 and B5
    // (their view models hold a FrameworkPropertyMetadata; CDP's service update calls Application.Current on the
    // thread pool), E4 (process view model), F2 (but its deletion steps), F3, F4 (the location callback of their main view models calls
    // Application.Current, so Mono cannot compile it); the saving of B3's schedule and B6's settings (the method that
    // saves also declares the next screen's view, so Mono cannot compile it).
    [Collection("DataFolder")]
    public class BackupTests : IDisposable
    {
        private string partition;

        private readonly string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "WeldeVia.Backup." + Guid.NewGuid().ToString("N"));

        public BackupTests()
        {
            DataFolder.Path = this.In("data");
        }

        public void Dispose()
        {
            DataFolder.Path = null;
            ApplicationEnvironment.GetInstance().FsbLocation = null;
            if (this.partition != null)
            {
                TestSettings.Set("RecoveryPartitionFolder", this.partition);
                SystemEnvironment.GetInstance().RecoveryPartition.InitLetter();
            }

            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        // A1: before the backup of an internal drive, the recovery points of the catalogue are checked against the quota.
        [Theory]
        [InlineData(30, ReservedSpaceEnum.NoReserveAvailable)]
        [InlineData(50, ReservedSpaceEnum.EnoughSpace)]
        public void A1_BackupOnInternalDrive_ChecksTheCatalogueAgainstTheQuota(double quota, ReservedSpaceEnum expected)
        {
            this.CreateRecoveryPoints(1, 200L << 20);
            ApplicationEnvironment.GetInstance().FsbLocation = new BkpDrvInfo { DriveLetter = this.In("fsb"), TotalSpace = 1000, FreeSpace = 1000, Type = DriveTypeEnum.Internal };
            StQuotaManagement.SaveStQuotaInfos(new StQuotaInfo { AvailableSize = quota });

            var vm = FormatterServices.GetUninitializedObject(typeof(SystemBackup.CreateProcessViewModel));
            Probe.Call(vm, "BgwQuotasDoWork", null, new DoWorkEventArgs(null));

            Assert.Equal(expected, Probe.Field<ReservedSpaceEnum>(vm, "reservedSpace"));
            Assert.Equal(200, Probe.Field<int>(vm, "usedSpace"));
        }

        // A2: the location screen offers the current location first; the move screen's own handler moves the chain to the drive chosen.
        [Fact]
        public void A2_LocationScreen_OffersTheCurrentLocationFirst_AndTheChainMovesToTheChosenDrive()
        {
            this.CreateRecoveryPoints(1, 10);
            TestSettings.Set("RescueDiskCapacityLimit", "-1");
            this.UseRecoveryPartition(this.In("source"));

            var vm = new SystemBackup.LocationViewModel();
            Probe.WaitFor(() => !vm.IsLoadingDrives && vm.SelectedDrive != null);
            Assert.Equal(this.In("fsb"), vm.AvailableDrivesList[0].DriveLetter);
            Assert.Same(vm.AvailableDrivesList[0], vm.SelectedDrive);
            Assert.True(vm.IsDriveAvailable);

            // ValidateLocationCommand up to the move screen (Mono cannot compile its method, which makes views).
            Directory.CreateDirectory(this.In("target"));
            vm.ClearEvent();
            Probe.Field<LocalBackupHandler>(vm, "localBackupHandler").SetMoveInfo(Probe.Field<BkpDrvInfo>(vm, "currentDriveInfo"), new BkpDrvInfo { DriveLetter = this.In("target") });
            var result = BackupError.Error;
            new LocalBackupHandler { MoveEndFunc = code => result = code }.MoveFsb();

            Assert.Equal(BackupError.Success, result);
            Assert.False(Directory.Exists(this.In("fsb/FSB")));
            Assert.Equal(System.IO.Path.Combine(this.In("target"), "FSB"), MoveManagement.LoadMoveInfos().TargetPath);
            Assert.Equal(1, STImageManagement.GetFsbCount());

            // Its drive gone, the screen finds the location missing; No to IDS_BKP_214 (CreateNewRepoChain) starts a new chain elsewhere.
            Directory.Delete(this.In("target"), true);
            foreach (var missing in new[] { true, false })
            {
                vm = new SystemBackup.LocationViewModel();
                Probe.WaitFor(() => !vm.IsLoadingDrives);
                vm.ClearEvent();
                Assert.Equal(missing, Probe.Field<bool>(vm, "isRepoLocationMissing"));
                if (missing)
                {
                    LocalBackupHandler.CreateNewRepoChain();
                }
            }
        }

        // A3: the schedule and the exclusions of the system backups are saved and shown on the system backup screen;
        // week day 3 of the screens' list is Wednesday for the next date as for the schedule's text.
        [Fact]
        public void A3_ScheduleAndExclusions_AreSavedAndShown()
        {
            var frequency = new SystemBackup.FrequencyViewModel { IsScheduled = true, ScheduledDay = 3, Hour = 9 };
            frequency.Minute = 20;
            Assert.Equal(0, frequency.Schedule.Time.Minute);
            frequency.Minute = 45;
            UpToView(() => frequency.ValidateScheduleCommand.Execute(null));

            var exclusions = new SystemBackup.ExclusionsViewModel();
            exclusions.Exclusions.IsPictures = true;
            UpToView(() => exclusions.ValidateExclusionsCommand.Execute(null));

            var schedule = SchedulerManagement.LoadSchedulerInfo();
            Assert.Equal(ScheduleType.Weekly, schedule.Type);
            Assert.Equal(3, schedule.Day);
            Assert.Equal(new TimeSpan(9, 45, 0), schedule.Time.TimeOfDay);
            Assert.True(schedule.Next > DateTime.Now);
            Assert.Equal(DayOfWeek.Wednesday, schedule.Next.DayOfWeek);
            var main = new SystemBackup.SystemBackupMainViewModel();
            Assert.Contains(Text("IDS_BKP_086"), main.CurrentSchedule);
            Assert.Equal(new[] { Text("IDS_BACK_010") }, main.Exclusions.Select(e => e.Value));
        }

        // B3: the data backup schedule is read from the profile; its next date falls on the week day the screen
        // lists (1 is Monday); minutes that are not a multiple of 15 become 0.
        [Fact]
        public void B3_DataSchedule_IsReadFromTheProfile_AndMinutesSnapToQuarters()
        {
            var profile = ProfileManagement.LoadProfileInfo();
            profile.SchedulerInfo = new SchedulerInfo { Type = ScheduleType.Weekly, Day = 1, Time = new DateTime(2026, 1, 1, 8, 30, 0) };
            ProfileManagement.SaveProfileInfo(profile);

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            var vm = new WeldeVia.Implementation.Backup.Data.FrequencyViewModel();
            Assert.True(vm.IsScheduled);
            Assert.Equal(ScheduleType.Weekly, vm.ScheduleType);
            Assert.Equal(Text("IDS_BKP_084"), vm.ScheduledDayList[vm.ScheduledDay]);
            Assert.Equal(DayOfWeek.Monday, vm.Schedule.Next.DayOfWeek);
            Assert.Equal(30, vm.Minute);
            vm.Minute = 40;
            Assert.Equal(0, vm.Schedule.Time.Minute);
            vm.Minute = 15;
            Assert.Equal(15, vm.Schedule.Time.Minute);
        }

        // B6: CDP settings can be saved only with content and an existing destination; each missing part has its tooltip.
        [Theory]
        [InlineData(false, null, "IDS_ERR_041")]
        [InlineData(true, null, "IDS_ERR_042")]
        [InlineData(true, "missing", "IDS_ERR_043")]
        [InlineData(true, "cdp", null)]
        public void B6_CdpSettings_NeedContentAndAnExistingDestination(bool withFile, string destination, string tooltip)
        {
            TestSettings.Set("LocalDelaysBetweenVersions", "0;1;4");
            Directory.CreateDirectory(this.In("cdp"));
            var profile = CDPProfileManagement.LoadProfileInfo();
            profile.DestinationFolder = destination == null ? null : this.In(destination);
            if (withFile)
            {
                profile.ListFiles.Add(new FileInfo(this.Write("src", "a.txt", 10)));
            }

            var vm = new CDPMainViewModel(profile);
            Assert.Equal(tooltip == null, vm.CDPCanSaveSettings);
            Assert.Equal(tooltip == null ? null : Text(tooltip), vm.ToolTipErrMessage);
        }

        // B6: excluded extensions lose their dot and duplicates are ignored; the saved exclusions (kinds and
        // extensions) are left out of the continuous protection.
        [Fact]
        public void B6_CdpExclusions_StripTheDotIgnoreDuplicates_AndAreLeftOutOfTheProtection()
        {
            var vm = new CDPExcludeViewModel();
            foreach (var extension in new[] { ".mp3", "mp3", "tmp" })
            {
                vm.TemporaryExtension = extension;
                vm.AddExtensionCommand.Execute(null);
            }

            vm.RemoveExtensionCommand.Execute("tmp");
            Assert.Equal(new[] { "mp3" }, vm.CurrentCDPExcludeInfo.ListExcludedExtensions);

            vm.CurrentCDPExcludeInfo.ExcludeDocuments = true;
            vm.CurrentCDPExcludeInfo.SaveInfo(); // what ValidateCommand does before it makes the CDP screen
            var profile = CDPProfileManagement.LoadProfileInfo();
            profile.DestinationFolder = Directory.CreateDirectory(this.In("cdp")).FullName;
            var copies = new[] { "a.mp3", "b.txt", "c.bin" }
                .Select(name => System.IO.Path.Combine(profile.DestinationFolder, this.Write("src", name, 10).Replace(":", string.Empty).TrimStart('\\', '/')))
                .ToArray();
            profile.ListFiles.Add(new DirectoryInfo(this.In("src")));
            CDPProfileManagement.SaveProfileInfo(profile);
            var service = new STCDPIndexManagement.CDPBackupServiceManager();
            var enabled = RegistryHelper.ReadInRegistryDataSafe("LocalCDPEnabled");
            try
            {
                // Started while CDP is switched off (as a destination change does), the service copies nothing.
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", "False");
                service.StartService();
                Thread.Sleep(1000);
                Assert.False(File.Exists(copies[2]));
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", "True");
                service.NotifySettingsUpdate();
                Probe.WaitFor(() => File.Exists(copies[2]));
            }
            finally
            {
                service.StopService();
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", enabled);
            }

            Assert.False(File.Exists(copies[0]));
            Assert.False(File.Exists(copies[1]));
        }

        // E6: repair is offered while this computer's rescue disk is plugged in; it copies again what is missing.
        [Fact]
        public void E6_Repair_RestoresMissingFiles_OfThisComputersRescueDisk()
        {
            var factory = this.Write("factory", "boot.wim", 100);
            this.Write("factory", "setup.xml", 10);
            this.UseRecoveryPartition(System.IO.Path.GetDirectoryName(factory));
            Directory.CreateDirectory(this.In("disk"));
            var handler = new StMasterDiskHandler();
            Assert.Same(RescueError.Success, handler.CreateBackupDisk(this.In("disk")));
            Assert.Same(RescueError.Success, handler.CopyFactoryToMasterDisk());
            var copy = Directory.GetFiles(this.In("disk"), "boot.wim", SearchOption.AllDirectories).Single();
            File.Delete(copy);

            var vm = new RepairMainViewModel();
            Probe.WaitFor(() => vm.IsRepairCommandEnable);
            var work = new DoWorkEventArgs(null);
            Probe.Call(vm, "BgwRepairRescueDiskDoWork", null, work);

            Assert.Same(RescueError.Success, work.Result);
            Assert.Equal(1, Probe.Field<long>(vm, "numberOfFile"));
            Assert.True(File.Exists(copy));

            // A relink that failed on the disk ends in the relink error message.
            var shown = new List<string>();
            ViewModelFactory.ShowMessageBox = (caption, buttons, callback) => shown.Add(caption);
            Probe.Call(vm, "BgwRelinkDiskRunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, new IOException("rescue disk unplugged"), false));
            Assert.Equal(new[] { GenericTranslateManager.Instance.getValueByKey("IDS_ERR_008") }, shown);
        }

        // E4: the drives offered for a rescue disk: with RescueDiskCapacityLimit (GB) those larger than it, with -1 (no
        // limit) those with room for the content (500 MB).
        [Theory]
        [InlineData("-1", "A")]
        [InlineData("2", "B")]
        [InlineData("3", null)]
        public void E4_RescueDiskDrives_FollowTheCapacityLimit(string limit, string offered)
        {
            TestSettings.Set("RescueDiskCapacityLimit", limit);
            var selection = ApplicationEnvironment.GetInstance().RescueDiskUserSelection;
            selection.Initialize();
            selection.ContentSize = 500;
            var vm = new WeldeVia.Implementation.DiskMaster.Create.CreateMainViewModel();
            try
            {
                Probe.WaitFor(() => !vm.IsLoadingDrive);
                vm.PreSelectedDrive = null;
                var drives = new System.Collections.ObjectModel.ObservableCollection<BkpDrvInfo>
                {
                    new BkpDrvInfo { DriveLetter = "A", TotalSpace = 1500, FreeSpace = 1000 },
                    new BkpDrvInfo { DriveLetter = "B", TotalSpace = 3000, FreeSpace = 100 },
                };
                Probe.Call(vm, "UpdateAvailableDriveList", drives);
                Assert.Equal(offered, vm.PreSelectedDrive == null ? null : vm.PreSelectedDrive.DriveLetter);
            }
            finally
            {
                vm.CancelAction();
                selection.Initialize();
                TestSettings.Set("RescueDiskCapacityLimit", "-1");
            }
        }

        // E5: the manage screen lists the computers of the chosen rescue disk, named by its drive letter (here the folder
        // "Z:" of the working folder plays drive Z), and removes the chosen one.
        [Fact]
        public void E5_Manage_RemovesAnotherComputersEntry()
        {
            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Directory.CreateDirectory(this.In("drives")).FullName);
            var selection = ApplicationEnvironment.GetInstance().RescueDiskUserSelection;
            try
            {
                Directory.CreateDirectory("Z:");
                var handler = new StMasterDiskHandler();
                Assert.Same(RescueError.Success, handler.CreateBackupDisk("Z"));
                File.WriteAllText(System.IO.Path.Combine("Z:", "StMasterDisk", "Computers.xml"), "<Computers><Computer Name=\"OTHER-PC\" /><Computer Name=\"" + Environment.MachineName + "\" /></Computers>");
                selection.SelectedDrive = new BkpDrvInfo { DriveLetter = "Z:" + System.IO.Path.DirectorySeparatorChar };

                var vm = new WeldeVia.Implementation.DiskMaster.Manage.ManageViewModel();
                Probe.WaitFor(() => vm.IsDeleteCommandEnable);
                Assert.Equal(2, vm.ComputersList.Count);
                var work = new DoWorkEventArgs(vm.SelectedComputerInfo.Path);
                Probe.Call(vm, "BgwDeleteEntryDoWork", null, work);

                Assert.Same(RescueError.Success, work.Result);
                Assert.Contains(Environment.MachineName, File.ReadAllText(System.IO.Path.Combine("Z:", "StMasterDisk", "Computers.xml")));
                Assert.DoesNotContain("OTHER-PC", File.ReadAllText(System.IO.Path.Combine("Z:", "StMasterDisk", "Computers.xml")));

                // With this computer's system backups on the disk, the second question is not the first one again.
                var shown = new List<string>();
                ViewModelFactory.ShowMessageBox = (caption, buttons, callback) => shown.Add(caption);
                Probe.SetField(vm, "recoveryPointChainOnSelectedDrive", true);
                Probe.Call(vm, "DeleteComputerEntry", (object)null);
                Probe.Call(vm, "ConfirmDeletionCallback", STUIMvvmCommon.Service.MessageBoxResult.Yes);
                Assert.Equal(2, shown.Distinct().Count());
            }
            finally
            {
                selection.Initialize();
                Directory.SetCurrentDirectory(previous);
            }
        }

        // F1: the quota set on the quota screen is saved and shown again between the default bounds 5 and 30.
        [Fact]
        public void F1_QuotaScreen_SavesTheQuota()
        {
            // ApplyQuotasCommand saves, then shows Home (Mono cannot compile its method, which makes a view).
            var vm = new QuotasMainViewModel { QuotasValue = 12 };
            Probe.Call(vm, "SaveQuotas");

            vm = new QuotasMainViewModel();
            Assert.Equal(12, vm.QuotasValue);
            Assert.Equal(5, vm.QuotasMinimum);
            Assert.Equal(30, vm.QuotasMaximum);
        }

        // F2: the delete screen's last step says the recovery points were deleted only once they are gone.
        [Fact]
        public void F2_DeleteScreen_SaysDeletedOnlyOnceThePointsAreGone()
        {
            this.CreateRecoveryPoints(1, 10);
            var vm = FormatterServices.GetUninitializedObject(typeof(WeldeVia.Implementation.Manage.Delete.DeleteMainViewModel));
            Probe.SetField(vm, "fsbLocationDrive", new BkpDrvInfo { DriveLetter = this.In("fsb") });
            Probe.SetField(vm, "localBackupHandler", new LocalBackupHandler());
            var work = new DoWorkEventArgs(null);
            Probe.Call(vm, "BgwIndexerDoWork", null, work);
            Assert.Same(STUIComponents.Indexer.ErrorCode.Error, work.Result);
            Probe.Call(vm, "BgwFsbDeletionDoWork", null, work);
            Probe.Call(vm, "BgwIndexerDoWork", null, work);
            Assert.Same(STUIComponents.Indexer.ErrorCode.Success, work.Result);
        }

        // F4: the archive's drive screen listens to the optical drives from its start; a drive or disc that comes before
        // it has sized the content (and so made its recovery media handler) waits for the sizing, which lists the drives.
        [Fact]
        public void F4_ArchiveDriveScreen_TakesDriveEventsBeforeItHasSizedTheContent()
        {
            var vm = FormatterServices.GetUninitializedObject(typeof(WeldeVia.Implementation.Manage.Archive.DriveSelectionViewModel));
            Probe.Call(vm, "SystemDeviceHelperOpticalDriveDetectionEvent", null, new DeviceDetectionEventArgs(DeviceEventType.Arrival, null));
            Probe.Call(vm, "OpticalMediaDetectionEvent", null, new MediaDetectionEventArgs(DeviceEventType.Arrival, null));
        }

        // The folder that plays the recovery partition (set back as it was after the test).
        private void UseRecoveryPartition(string partitionFolder)
        {
            this.partition = ConfigurationManager.AppSettings["RecoveryPartitionFolder"] ?? string.Empty;
            TestSettings.Set("RecoveryPartitionFolder", partitionFolder);
            SystemEnvironment.GetInstance().RecoveryPartition.InitLetter();
        }

        private string In(string name)
        {
            return System.IO.Path.Combine(this.folder, name);
        }

        private string Write(string subFolder, string name, long size)
        {
            Directory.CreateDirectory(this.In(subFolder));
            var file = System.IO.Path.Combine(this.In(subFolder), name);
            using (var stream = File.Create(file))
            {
                stream.SetLength(size);
            }

            return file;
        }

        // Recovery points made by the engine's stand-in, in <folder>/fsb/FSB, of a source holding one file of the given size.
        private void CreateRecoveryPoints(int count, long size)
        {
            this.Write("source", "file.bin", size);
            TestSettings.Set("SystemBackupSource", this.In("source"));
            Directory.CreateDirectory(this.In("fsb"));
            var handler = new LocalBackupHandler { MoveEndFunc = code => { } };
            handler.SetMoveInfo(null, new BkpDrvInfo { DriveLetter = this.In("fsb") });
            handler.MoveFsb();
            var result = BackupError.Error;
            handler.BackupDoneFunc = code => result = code;
            for (var i = 0; i < count; i++)
            {
                handler.CreateRecoveryPoint();
                Assert.Equal(BackupError.Success, result);
            }
        }

        private static string Text(string key)
        {
            return GenericTranslateManager.Instance.getValueByKey(key);
        }

        // Runs a command up to where it makes a view, which WPF-less Mono cannot load.
        private static void UpToView(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
            }
        }
    }
}
