/*
 * Edits the schedule of the system backup. The constructor builds the shared option lists, sets
 * the hour and minute ranges for a 12 or 24 hour clock, then loads the saved schedule. Hour,
 * Minute and IsPm all write through UpdateScheduledTime into Schedule.Time, while ScheduleType and
 * ScheduledDay write straight into Schedule. Hour keeps the displayed value, which on a 12 hour
 * clock differs from Schedule.Time.Hour. Validate saves the schedule, records the next backup in
 * the pulse data and signals the profile change; both commands then return to the system backup
 * main screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using STUICore.Backup.Common;
using STUICore.Core;
using STUICore.Logging;
using STUICore.Pipe;
using STUICore.Pulse;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.View;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.SystemBackup;
using TranslateFrmk;

namespace WeldeVia.Implementation.Backup.System
{
    public class FrequencyViewModel : ViewModelBase
    {
        #region Ctor

        public FrequencyViewModel()
        {
            ValidateScheduleCommand = new DelegateCommand<object>(ValidateSchedule, OnCanValidateSchedule);
            CancelScheduleCommand = new DelegateCommand<object>(CancelSchedule, OnCanCancelSchedule);

            InitFrequencyList();
            InitTimeRange();

            // Must follow InitFrequencyList, since loading the schedule picks one of the day lists
            // it builds.
            RetrieveSchedulerInfos();
        }
        #endregion

        #region Properties

        public SchedulerInfo Schedule
        {
            get { return schedule; }
            set
            {
                schedule = value;
                OnPropertyChanged("Schedule");
            }
        }

        /// <summary>
        /// Holds the hour as displayed (1 to 12 on a 12 hour clock), while the stored 24 hour value
        /// is in Schedule.Time; setting the same value again does nothing.
        /// </summary>
        public int Hour
        {
            get { return hour; }
            set
            {
                if (hour != value)
                {
                    hour = value;
                    UpdateScheduledTime(value, Minute);
                    OnPropertyChanged("Hour");
                }
            }
        }

        public int Minute
        {
            // Read back from Schedule.Time, so a minute that UpdateScheduledTime turned into 0
            // shows as 0.
            get { return Schedule.Time.Minute; }
            set
            {
                UpdateScheduledTime(Hour, value);
                OnPropertyChanged("Minute");
            }
        }

        public bool IsScheduled
        {
            get { return isScheduled; }
            set
            {
                if (isScheduled != value)
                {
                    isScheduled = value;
                    // Turning scheduling on with no type set picks Weekly, which also switches the
                    // day list.
                    if (value && Schedule.Type == ScheduleType.None)
                    {
                        ScheduleType = ScheduleType.Weekly;
                    }
                    OnPropertyChanged("IsScheduled");
                }
            }
        }

        public long MaximumHour { get; private set; }

        public long MinimumHour { get; private set; }

        public long MaximumMinute { get; private set; }

        public long MinimumMinute { get; private set; }

        public bool Is24Hours { get { return EnvironmentHelper.Is24Hours(); } }

        public bool IsPm
        {
            get { return isPm; }
            set
            {
                // Reapplies the displayed hour in the new half of the day: for example, Hour 3
                // becomes 15:00 when IsPm is set.
                isPm = value;
                UpdateScheduledTime(Hour, Minute);
                OnPropertyChanged("IsPm");
            }
        }

        public Dictionary<ScheduleType, string> ScheduleTypeList
        {
            get { return scheduleTypeList; }
        }

        public Dictionary<int, string> ScheduledDayList
        {
            get { return scheduledDayList; }
            set
            {
                scheduledDayList = value;
                OnPropertyChanged("ScheduledDayList");
            }
        }

        public ScheduleType ScheduleType
        {
            get { return Schedule.Type; }
            set
            {
                Schedule.Type = value;
                OnPropertyChanged("ScheduleType");
                // For Weekly and Monthly this resets ScheduledDay to 1, and for every two weeks to
                // 0.
                UpdateScheduledDayList();
            }
        }

        public int ScheduledDay
        {
            get { return Schedule.Day; }
            set
            {
                Schedule.Day = value;
                OnPropertyChanged("ScheduledDay");
            }
        }
        #endregion

        #region Commands

        public ICommand ValidateScheduleCommand { get; private set; }
        public ICommand CancelScheduleCommand { get; private set; }

        #endregion

        #region Methods

        public void RetrieveSchedulerInfos()
        {
            // With no saved schedule: unscheduled, day 1, noon today.
            Schedule = SchedulerManagement.LoadSchedulerInfo() ?? new SchedulerInfo { Type = ScheduleType.None, Day = 1, Time = DateTime.Today.AddHours(12) };
            IsScheduled = Schedule.Type != ScheduleType.None;

            // UpdateScheduledDayList resets the day, so the saved day is kept here and restored
            // afterwards.
            int day = Schedule.Day;
            UpdateScheduledDayList();
            ScheduledDay = day;

            // Example on a 12 hour clock with 15:30 saved: Hour becomes 3, which first writes
            // 03:30; IsPm then adds 12 and writes 15:30 back.
            bool pm = Schedule.Time.Hour > 11;
            Hour = GetAmPmHour(Schedule.Time.Hour);
            if (!Is24Hours && pm)
            {
                IsPm = true;
            }
        }

        private static bool OnCanCancelSchedule(object o)
        {
            return true;
        }

        private static bool OnCanValidateSchedule(object o)
        {
            return true;
        }

        private static void InitFrequencyList()
        {
            if (scheduleTypeList == null)
            {
                // Built once per process and shared, so the texts stay in the language that was
                // current when the first instance was made.
                scheduleTypeList = new Dictionary<ScheduleType, string>
                    {
                        { ScheduleType.AtEvery2Weeks, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_061") },
                        { ScheduleType.Weekly, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_060") },
                        { ScheduleType.Monthly, GenericTranslateManager.Instance.getValueByKey("IDS_BACK_062") }
                    };
            }

            if (scheduledDayOfWeek == null)
            {
                scheduledDayOfWeek = new Dictionary<int, string>
                {
                    { 1, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_084") },
                    { 2, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_085") },
                    { 3, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_086") },
                    { 4, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_087") },
                    { 5, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_088") },
                    { 6, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_089") },
                    { 7, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_090") }
                };
            }

            if (scheduledDayOfMonth == null)
            {
                scheduledDayOfMonth = new Dictionary<int, string>();
                // Days 1 to 28 only, with keys matching the numbers shown.
                for (int i = 1; i < 29; i++)
                {
                    scheduledDayOfMonth.Add(i, i.ToString(CultureInfo.CurrentCulture));
                }
            }
        }

        //Init the range for 24h/12h
        private void InitTimeRange()
        {
            // Minutes run from 0 to 45; UpdateScheduledTime turns any value that is not a multiple
            // of 15 into 0.
            MaximumMinute = 45;
            MinimumMinute = 0;
            MinimumHour = Is24Hours ? 0 : 1;
            MaximumHour = Is24Hours ? 23 : 12;
        }

        private void UpdateScheduledDayList()
        {
            // ScheduleType.None matches no case, which leaves the list and day as they were.
            switch (Schedule.Type)
            {
                case ScheduleType.Monthly:
                    ScheduledDayList = scheduledDayOfMonth;
                    ScheduledDay = 1;
                    break;
                case ScheduleType.Weekly:
                    ScheduledDayList = scheduledDayOfWeek;
                    ScheduledDay = 1;
                    break;
                case ScheduleType.AtEvery2Weeks:
                    ScheduledDayList = null;
                    ScheduledDay = 0;
                    break;
            }
        }

        private void UpdateScheduledTime(int newHour, int newMinute)
        {
            // For example, 20 becomes 0 and 30 stays 30.
            if (newMinute % 15 != 0 || newMinute < 0 || newMinute > 59)
            {
                newMinute = 0;
            }

            // An hour outside 0 to 23 falls back to the hour already stored.
            if (newHour < 0 || newHour > 23)
            {
                newHour = Schedule.Time.Hour;
            }

            // On a 12 hour clock, PM adds 12 to hours 1 to 11, and 12 AM becomes 0: 12 with IsPm
            // false gives 00:00.
            if (!Is24Hours)
            {
                if (IsPm && newHour < 12)
                {
                    newHour += 12;
                }
                if (!IsPm && newHour == 12)
                {
                    newHour = 0;
                }
            }

            // Keeps the date part, replaces the hour and minute, and sets the seconds to zero.
            Schedule.Time = new DateTime(Schedule.Time.Year, Schedule.Time.Month, Schedule.Time.Day, newHour, newMinute, 0);
        }

        private int GetAmPmHour(int newHour)
        {
            // Formats the hour with HH or hh on a fixed date and parses it back: on a 12 hour
            // clock, 15 gives 3 and 0 gives 12.
            return Int32.Parse(new DateTime(2012, 1, 10, newHour, 0, 0).ToString(Is24Hours ? "HH" : "hh", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private void ValidateSchedule(object o)
        {
            UILoger.Log("System FrequencyViewModel : Validate Schedule");
            // When scheduling is off, the type saved is None.
            Schedule.Type = IsScheduled ? ScheduleType : ScheduleType.None;
            SchedulerManagement.SaveSchedulerInfo(Schedule);

            // The pulse data gets the type and the next run date counted from now, and is saved
            // before the pipe message is sent.
            PulseXmlManager.GetInstance().PulseInfo.NextFsbType = (long)Schedule.Type;
            PulseXmlManager.GetInstance().PulseInfo.NextFsb = SchedulerManagement.GetNextDate(Schedule, DateTime.Now);
            PulseXmlManager.GetInstance().SavePulseInfo();
            PipeClient.sendMsg(WCFComm.ToasterMessageEnum.MSG_ACTION_MODIF_PROFIL.ToString());

            GoToSystemBackupMain();
        }

        private void CancelSchedule(object o)
        {
            GoToSystemBackupMain();
        }

        private static void GoToSystemBackupMain()
        {
            var mainView = new SystemBackupMainView();
            mainView.VM = new SystemBackupMainViewModel();
            ViewBase.ChangeSubView(mainView, true);
        }

        #endregion

        #region Attributes
        private static Dictionary<ScheduleType, string> scheduleTypeList;
        private static Dictionary<int, string> scheduledDayOfWeek;
        private static Dictionary<int, string> scheduledDayOfMonth;

        private SchedulerInfo schedule;
        private int hour;
        private bool isScheduled;
        private bool isPm;
        private Dictionary<int, string> scheduledDayList;
        #endregion
    }
}
