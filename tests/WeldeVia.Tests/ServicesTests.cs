using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using STUICore.ActivityLog;
using STUICore.Core;
using STUICore.Logging;
using STUICore.Notification;
using WCFComm;
using WeldeVia.Implementation;
using WeldeVia.Implementation.ActivityLog;
using WeldeVia.Implementation.Notification;
using Xunit;

namespace WeldeVia.Tests
{
    /// <summary>
    /// Classes in the DataFolder collection never run together.
    /// </summary>
    [Collection("DataFolder")]
    public class ServicesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WeldeVia.Services." + Guid.NewGuid().ToString("N"));

        public ServicesTests()
        {
            // Each test has its own data folder, so records of other tests do not show.
            DataFolder.Path = this.folder;
        }

        public void Dispose()
        {
            DataFolder.Path = null;
            Directory.Delete(this.folder, true);
        }

        // H4: the records the processes add are listed newest first; "clear" empties the log for good.
        [Fact]
        public void ActivityLog_ListsRecordsNewestFirst_AndClearEmptiesIt()
        {
            // These are added out of date order, because newest first goes by Date (March,
            // February, January), not by insertion.
            ActivityLogHandler.Instance.AddActivity(new BackupFSBInfo { ComponentID = Component.BackupFSB, ErrorMessage = "target missing", Date = new DateTime(2026, 1, 1) });
            ActivityLogHandler.Instance.AddActivity(new RestoreFilesInfo { ComponentID = Component.Restore, Success = true, nbFile = 3, Date = new DateTime(2026, 3, 1) });
            ActivityLogHandler.Instance.AddActivity(new CloudRestoreFilesInfo { ComponentID = Component.Cloud_Online_Restore, Success = true, Date = new DateTime(2026, 2, 1) });

            // The list loads in the background, and Loaded waits for it.
            var vm = Loaded(new ActivityLogViewModel());
            Assert.Equal(new List<Component> { Component.Restore, Component.Cloud_Online_Restore, Component.BackupFSB }, vm.ActivityList.Select(l => l.ComponentID).ToList());
            Assert.Equal(3, Assert.IsType<RestoreFilesInfo>(vm.ActivityList[0]).nbFile);
            Assert.False(vm.ActivityList[2].Success);
            Assert.Equal("target missing", vm.ActivityList[2].ErrorMessage);

            vm.ClearLogCommand.Execute(null);
            Assert.Empty(vm.ActivityList);
            // A fresh view model is empty too, because the clear reaches the stored log, not only
            // the screen.
            Assert.Empty(Loaded(new ActivityLogViewModel()).ActivityList);
            Assert.Contains(ToasterMessageEnum.MessageReportsDeleted.ToString(), File.ReadAllText(DataFolder.Combine(UILoger.FileName)));
        }

        // H3: notifications raised by the processes are shown under their screen type and sorted as chosen.
        [Fact]
        public void NotificationScreen_ListsRaisedNotifications_SortedAndMarkedViewed()
        {
            NotificationManager.Instance.AddNotif(NotificationType.UpdateAvailable);
            // The pauses give each notification its own time, and the order rests on it.
            Thread.Sleep(20);
            NotificationManager.Instance.AddNotif(NotificationType.RestoreFailed);
            Thread.Sleep(20);
            NotificationManager.Instance.AddNotif(NotificationType.Welcome);

            var vm = new NotificationMainViewModel();
            Func<List<NotificationType>> shown = () => vm.Notifications.Select(n => n.NotifType).ToList();
            // RestoreFailed is shown under its screen type, RestoreError.
            Assert.Equal(new List<NotificationType> { NotificationType.Welcome, NotificationType.RestoreError, NotificationType.UpdateAvailable }, shown());
            vm.SelectedIndex = 1;
            Assert.Equal(new List<NotificationType> { NotificationType.UpdateAvailable, NotificationType.RestoreError, NotificationType.Welcome }, shown());
            vm.SelectedIndex = 2;
            Assert.Equal(new List<NotificationType> { NotificationType.RestoreError, NotificationType.UpdateAvailable, NotificationType.Welcome }, shown());
            // Opening the screen marks them all viewed: none is new, but all three remain.
            Assert.Empty(NotificationManager.Instance.GetNewNotifs());
            Assert.Equal(3, NotificationManager.Instance.GetNbNotif());
        }

        // H1: the up-to-date or what's-new answer follows the version that the update feed on this machine offers.
        [Theory]
        [InlineData("999.0.0.0", true)]
        [InlineData("0.0.1.0", false)]
        public void UpdateCheck_FollowsTheVersionOfTheUpdateFeed(string offered, bool available)
        {
            File.WriteAllText(DataFolder.Combine("WebUpdate.xml"), "<WebUpdate><VersionNumber>" + offered + "</VersionNumber><VersionDescriptionUrl>http://localhost/new.html</VersionDescriptionUrl></WebUpdate>");

            var info = UpdateManager.GetInstance().GetWebUpdateInfo();
            UpdateManager.GetInstance().CheckForUpdate(info);
            Assert.Equal(available, info.IsUpdateAvailable);

            // Home's background check turns its "update available" banner on through the registry.
            RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", "false");
            UpdateManager.GetInstance().BeginUpdateCheck();
            UpdateManager.GetInstance().WaitForEndCheck();
            Assert.Equal(available, bool.Parse(RegistryHelper.ReadInRegistryDataSafe("DisplayWebUpdateAvailable")));

            var whatsNewType = typeof(ActivityLogViewModel).Assembly.GetType("WeldeVia.Implementation.Update.WhatsNewPopupViewModel");
            var whatsNew = Activator.CreateInstance(whatsNewType);
            Assert.Equal(new Uri("http://localhost/new.html"), whatsNewType.GetProperty("FrameSource").GetValue(whatsNew));
            // The description is IDS_UPDATES_003 with the offered version put in.
            Assert.Equal(
                string.Format(TranslateFrmk.GenericTranslateManager.GetInstance().getValueByKey("IDS_UPDATES_003"), offered),
                whatsNewType.GetProperty("WebUpdateDescription").GetValue(whatsNew));
        }

        // H8: the startup router goes on to its first screen only once the factory setup has marked the environment ready.
        [Fact]
        public void StartupRouter_WaitsUntilTheEnvironmentIsMarkedReady()
        {
            var posted = new ManualResetEventSlim();
            var previous = SynchronizationContext.Current;
            // With the mark gone the router must wait until FinalizeEnvironment sets it.
            RegistryHelper.DeleteInRegistryDataSafe("envFinalized");
            try
            {
                SynchronizationContext.SetSynchronizationContext(new CapturingContext(posted));
                new FinalizeEnvViewModel();
                // No post within 500 ms is taken as waiting.
                Assert.False(posted.Wait(500));

                STUIComponents.FactorySetup.FactorySetupHandler.FinalizeEnvironment();
                Assert.True(posted.Wait(2000));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                // The mark is set again even if an assertion failed, so later tests find the
                // environment ready.
                STUIComponents.FactorySetup.FactorySetupHandler.FinalizeEnvironment();
            }
        }

        // Keeps the router's next step (it creates the WPF screens) from running: only records that it was reached.
        private sealed class CapturingContext : SynchronizationContext
        {
            private readonly ManualResetEventSlim posted;

            public CapturingContext(ManualResetEventSlim posted)
            {
                this.posted = posted;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                // The callback is never run.
                this.posted.Set();
            }
        }

        private static ActivityLogViewModel Loaded(ActivityLogViewModel vm)
        {
            // This waits at most 100 × 50 ms = 5 s; if the view model is still busy after that,
            // the caller's assertions decide.
            for (var i = 0; i < 100 && vm.IsBusy; i++)
            {
                Thread.Sleep(50);
            }

            return vm;
        }
    }
}
