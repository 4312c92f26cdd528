namespace WeldeVia.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using STUICore.Backup.Common;
    using TranslateFrmk;
    using WeldeVia.Implementation.Common.Backup;
    using Xunit;

    public class MvvmTests
    {
        [Fact]
        public void Translation_TheTableHasATextForEveryKeyTheCodePasses()
        {
            // This walks five folders up from the test output to reach the sources.
            var src = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src"));
            var missing = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "IDS_[A-Za-z0-9_]+").Cast<Match>().Select(m => m.Value))
                .Distinct()
                .Where(key => GenericTranslateManager.Instance.getValueByKey(key) == key)
                .ToList();

            Assert.Empty(missing);
        }

        [Fact]
        public void SchedulePresenter_RendersTheScheduleWithTheTableTexts()
        {
            Assert.Equal("No schedule", SchedulePresenter.RenderSchedule(null));
            Assert.Equal("No schedule", SchedulePresenter.RenderSchedule(new SchedulerInfo { Type = ScheduleType.None }));
            Assert.Equal("Every month on day 3", SchedulePresenter.RenderSchedule(new SchedulerInfo { Type = ScheduleType.Monthly, Day = 3 }));
            // The hour text comes from RenderHour, so this assertion does not depend on how hours
            // are formatted.
            Assert.Equal("Every 2 weeks, " + SchedulePresenter.RenderHour(9, 45), SchedulePresenter.RenderSchedule(new SchedulerInfo { Type = ScheduleType.AtEvery2Weeks, Time = new DateTime(2026, 1, 1, 9, 45, 0) }));
        }
    }
}
