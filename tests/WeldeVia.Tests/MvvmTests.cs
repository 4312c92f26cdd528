namespace WeldeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using System.Threading;
    using DbrResources.Converters;
    using STUICore.Backup.Common;
    using STUIMvvmCommon.ViewModel;
    using TranslateFrmk;
    using WeldeVia.Implementation.Common.Backup;
    using WeldeVia.Implementation.Restore.Data;
    using Xunit;

    public class MvvmTests
    {
        [Fact]
        public void Translation_AnswersTheTextOfTheKey_OrTheKeyItself()
        {
            var translate = GenericTranslateManager.Instance;

            Assert.Equal("Your files were backed up.", translate.getValueByKey("IDS_END_001"));
            Assert.Equal("IDS_NOT_IN_THE_TABLE", translate.getValueByKey("IDS_NOT_IN_THE_TABLE"));

            string message = "default";
            translate.TryGetValue("IDS_NOT_IN_THE_TABLE", ref message);
            Assert.Equal("default", message);
            translate.TryGetValue("IDS_OCDP_70", ref message);
            Assert.Equal("Preparing a.txt on the server for download...", string.Format(message, "a.txt"));
        }

        [Fact]
        public void Translation_TheTableHasATextForEveryKeyTheCodePasses()
        {
            var src = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src"));
            var missing = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "IDS_[A-Za-z0-9_]+").Cast<Match>().Select(m => m.Value))
                .Distinct()
                .Where(key => GenericTranslateManager.Instance.getValueByKey(key) == key)
                .ToList();

            Assert.Empty(missing);
        }

        [Fact]
        public void Translation_CultureWithoutTable_KeepsTheEnglishTexts()
        {
            var translate = GenericTranslateManager.GetInstance();
            var previous = Thread.CurrentThread.CurrentUICulture;
            try
            {
                translate.SetCurrentCulture(new CultureInfo("fr-FR").LCID);

                Assert.Equal("fr", translate.PUCurrentCulture.TwoLetterISOLanguageName);
                Assert.Equal("en", translate.BaseLanguage);
                Assert.Equal("Select at least one item.", translate["IDS_ERR_001"]);
            }
            finally
            {
                translate.SetCurrentCulture(previous.LCID);
            }
        }

        [Fact]
        public void SchedulePresenter_RendersTheScheduleWithTheTableTexts()
        {
            Assert.Equal("No schedule", SchedulePresenter.RenderSchedule(null));
            Assert.Equal("No schedule", SchedulePresenter.RenderSchedule(new SchedulerInfo { Type = ScheduleType.None }));
            Assert.Equal("Every month on day 3", SchedulePresenter.RenderSchedule(new SchedulerInfo { Type = ScheduleType.Monthly, Day = 3 }));
            Assert.Equal("Every 2 weeks, " + SchedulePresenter.RenderHour(9, 45), SchedulePresenter.RenderSchedule(new SchedulerInfo { Type = ScheduleType.AtEvery2Weeks, Time = new DateTime(2026, 1, 1, 9, 45, 0) }));
        }

        [Theory]
        [InlineData(0L, null, "0 bytes")]
        [InlineData(1023L, null, "1023 bytes")]
        [InlineData(1536L, "bytes", "1.5 KB")]
        [InlineData(1048575L, null, "1 MB")]
        [InlineData(1610612736L, null, "1.5 GB")]
        [InlineData(2048L, "MB", "2 GB")]
        public void SizeToText_ChoosesTheLargestUnitBelow1024(long size, string unit, string expected)
        {
            Assert.Equal(expected, new SizeToTextConverter().Convert(size, typeof(string), unit, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ViewModelBase_CloseCommandRequestsClose_AndPropertyChangesAreNotified()
        {
            var viewModel = new ViewModelBase();
            var closeRequests = 0;
            var changed = new List<string>();
            viewModel.RequestClose += (sender, e) => { Assert.Same(viewModel, sender); closeRequests++; };
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.CloseCommand.Execute(null);
            viewModel.OnPropertyChanged("Progression");
            Assert.Equal(1, closeRequests);
            Assert.Equal(new[] { "Progression" }, changed);

            Assert.True(viewModel.IsWindowClosureAllowed());
            viewModel.AllowWindowClosure = false;
            Assert.False(viewModel.IsWindowClosureAllowed());

            Assert.False(viewModel.IsCancelAction);
            viewModel.CancelAction();
            Assert.True(viewModel.IsCancelAction);

            var restoreType = new RestoreTypeObj();
            ((INotifyPropertyChanged)restoreType).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            restoreType.IsSelected = true;
            Assert.Equal("IsSelected", changed[1]);
        }

        [Fact]
        public void ViewModelBase_SavesAndReadsTheDataMembersOnly()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                new SavedSettings { ExcludeByExtension = true, Extensions = new List<string> { "tmp", "bak" }, NotSaved = 7 }.SerializeToFile(file);

                var read = new ViewModelBase().DeserializeFromFile<SavedSettings>(file);

                Assert.True(read.ExcludeByExtension);
                Assert.Equal(new[] { "tmp", "bak" }, read.Extensions);
                Assert.Equal(0, read.NotSaved);
                Assert.Equal(0, read.ConstructorRuns);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [DataContract]
        public class SavedSettings : ViewModelBase
        {
            public SavedSettings()
            {
                this.ConstructorRuns++;
            }

            [DataMember]
            public bool ExcludeByExtension { get; set; }

            [DataMember]
            public List<string> Extensions { get; set; }

            public int NotSaved { get; set; }

            public int ConstructorRuns { get; set; }
        }
    }
}
