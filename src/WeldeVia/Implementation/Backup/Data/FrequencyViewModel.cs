/*
 * Backs the screen that edits the backup schedule. It loads the stored profile's SchedulerInfo and
 * exposes its frequency, day and time as bindable properties. When the validate command runs, it
 * writes the schedule back. Construction builds the shared label dictionaries, sets hour and
 * minute bounds for the current 12- or 24-hour clock, then reads the stored schedule. Hour, Minute
 * and IsPm all pass through UpdateScheduledTime, and ScheduleType swaps the day list through
 * UpdateScheduledDayList. Validating saves the profile, mirrors type and next run into the pulse
 * info, returns to the main data backup view and sends a pipe message; cancelling only returns to
 * that view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using STUICore.Backup.Common;
using STUICore.Backup.DataBackup;
using STUICore.Logging;
using STUICore.Pipe;
using STUICore.Pulse;
using STUIMvvmCommon.Service;
using STUIMvvmCommon.ViewModel;
using STUIViews.Backup.DataBackup;
using TranslateFrmk;
using STUICore.Core;

namespace WeldeVia.Implementation.Backup.Data
{
    public class FrequencyViewModel : ViewModelBase
    {
        #region Ctor

        /// <summary>
        /// The static dictionaries must exist before RetrieveSchedulerInfos runs, because
        /// UpdateScheduledDayList hands them to the view; called in the other order, the first day
        /// list shown would be null.
        /// </summary>
        public FrequencyViewModel()
        {
            // Both can-execute callbacks return true, so the buttons are never disabled.
            ValidateScheduleCommand = new DelegateCommand<object>(ValidateSchedule, OnCanValidateSchedule);
            CancelScheduleCommand = new DelegateCommand<object>(CancelSchedule, OnCanCancelSchedule);

            InitFrequencyList();
            InitTimeRange();

            RetrieveSchedulerInfos();
        }
        #endregion

        #region Translate
        /// <summary>
        /// Each getter looks its key up on every read rather than caching the text.
        /// </summary>
        public string CustomTitle
        {
            get { return GenericTranslateManager.Instance.getValueByKey("IDS_BACK_075"); }
        }
        public string CustomSubTitle
        {
            get { return GenericTranslateManager.Instance.getValueByKey("IDS_BACK_076"); }
        }
        public string CustomNotes
        {
            get { return GenericTranslateManager.Instance.getValueByKey("IDS_BACK_077"); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setters below modify this object in place; nothing reaches the profile until
        /// ValidateSchedule saves it.
        /// </summary>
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
        /// The displayed hour lives in its own field, while the real value lives in Schedule.Time.
        /// The setter rebuilds the time only when the displayed value changes, so assigning the
        /// same hour again does not re-coerce the minutes.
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

        /// <summary>
        /// This property has no field: the getter reads Schedule.Time, so it reports the coerced
        /// value. For example, setting 20 reads back as 0.
        /// </summary>
        public int Minute
        {
            get { return Schedule != null ? Schedule.Time.Minute : 0; }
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
                    // Turning scheduling on with no frequency picks Weekly through the
                    // ScheduleType setter, which also loads the weekday list and resets the day to
                    // 1.
                    if (value == true && Schedule != null && Schedule.Type == ScheduleType.None)
                    {
                        ScheduleType = ScheduleType.Weekly;
                    }
                    OnPropertyChanged("IsScheduled");
                }
            }
        }
        public long MaximumHour
        {
            get { return maximumHour; }
            set
            {
                maximumHour = value;
                OnPropertyChanged("MaximumHour");
            }
        }
        public long MinimumHour
        {
            get { return minimumHour; }
            set
            {
                if (minimumHour != value)
                {
                    minimumHour = value;
                    OnPropertyChanged("MinimumHour");
                }
            }
        }
        public long MaximumMinute
        {
            get { return maximumMinute; }
            set
            {
                if (maximumMinute != value)
                {
                    maximumMinute = value;
                    OnPropertyChanged("MaximumMinute");
                }
            }
        }
        public long MinimumMinute
        {
            get { return minimumMinute; }
            set
            {
                if (minimumMinute != value)
                {
                    minimumMinute = value;
                    OnPropertyChanged("MinimumMinute");
                }
            }
        }

        /// <summary>
        /// Queried on every read, not cached; InitTimeRange, UpdateScheduledTime and GetAmPmHour
        /// all branch on it.
        /// </summary>
        public bool Is24Hours { get { return EnvironmentHelper.Is24Hours(); } }
        
        /// <summary>
        /// Toggling this rebuilds Schedule.Time from the displayed hour. In 12-hour mode, Hour 3
        /// with IsPm true gives 15:00, and false gives 03:00; in 24-hour mode the flag has no
        /// effect on the time.
        /// </summary>
        public bool IsPm
        {
            get { return isPm; }
            set
            {
                isPm = value;
                UpdateScheduledTime(Hour, Minute);
                OnPropertyChanged("IsPm");
            }
        }

        public Dictionary<ScheduleType, string> ScheduleTypeList
        {
            get { return scheduleTypeList; }
            set
            {
                scheduleTypeList = value;
                OnPropertyChanged("ScheduleTypeList");
            }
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
        /// <summary>
        /// The setter always calls UpdateScheduledDayList, which resets ScheduledDay, so changing
        /// frequency discards the chosen day. With no Schedule, the getter reports None and the
        /// setter only raises notifications.
        /// </summary>
        public ScheduleType ScheduleType
        {
            get
            {
                if (Schedule != null)
                    return Schedule.Type;
                return ScheduleType.None;
            }
            set
            {
                if (Schedule != null)
                {
                    Schedule.Type = value;
                }
                OnPropertyChanged("ScheduleType");
                UpdateScheduledDayList();
            }
        }
        /// <summary>
        /// The number's meaning depends on the type: a weekday key 1-7, a day of month 1-28, or 0
        /// for the two-week type. It falls back to 1 when there is no Schedule.
        /// </summary>
        public int ScheduledDay
        {
            get
            {
                if (Schedule != null)
                {
                    return Schedule.Day;
                }

                return 1;
            }
            set
            {
                if (Schedule != null)
                {
                    Schedule.Day = value;
                }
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
            ProfileInfo profileInformations = ProfileManagement.LoadProfileInfo();
            // With no stored profile or scheduler info, every property keeps its default.
            if (profileInformations == null || profileInformations.SchedulerInfo == null)
            {
                return;
            }

            Schedule = profileInformations.SchedulerInfo;
            // Whenever this evaluates to true the type is already not None, so the IsScheduled
            // setter leaves the stored type alone.
            IsScheduled = Schedule.Type != ScheduleType.None;

            // UpdateScheduledDayList resets the day to 1 or 0, so the stored day is kept aside and
            // restored afterwards.
            int day = Schedule.Day;
            UpdateScheduledDayList();
            ScheduledDay = day;

            bool _tmpPm;
            DateTime _tmpTime = Schedule.Time;
            // Hours 12-23 count as afternoon.
            _tmpPm = (_tmpTime.Hour > 11);

            // In 12-hour mode, setting Hour before IsPm briefly writes a morning time, and setting
            // IsPm afterwards restores it. For example, 15:30 gives Hour 3, which rewrites the
            // time to 03:30; IsPm true then makes it 15:30 again. When this setter runs, stored
            // minutes that are not a multiple of 15 become 0.
            Hour = GetAmPmHour(Schedule.Time.Hour);
            if (Is24Hours == false)
            {
                if (_tmpPm)
                {
                    IsPm = true;
                }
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

        /// <summary>
        /// Each static list is built only while null, so later instances reuse the labels
        /// translated the first time.
        /// </summary>
        private static void InitFrequencyList()
        {
            CultureInfo culCur = CultureInfo.CurrentCulture;
            culCur.NumberFormat.DigitSubstitution = DigitShapes.NativeNational;

            if (scheduleTypeList == null)
            {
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
                // The loop stops before 29, so only days 1 to 28 are offered.
                for (int i = 1; i < 29; i++)
                {
                    string val = i.ToString(culCur);
                    scheduledDayOfMonth.Add(i,val);
                }
            }
        }

        //Init the range for 24h/12h
        private void InitTimeRange()
        {
            // The bound is 55, but UpdateScheduledTime turns any minute that is not a multiple of
            // 15 into 0, so only 0, 15, 30 and 45 survive.
            MaximumMinute = 55;
            MinimumMinute = 0;
            if (Is24Hours)
            {
                MinimumHour = 0;
                MaximumHour = 23;
            }
            else
            {
                // These bounds match the 1-12 values that GetAmPmHour produces with the hh format.
                MinimumHour = 1;
                MaximumHour = 12;
            }
        }

        /// <summary>
        /// Runs after every type change. The two-week type gets no list and day 0, while None
        /// leaves both the list and the day unchanged.
        /// </summary>
        private void UpdateScheduledDayList()
        {
            if (Schedule == null)
            {
                return;
            }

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
                default:
                    return;
            }
        }

        /// <summary>
        /// Coerces the requested hour and minute, then rebuilds Schedule.Time on its existing date
        /// with zero seconds.
        /// </summary>
        private void UpdateScheduledTime(int newHour, int newMinute)
        {
            if (Schedule == null)
            {
                return;
            }

            // Rounding is not to the nearest step: 50 becomes 0, not 45.
            if (newMinute % 15 != 0)
            {
                newMinute = 0;
            }

            //if minute = 60, modify to be min
            if (newMinute == 60)
            {
                newMinute = 0;
            }

            // Only multiples of 15 reach this check, so values such as -15 or 75 keep the current
            // minute instead.
            if (newMinute < 0 || newMinute > 59)
            {
                var tmp = Schedule.Time;
                newMinute = tmp.Minute;
            }
            // An hour outside 0-23 keeps the current hour.
            if (newHour < 0 || newHour > 23)
            {
                var tmp = Schedule.Time;
                newHour = tmp.Hour;
            }

            // Converts the 12-hour display back to 24 hours: 3 PM gives 15, 12 AM gives 0, and 12
            // PM stays 12.
            if (Is24Hours == false)
            {
                if (IsPm && newHour < 12)
                {
                    newHour += 12;
                }
                if (IsPm == false && newHour == 12)
                {
                    newHour = 0;
                }
            }

            // Year, month and day are carried over, so only the time of day changes.
            Schedule.Time = new DateTime(Schedule.Time.Year, Schedule.Time.Month, Schedule.Time.Day, newHour, newMinute, 0);
        }

        private int GetAmPmHour(int newHour)
        {
            // The DateTime exists only so its hour can be formatted; its date part does not affect
            // the result.
            return GetAmPmHour(new DateTime(2012, 1, 10, newHour, 0, 0));
        }

        private int GetAmPmHour(DateTime time)
        {
            string hourFormat = "hh";
            if (Is24Hours == true)
            {
                hourFormat = "HH";
            }
            // The hh format yields 01-12 (both 0 and 12 give 12, and 15 gives 03), while HH yields
            // 00-23. Parsing drops the leading zero.
            return Int32.Parse(time.ToString(hourFormat));
        }

        private void ValidateSchedule(object o)
        {
            UILoger.Log("FrequencyViewModel : Validate Schedule");
            // This stays true unless the profile loads, a schedule exists and SaveProfileInfo
            // succeeds.
            bool hasError = true;
            // The profile is loaded afresh, and only its SchedulerInfo is replaced before saving.
            ProfileInfo profileInformations = ProfileManagement.LoadProfileInfo();
            if (Schedule != null && profileInformations != null)
            {
                // With scheduling unchecked, the schedule object itself is set to type None before
                // it is saved.
                Schedule.Type = IsScheduled ? ScheduleType : ScheduleType.None;
                profileInformations.SchedulerInfo = Schedule;

                UILoger.Log("FrequencyViewModel : Before saving profile info");

                if (ProfileManagement.SaveProfileInfo(profileInformations))
                {
                    // Pulse info is updated only after the profile save succeeds, and NextFfb is
                    // cleared when the type is None.
                    PulseXmlManager.GetInstance().PulseInfo.NextFfbType = (long)profileInformations.SchedulerInfo.Type;
                    if(profileInformations.SchedulerInfo.Type != ScheduleType.None)
                        PulseXmlManager.GetInstance().PulseInfo.NextFfb = profileInformations.SchedulerInfo.Next;
                    else
                        PulseXmlManager.GetInstance().PulseInfo.NextFfb = null;
                    
                    PulseXmlManager.GetInstance().SavePulseInfo();

                    UILoger.Log("FrequencyViewModel : Change view and send msg to toaster");

                    DataBackupMainView mainView = new DataBackupMainView();
                    mainView.VM = new DataBackupMainViewModel();
                    DataBackupMainView.ChangeSubView(mainView, true);
                    PipeClient.sendMsg(WCFComm.ToasterMessageEnum.MSG_ACTION_MODIF_PROFIL.ToString());
                    
                    hasError = false;

                    UILoger.Log("FrequencyViewModel : End work !! ");            
                }
            }

            if (hasError)
            {
                // Even on failure, the message box callback returns to the main view through
                // GoToHomePage.
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_039"), MessageBoxButton.Ok, GoToHomePage);
            }
        }

        /// <summary>
        /// The callback ignores which button was pressed and always returns true.
        /// </summary>
        private bool GoToHomePage(MessageBoxResult messageBoxResult)
        {
            DataBackupMainView mainView = new DataBackupMainView();
            mainView.VM = new DataBackupMainViewModel();
            DataBackupMainView.ChangeSubView(mainView, true);
            return true;
        }
        /// <summary>
        /// No save is made here, so edits already applied to Schedule are not written to the
        /// profile.
        /// </summary>
        private void CancelSchedule(object o)
        {
            DataBackupMainView mainView = new DataBackupMainView();
           
            mainView.VM = new DataBackupMainViewModel();
            DataBackupMainView.ChangeSubView(mainView, true);
        }

        #endregion

        #region Attributes
        /// <summary>
        /// These are static, so all instances share them, and InitFrequencyList fills each one
        /// once.
        /// </summary>
        private static Dictionary<ScheduleType, string> scheduleTypeList;
        private static Dictionary<int, string> scheduledDayOfWeek;
        private static Dictionary<int, string> scheduledDayOfMonth;

        private SchedulerInfo schedule;
        /// <summary>
        /// The displayed hour, kept apart from Schedule.Time; see Hour.
        /// </summary>
        private int hour;
        private bool isScheduled;
        private long maximumHour, minimumHour;
        private long maximumMinute, minimumMinute;
        private bool isPm;
        /// <summary>
        /// Refers to one of the shared static dictionaries or to null, so changing its contents
        /// would change the shared list.
        /// </summary>
        Dictionary<int, string> scheduledDayList;
        #endregion
    }
}
