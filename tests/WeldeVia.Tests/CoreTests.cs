using System;
using System.IO;
using System.Security;
using Microsoft.Win32;
using STUICore.Backup.Common;
using STUICore.Core;
using WeldeVia.Implementation;
using Xunit;

namespace WeldeVia.Tests
{
    public class CoreTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WeldeVia.CoreTests." + Guid.NewGuid().ToString("N"));

        public CoreTests()
        {
            DataFolder.Path = this.folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void Win81UpgradeFlagIsKeptAsDwordInTheRegistry()
        {
            var environment = ApplicationEnvironment.GetInstance();

            environment.Win81IsOSUpgradeProcess = true;
            Assert.True(environment.IsOSUpgradeProcess);
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryHelper.KeyPath))
            {
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Win81Upgrade"));
            }

            environment.Win81IsOSUpgradeProcess = false;
            Assert.False(environment.IsOSUpgradeProcess);
            Assert.Equal("2", RegistryHelper.ReadInRegistryDataSafe("Win81Upgrade"));
            RegistryHelper.DeleteInRegistryDataSafe("Win81Upgrade");
        }

        [Fact]
        public void SecureRegistryValueIsReadBackButNotStoredInClear()
        {
            var secret = new SecureString();
            foreach (var c in "KEY2-1234")
            {
                secret.AppendChar(c);
            }

            RegistryHelper.WriteSecureInRegistryDataSafe("key2", secret);
            Assert.Equal("KEY2-1234", RegistryHelper.ReadSecureInRegistryDataSafe("key2"));
            Assert.DoesNotContain("KEY2-1234", RegistryHelper.ReadInRegistryDataSafe("key2"));

            RegistryHelper.DeleteInRegistryDataSafe("key2");
            Assert.Equal(string.Empty, RegistryHelper.ReadSecureInRegistryDataSafe("key2"));
        }

        [Theory]
        [InlineData(ScheduleType.None, 0, 10, 0, "2026-12-10 09:00", null)]
        [InlineData(ScheduleType.Daily, 0, 10, 30, "2026-12-10 09:00", "2026-12-10 10:30")]
        [InlineData(ScheduleType.Daily, 0, 10, 30, "2026-12-10 10:30", "2026-12-11 10:30")]
        [InlineData(ScheduleType.Weekly, 1, 8, 15, "2026-12-10 09:00", "2026-12-14 08:15")]
        [InlineData(ScheduleType.Weekly, 4, 20, 0, "2026-12-10 09:00", "2026-12-10 20:00")]
        [InlineData(ScheduleType.Weekly, 4, 8, 0, "2026-12-10 09:00", "2026-12-17 08:00")]
        [InlineData(ScheduleType.Monthly, 28, 12, 0, "2026-12-10 09:00", "2026-12-28 12:00")]
        [InlineData(ScheduleType.Monthly, 1, 12, 0, "2026-12-10 09:00", "2027-01-01 12:00")]
        public void NextBackupDateFollowsTheScheduleRules(ScheduleType type, int day, int hour, int minute, string now, string expected)
        {
            var schedule = new SchedulerInfo { Type = type, Day = day, Time = new DateTime(2012, 1, 10, hour, minute, 0) };

            var next = SchedulerManagement.GetNextDate(schedule, DateTime.Parse(now));

            Assert.Equal(expected == null ? DateTime.MinValue : DateTime.Parse(expected), next);
        }

        [Fact]
        public void EveryTwoWeeksCountsFromTheLastBackupThatIsRecorded()
        {
            SchedulerManagement.SaveSchedulerInfo(new SchedulerInfo { Type = ScheduleType.AtEvery2Weeks, Time = new DateTime(2012, 1, 10, 22, 0, 0) });
            var last = DateTime.Now.AddDays(-3);

            SchedulerManagement.UpdateLastBackupDate(last);
            var schedule = SchedulerManagement.LoadSchedulerInfo();

            Assert.Equal(ScheduleType.AtEvery2Weeks, schedule.Type);
            Assert.Equal(last.Date.AddDays(14).AddHours(22), schedule.Next);
        }
    }
}
