namespace WeldeVia.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using CloudAccountService;
    using STCommonData.Context;
    using STOLIndexManagement;
    using STUICore.Backup.Cloud;
    using STUICore.Backup.Common;
    using STUICore.Core;
    using STUICore.Pipe;
    using WeldeVia.Implementation.Backup.CloudBackup.CDP;
    using WeldeVia.Implementation.Backup.CloudBackup.Schedule;
    using Xunit;

    public class CloudTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so saved profiles never leak between tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WeldeViaCloud" + Guid.NewGuid().ToString("N"));

        public CloudTests()
        {
            Directory.CreateDirectory(this.folder);
            DataFolder.Path = this.folder;
            // This fixes date and number formatting on this thread, so rendered values do not vary
            // by machine.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        // C3: the frequency page shows the saved cloud schedule with its next date (as saved for Pulse); the minutes it takes are quarters only
        [Fact]
        public void C3_FrequencyShowsTheSavedScheduleAndKeepsQuarterMinutes()
        {
            var profile = CloudProfileManagement.LoadProfileInfo();
            profile.SchedulerInfo = new SchedulerInfo { Type = ScheduleType.Monthly, Day = 15, Time = DateTime.Today.AddHours(21).AddMinutes(30) };
            Assert.True(CloudProfileManagement.SaveProfileInfo(profile));

            var vm = new CloudBackupFrequencyViewModel();
            Assert.True(vm.IsScheduled);
            // The date is passed as the failure message, so a wrong next run shows what was
            // computed.
            Assert.True(vm.Schedule.Next > DateTime.Now && vm.Schedule.Next.Day == 15 && vm.Schedule.Next.Hour == 21, vm.Schedule.Next.ToString());
            Assert.Equal(vm.Schedule.Next, profile.SchedulerInfo.Next);
            Assert.Equal(ScheduleType.Monthly, vm.ScheduleType);
            Assert.Equal(15, vm.ScheduledDay);
            Assert.Equal(21, vm.Schedule.Time.Hour);
            Assert.Equal(30, vm.Minute);
            vm.Minute = 50;
            // 50 is not a multiple of 15, so it is refused and the minute reads back 0, not a
            // rounded 45.
            Assert.Equal(0, vm.Minute);
            vm.Minute = 45;
            Assert.Equal(45, vm.Minute);
            Assert.Equal(21, vm.Schedule.Time.Hour);
        }

        // C5: the continuous cloud backup settings page shows the saved versions, temp folder and block-out hours
        // (saved from Sunday, shown from Monday) and offers as many delays as the setting lists
        [Fact]
        public void C5_CdpSettingsShowTheSavedProfile()
        {
            // Three delays are listed. The assertion on DelaysBetweenVersions depends on this
            // count.
            TestSettings.Set("DelaysBetweenVersions", "15;30;60");
            var profile = CloudProfileManagement.LoadProfileInfo();
            profile.VersionCount = 7;
            profile.TempFolderPath = this.folder;
            // Hours are stored day by day from Sunday at index day * 24 + hour. Index 0 is Sunday
            // 0:00 and 24 + 5 is Monday 5:00.
            profile.hours[0] = true;
            profile.hours[24 + 5] = true;
            Assert.True(CloudProfileManagement.SaveProfileInfo(profile));

            var vm = new CloudBackupCDPSettingsViewModel();
            Assert.Equal(2, vm.DelaysBetweenVersions);
            Assert.Equal(7, vm.VersionCountSelectedItem);
            Assert.True(vm.BEnableTemporaryFolder);
            // The page lists Monday first, so the saved Sunday 0:00 moves to day 6: 24 * 6 + 0 =
            // 144.
            Assert.True(vm.BlockOutFlags[24 * 6]);
            // The saved Monday 5:00 becomes day 0, hour 5 on the page.
            Assert.True(vm.BlockOutFlags[5]);
            // Exactly two flags are set, so the shift adds or drops no hours.
            Assert.Equal(2, Array.FindAll(vm.BlockOutFlags, h => h).Length);
        }

        // C5: the continuous cloud backup runs only while it is on: what its on/off switch sends (registry OnlineCDPEnabled, then
        // the pipe message ORBROfflineCDPChanged) makes the online backup service send the continuous selection to the cloud
        // store (the switch and the settings page's save reach WPF at once and cannot run under Mono)
        [Fact]
        public void C5_ContinuousBackupSendsTheSelectionOnlyWhileOn()
        {
            string file = Path.Combine(this.folder, "Docs", "a.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "continuous");
            var account = new OLAccount { Login = "carol", PassWord = "pw" };
            Assert.True(new OLAccountManager().UpdateAccount(account, new OLAccountSettings { servicetag = "TAG3", CleverBridgeRefID = "REF3" }));
            // The purchase uses REF3, the same reference as the account settings, with 1L << 20 =
            // 1,048,576 as its size.
            CloudAccountStore.RecordPurchase("carol", "REF3", 1L << 20, DateTime.Now.AddYears(1), false);
            WorkContext.Instance.ContextSettings["OLLogin"] = "carol";
            WorkContext.Instance.ContextSettings["OLPassword"] = "pw";
            var profile = CloudProfileManagement.LoadProfileInfo();
            profile.MachineAuth = account.CurrentMachineAuth;
            profile.FolderInfo.Add(new DirectoryInfo(Path.GetDirectoryName(file)));
            Assert.True(CloudProfileManagement.SaveProfileInfo(profile));
            // The value is saved here and written back in finally, so other tests see the same
            // switch state.
            string enabled = RegistryHelper.ReadInRegistryDataSafe("OnlineCDPEnabled");
            string sent = OLBackupServiceManager.StorePath(file);
            try
            {
                // Off comes first, so the copy must not appear while off. If on ran first, the
                // file would already exist during the off check.
                foreach (bool on in new[] { false, true })
                {
                    RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", on.ToString());
                    PipeClient.sendMsg(WCFComm.ToasterMessageEnum.ORBROfflineCDPChanged.ToString());
                    // The service works asynchronously, so this waits at most 20 * 250 ms = 5 s
                    // for the copy.
                    for (int i = 0; i < 20 && !File.Exists(sent); i++)
                    {
                        Thread.Sleep(250);
                    }

                    Assert.Equal(on, File.Exists(sent));
                }

                Assert.Equal("continuous", File.ReadAllText(sent));
            }
            finally
            {
                // The pipe message starts the service, so it is stopped here before the switch is
                // restored.
                new OLBackupServiceManager().StopService();
                RegistryHelper.WriteInRegistryDataSafe("OnlineCDPEnabled", enabled);
            }
        }

        // C1: sign-in succeeds only with the account's own name and password; a new manager (as Edit account makes) gives that account
        [Fact]
        public void C1_SignInNeedsTheAccountsOwnPassword()
        {
            // a first-time user (nothing remembered) gets an empty name and password, which the account page reads
            RegistryHelper.DeleteInRegistryDataSafe("RememberID");
            WorkContext.Instance.ContextSettings.Remove("OLLogin");
            // With no login set, InitContext fails but still leaves an empty login for the page to
            // read.
            Assert.False(CloudProfileManagement.InitContext());
            Assert.Equal(string.Empty, WorkContext.Instance.ContextSettings["OLLogin"]);

            var account = new OLAccount { Login = "alice", PassWord = "Secret-1" };
            Assert.True(new OLAccountManager().UpdateAccount(account, new OLAccountSettings { servicetag = "TAG1", licensekey = "K1" }));
            // Alice differs from the saved alice only by case, and creating it is still refused.
            Assert.False(new OLAccountManager().CanCreateUser("Alice"));

            // Wrong case, empty and exact password are tried. Only the exact one yields the
            // account, and the others give a null Login.
            foreach (var password in new[] { "secret-1", string.Empty, "Secret-1" })
            {
                WorkContext.Instance.ContextSettings["OLLogin"] = "alice";
                WorkContext.Instance.ContextSettings["OLPassword"] = password;
                // A new manager on each pass keeps one attempt's account from carrying over to the
                // next.
                Assert.Equal(password == "Secret-1" ? "alice" : null, new OLAccountManager().CurrentAccount.Login);
            }
        }
    }
}
