using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using DsProtectionIndex.Core;
using STUIComponents.RecoveryMedia;
using STUICore.Core;
using STUICore.RecoveryMedia;
using STUICore.RecoveryMedia.Adr;
using STUICore.RecoveryMedia.OsMedia;
using STUICore.RecoveryMedia.Rmc;
using TranslateFrmk;
using WeldeVia.Implementation.Common.Burning;
using WeldeVia.Implementation.DiskMaster;
using WeldeVia.Implementation.ProtectionIndex;
using WeldeVia.Implementation.RecoveryMedia.ADR;
using Xunit;
using ErrorCode = STUIComponents.RecoveryMedia.ErrorCode;

namespace WeldeVia.Tests
{
    // Recovery media (E1-E3) and the protection score (H2). The media creation view models hold WPF fields
    // (Visibility) and cannot load under Mono: the media creation work is driven here the way they drive it.
    [Collection("DataFolder")]
    public class MediaTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// This is kept so Dispose can point the setting back. It may be null.
        /// </summary>
        private readonly string previousPartition = ConfigurationManager.AppSettings["RecoveryPartitionFolder"];

        private readonly List<string> messages = new List<string>();

        public MediaTests()
        {
            // The data folder lives under root, so Dispose removes it with everything else.
            DataFolder.Path = Path.Combine(this.root, "data");
            SetRecoveryPartition(Directory.CreateDirectory(this.RecoveryPartition).FullName);
            CaptureMessages(this.messages);
        }

        private string RecoveryPartition
        {
            get { return Path.Combine(this.root, "RecoveryPartition"); }
        }

        public void Dispose()
        {
            SetRecoveryPartition(this.previousPartition);
            if (Directory.Exists(this.root))
            {
                Directory.Delete(this.root, true);
            }
        }

        [Fact]
        public void E1_RecoveryMediaIsWrittenToTheUsbDriveAndItsCreationsAreCapped()
        {
            Write(RecoveryPartition, "base.wim", 3000);
            Write(Path.Combine(RecoveryPartition, "Tools"), "tool.exe", 500);
            var usb = Write(Path.Combine(this.root, "usb"), "old.txt", 10);

            Assert.True(new WeldeVia.Implementation.RecoveryMedia.RMC.DeviceTypeSelectionViewModel().CanSelect);
            // The loop runs exactly up to the cap. After the last creation the device page must
            // refuse further ones.
            for (int i = 0; i < RmcManagement.LimitCount(); i++)
            {
                // What the media creation view model runs, then does on success.
                var steps = new List<string>();
                var handler = new RecoveryMediaHandler { BurningNotifier = Notifier(steps) };
                handler.SetDeviceType(DeviceType.Usb);
                var drive = new RmcDrvInfo { DriveLetter = usb };
                // Assert.Same compares references, so this relies on ErrorCode.Success being one
                // shared instance.
                Assert.Same(ErrorCode.Success, handler.StartArchiving(drive, ArchiverMode.Large));
                // Steps must come in this order. A missing or reordered notification fails here.
                Assert.Equal(new[] { "init", "copy", "copied", "burn", "verify" }, steps);
                // This counts one creation, as the view model does after a successful run.
                RmcManagement.CreateRmcFlags();
            }

            Assert.Equal(3000, new FileInfo(Path.Combine(usb, "base.wim")).Length);
            Assert.True(File.Exists(Path.Combine(usb, "Tools", "tool.exe")));
            // A file left on the drive beforehand does not survive, so the drive is emptied before
            // the copy.
            Assert.False(File.Exists(Path.Combine(usb, "old.txt")));

            Assert.False(new WeldeVia.Implementation.RecoveryMedia.RMC.DeviceTypeSelectionViewModel().CanSelect);
            // The refusal message carries the cap, formatted from the translated text.
            Assert.Contains(string.Format(GenericTranslateManager.GetInstance().getValueByKey("IDS_RMC_136_BIS"), RmcManagement.LimitCount()), this.messages);
        }

        [Fact]
        public void E2_OsMediaIsOfferedUntilItsMediaIsCreatedUnlessKept()
        {
            Write(Path.Combine(RecoveryPartition, "OsMedia", "sources"), "install.wim", 800);
            var dvd = Directory.CreateDirectory(Path.Combine(this.root, "dvd")).FullName;
            Assert.True(new DiskMasterMainViewModel(false).IsOsMediaVisible);

            var handler = new RecoveryMediaHandler();
            handler.SetDeviceType(DeviceType.Odd);
            handler.StartMediaDetection(ArchiverMode.ArchiverModeRead);
            var drive = new RmcDrvInfo { DriveLetter = dvd };
            Assert.True(handler.GetMediaInformation(ref drive));
            Assert.Equal(MediaStatus.Blank, drive.MediaStatus);
            Assert.True(drive.MediaAllowed);
            // 800 bytes of content report a size of 1.
            Assert.Equal(1, handler.GetContentSize());

            Assert.Same(ErrorCode.Success, handler.StartArchiving(drive, ArchiverMode.REMOTE_RECOVERY_MEDIA));
            Assert.True(File.Exists(Path.Combine(dvd, "sources", "install.wim")));
            Assert.True(OsMediaManagement.OsMediaAvailable(true));
            // Once the media is created and kept, the OS media entry is no longer offered.
            Assert.False(new DiskMasterMainViewModel(false).IsOsMediaVisible);

            // A written disc is no longer a blank medium.
            Assert.True(handler.GetMediaInformation(ref drive));
            // The same drive read again reports Written and is no longer accepted.
            Assert.Equal(MediaStatus.Written, drive.MediaStatus);
            Assert.False(drive.MediaAllowed);
        }

        [Fact]
        public void E3_ArchivedAppsAndDriversAreExcludedThenTheirSpaceIsRecovered()
        {
            Write(Path.Combine(RecoveryPartition, "ADR", "Drivers", "Sound", "Audio driver"), "setup.exe", 700);
            Write(Path.Combine(RecoveryPartition, "ADR", "Applications", "Office"), "setup.exe", 300);
            AdrArchiveCountManagement.InitFile();
            AdrArchiveCountManagement.ScanForAppsDrivers();
            // One driver and one application are found to be archived.
            Assert.Equal(2, AdrArchiveCountManagement.GetAdrArchivingInfos2Burn().Count);

            var usb = Directory.CreateDirectory(Path.Combine(this.root, "usb")).FullName;
            var handler = new RecoveryMediaHandler();
            handler.StartMediaDetection(ArchiverMode.WinRE);
            Assert.Equal(1, handler.GetContentSize());
            Assert.Same(ErrorCode.Success, handler.StartArchiving(new RmcDrvInfo { DriveLetter = usb }, ArchiverMode.Usb));
            Assert.True(File.Exists(Path.Combine(usb, "ADR", "Applications", "Office", "setup.exe")));
            // A fixed date lets the shown archiving date be compared exactly, in invariant format.
            var burnt = new DateTime(2026, 3, 4, 5, 6, 7);
            AdrArchiveCountManagement.IncrementAdrArchivingCount(burnt);
            // After the count is incremented, nothing is left to burn.
            Assert.Empty(AdrArchiveCountManagement.GetAdrArchivingInfos2Burn());

            var excluded = new ExcludedViewViewModel();
            // Sizes load in the background, so the test waits until the description is set.
            Probe.WaitFor(() => excluded.RecoverSpaceDescription != null);
            // The application is listed before the driver, whatever the scan order.
            Assert.Equal(new[] { "Office", "Audio driver" }, excluded.ExcludedList.Select(i => i.Description));
            Assert.Equal(burnt.ToString(System.Globalization.CultureInfo.InvariantCulture), excluded.ExcludedList[0].LastArchivingDate);

            // The recover-space screen shows the space the archived items take, then removes them (its end message
            // passes a callback of the WPF MainWindow's delegate type, which Mono cannot load).
            var recover = new RecoverSpaceViewModel();
            Probe.WaitFor(() => recover.RecoverSpaceDescription != null);
            // The 1,000 archived bytes are shown as 1 MB.
            Assert.Equal(string.Format(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_032"), "1 MB"), recover.RecoverSpaceDescription);

            // A size lookup that failed (no device) is not read as a size.
            var failed = new System.ComponentModel.RunWorkerCompletedEventArgs(null, new IOException("no device"), false);
            // Reading Result on RunWorkerCompletedEventArgs whose Error is set throws. These calls
            // check that the handlers do not treat a failed lookup as a size.
            Probe.Call(excluded, "BgwRetrieveSizeRunWorkerCompleted", null, failed);
            Probe.Call(recover, "BgwRetrieveSizeRunWorkerCompleted", null, failed);

            var work = new System.ComponentModel.DoWorkEventArgs(null);
            // This runs the removal on this thread, so its result and effects can be checked right
            // away.
            Probe.Call(recover, "BgwRecoverDoWork", null, work);
            // Result is an object, so the boolean is compared as a boxed value.
            Assert.Equal(true, work.Result);
            Assert.False(Directory.Exists(Path.Combine(RecoveryPartition, "ADR", "Applications", "Office")));
            Assert.Empty(AdrArchiveCountManagement.GetAdrArchivingInfos().GetOverArchiveLimitItems());
        }

        [Fact]
        public void H2_TheProtectionScoreSumsThePointsOfWhatIsDone()
        {
            // Both switches are saved so finally can put them back. A missing value comes back as
            // null.
            var cdp = new[] { "LocalCDPEnabled", "OnlineCDPEnabled" }.ToDictionary(v => v, RegistryHelper.ReadInRegistryDataSafe);
            try
            {
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", "False");
                RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", "False");
                Write(RecoveryPartition, "base.wim", 10);
                var before = new ProtectionIndexMainViewModel();
                Assert.Equal(9, before.LstProtectionIndexItem.Count);
                Assert.False(before.LstProtectionIndexItem.Single(i => i.Type == ProtectionIndexType.Upgrade).IsPerformed);

                RmcManagement.CreateRmcFlags();
                RegistryHelper.WriteInRegistryDataSafe("LocalCDPEnabled", "True");
                var after = new ProtectionIndexMainViewModel();
                // The recovery flag and local continuous backup add 15 and 10 points to the
                // earlier score.
                Assert.Equal(before.ProtectionIndex + 15 + 10, after.ProtectionIndex);
                Assert.True(after.LstProtectionIndexItem.Where(i => i.Type == ProtectionIndexType.Rmc || i.Type == ProtectionIndexType.Cdp).All(i => i.IsPerformed));
                var performed = after.LstProtectionIndexItem.Select(i => i.IsPerformed).ToList();
                // false sorts before true and OrderBy is stable, so done items must be listed
                // after the ones still to do.
                Assert.Equal(performed.OrderBy(p => p), performed);

                // Without a recovery partition only three items stay, in this order.
                Directory.Delete(this.RecoveryPartition, true);
                SystemEnvironment.GetInstance().RecoveryPartition.InitLetter();
                ProtectionIndexHelper.InitiliazeItems();
                Assert.Equal(
                    new[] { ProtectionIndexType.Upgrade, ProtectionIndexType.CloudActivation, ProtectionIndexType.Cdp },
                    DsProtectionIndex.ProtectionIndex.ProtectionIndexItems.Select(i => i.Type).ToArray());
            }
            finally
            {
                foreach (var value in cdp)
                {
                    // A value that was missing is written back as an empty string.
                    RegistryHelper.WriteInRegistryDataSafe(value.Key, value.Value ?? string.Empty);
                }

                // Items are rebuilt after the switches are restored, so later tests see the
                // original list.
                ProtectionIndexHelper.InitiliazeItems();
            }
        }

        /// <summary>
        /// The drive must hold at least the content: equal capacity passes, one byte less fails,
        /// and empty content is never allowed.
        /// </summary>
        [Theory]
        [InlineData(1000, 999, false)]
        [InlineData(1000, 1000, true)]
        [InlineData(0, 4000, false)]
        public void AUsbDriveIsAllowedOnlyWhenItHoldsTheContent(long contentSize, long capacity, bool allowed)
        {
            var selection = new UsbSelection { ContentSize = contentSize };
            selection.SelectedDrive = new RmcDrvInfo { DriveLetter = "F:\\", Capacity = capacity };
            Assert.Equal(allowed, selection.IsBurningAllowed);
        }

        // The recovery partition is the folder the app setting names.
        private static void SetRecoveryPartition(string folder)
        {
            TestSettings.Set("RecoveryPartitionFolder", folder);
            SystemEnvironment.GetInstance().RecoveryPartition.InitLetter();
        }

        private static void CaptureMessages(List<string> shown)
        {
            ViewModelFactory.ShowMessageBox = (caption, buttons, callback) =>
            {
                // Message boxes can be raised from background workers, so adds to the list are
                // serialised.
                lock (shown)
                {
                    shown.Add(caption);
                }
            };
        }

        private static string Write(string folder, string name, int size)
        {
            Directory.CreateDirectory(folder);
            // Only the size matters, so the files hold zero bytes.
            File.WriteAllBytes(Path.Combine(folder, name), new byte[size]);
            return folder;
        }

        private static BurningNotifier Notifier(List<string> steps)
        {
            return new BurningNotifier
            {
                InitializingStartedHandler = () => steps.Add("init"),
                CopyStartedHandler = () => steps.Add("copy"),
                CopyFinishedHandler = () => steps.Add("copied"),
                BurningStartedHandler = () => steps.Add("burn"),
                VerifyingFinishedHandler = () => steps.Add("verify")
            };
        }

        private class UsbSelection : UsbDriveSelectionBase
        {
        }
    }
}
