/*
 * Edits the cloud backup schedule held in a profile's SchedulerInfo and saves it back. The
 * constructor first builds the shared static label dictionaries and sets the hour and minute
 * ranges for the clock format. It then loads the profile, so the Schedule object exists before the
 * setters have anything to write into; while Schedule is null, the setters leave any schedule
 * untouched. Type, day and time setters write straight into that object, with the shown hour and
 * AM/PM turned into a 24-hour time by UpdateScheduledTime. The validate command saves the
 * schedule, updates pulse data, messages the toaster over the pipe and switches the sub view,
 * while cancel switches back without saving.
 */
namespace WeldeVia.Implementation.Backup.CloudBackup.Schedule
{
    using STCommonData.GenericPatterns;
    using STUICore.Backup;
    using STUICore.Backup.Cloud;
    using STUICore.Backup.Common;
    using STUICore.Backup.DataBackup;
    using STUICore.Core;
    using STUICore.Logging;
    using STUICore.Pipe;
    using STUICore.Pulse;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews.Backup.CloudBackup;
    using STUIViews.Backup.CloudBackup.Schedule;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Globalization;
    using global::System.Windows.Input;
    using TranslateFrmk;

    public class CloudBackupFrequencyViewModel : ViewModelBase
    {
        #region Attributes
        /// <summary>
        /// Static, so it is built once and shared by every instance; maps each selectable schedule
        /// type to its translated label.
        /// </summary>
        private static Dictionary<ScheduleType, String> scheduleTypeList;

        /// <summary>
        /// Weekday labels keyed 1 to 7 and month-day labels keyed 1 to 28; ScheduledDayList points
        /// at one of these depending on the schedule type.
        /// </summary>
        private static Dictionary<Int32, String> scheduledDayOfWeek;
        private static Dictionary<Int32, String> scheduledDayOfMonth;

        /// <summary>
        /// The SchedulerInfo taken from the loaded cloud profile; type, day and time edits are
        /// written directly into it, and it stays null if no profile or scheduler info was found.
        /// </summary>
        private SchedulerInfo schedule;
        /// <summary>
        /// Hour as shown to the user, 0–23 in 24-hour mode and 1–12 otherwise; the 24-hour value
        /// lives only in Schedule.Time.
        /// </summary>
        private Int32 hour;
        /// <summary>
        /// The type in Schedule keeps its chosen value while this is false; ValidateSchedule only
        /// turns it into None at save time.
        /// </summary>
        private bool isScheduled;

        private Int64 maximumHour;
        private Int64 minimumHour;

        private Int64 maximumMinute;
        private Int64 minimumMinute;

        /// <summary>
        /// Only meaningful in 12-hour mode, where it decides whether UpdateScheduledTime adds 12 to
        /// the shown hour.
        /// </summary>
        private bool isPm;

        /// <summary>
        /// Either one of the static day dictionaries or null for daily schedules, as chosen by
        /// UpdateScheduledDayList.
        /// </summary>
        private Dictionary<Int32, String> scheduledDayList;
        #endregion

        #region Constructors
        public CloudBackupFrequencyViewModel()
        {
            // Both can-execute callbacks return true, so both commands stay enabled whatever the
            // state.
            ValidateScheduleCommand = new DelegateCommand<Object>(ValidateSchedule, OnCanValidateSchedule);
            CancelScheduleCommand = new DelegateCommand<Object>(CancelSchedule, OnCanCancelSchedule);

            // Order matters: the ranges depend on Is24Hours, and the day dictionaries must exist
            // before RetrieveSchedulerInfos calls UpdateScheduledDayList, which assigns one of
            // them.
            InitFrequencyList();
            InitTimeRange();
            RetrieveSchedulerInfos();
        }
        #endregion

        #region Properties

        public String CustomTitle
        {
            get
            {
                return GenericTranslateManager.Instance.getValueByKey("IDS_BACK_075");
            }
        }

        public String CustomSubTitle
        {
            get
            {
                return GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_080");
            }
        }

        public String CustomNotes
        {
            get
            {
                return GenericTranslateManager.Instance.getValueByKey("IDS_OCDP_081");
            }
        }

        public SchedulerInfo Schedule
        {
            get
            {
                return this.schedule;
            }

            set
            {
                this.schedule = value;
                OnPropertyChanged("Schedule");
            }
        }

        public Int32 Hour
        {
            get
            {
                return hour;
            }

            set
            {
                // The field keeps the shown hour; UpdateScheduledTime combines it with the stored
                // minute and IsPm to build the 24-hour time.
                hour = value;

                // Only update structure for hours, minute will be update with getter/setter
                UpdateScheduledTime(value, Minute);

                OnPropertyChanged("Hour");
            }
        }

        public Int32 Minute
        {
            get
            {
                // No backing field: the minute is read back from Schedule.Time, so it reflects any
                // rounding UpdateScheduledTime applied, and it is 0 when there is no schedule.
                return this.Schedule != null ? this.Schedule.Time.Minute : 0;
            }

            set
            {
                // Only update structure for minutes
                UpdateScheduledTime(this.Hour, value);

                OnPropertyChanged("Minute");
            }
        }

        public Boolean IsScheduled
        {
            get
            {
                return this.isScheduled;
            }

            set
            {
                this.isScheduled = value;

                // Force init in case of scheduling without having configuring previously
                if (value && this.Schedule != null && this.Schedule.Type == ScheduleType.None)
                {
                    // The Weekly setter also switches the day list to weekdays and resets the day
                    // to 1.
                    this.ScheduleType = ScheduleType.Weekly;
                }

                OnPropertyChanged("IsScheduled");
            }
        }

        public Int64 MaximumHour
        {
            get
            {
                return this.maximumHour;
            }

            set
            {
                this.maximumHour = value;
                OnPropertyChanged("MaximumHour");
            }
        }

        public Int64 MinimumHour
        {
            get
            {
                return this.minimumHour;
            }

            set
            {
                this.minimumHour = value;
                OnPropertyChanged("MinimumHour");
            }
        }

        public Int64 MaximumMinute
        {
            get
            {
                return this.maximumMinute;
            }

            set
            {
                this.maximumMinute = value;
                OnPropertyChanged("MaximumMinute");
            }
        }

        public Int64 MinimumMinute
        {
            get
            {
                return this.minimumMinute;
            }

            set
            {
                this.minimumMinute = value;
                OnPropertyChanged("MinimumMinute");
            }
        }

        public Boolean Is24Hours
        {
            get
            {
                // Asked of the environment on every read rather than cached.
                return EnvironmentHelper.Is24Hours();
            }
        }

        public Boolean IsPm
        {
            get
            {
                return this.isPm;
            }

            set
            {
                // Re-applying the shown hour moves the stored time by twelve hours, e.g. shown
                // hour 3 becomes 15 when set to PM and 3 again when cleared.
                this.isPm = value;

                // Only update structure for hours, minute will be update with getter/setter
                UpdateScheduledTime(this.Hour, Minute);

                OnPropertyChanged("IsPm");
            }
        }

        public Dictionary<ScheduleType, String> ScheduleTypeList
        {
            get
            {
                // Backed by the static dictionary, so the setter replaces the list for every
                // instance.
                return scheduleTypeList;
            }

            set
            {
                scheduleTypeList = value;
                OnPropertyChanged("ScheduleTypeList");
            }
        }

        public Dictionary<Int32, String> ScheduledDayList
        {
            get
            {
                return this.scheduledDayList;
            }

            set
            {
                this.scheduledDayList = value;
                OnPropertyChanged("ScheduledDayList");
            }
        }

        public ScheduleType ScheduleType
        {
            get
            {
                if (this.Schedule != null)
                {
                    return this.Schedule.Type;
                }

                return ScheduleType.None;
            }

            set
            {
                if (this.Schedule != null)
                {
                    this.Schedule.Type = value;
                }

                OnPropertyChanged("ScheduleType");

                // Changing the type resets ScheduledDay to 1 for weekly or monthly and to 0 for
                // daily, so a day must be set after the type; for None the list and day are left
                // as they were.
                UpdateScheduledDayList();
            }
        }

        public Int32 ScheduledDay
        {
            get
            {
                if (this.Schedule != null)
                {
                    return this.Schedule.Day;
                }

                // Without a schedule the day reads as 1, the first key of both day lists.
                return 1;
            }

            set
            {
                if (this.Schedule != null)
                {
                    this.Schedule.Day = value;
                }

                OnPropertyChanged("ScheduledDay");
            }
        }

        public ICommand ValidateScheduleCommand { get; private set; }
        public ICommand CancelScheduleCommand { get; private set; }
        #endregion

        #region Methods
        private static void InitFrequencyList()
        {
            // The current culture's number format is switched to native digit shapes before the
            // month-day labels below are formatted with it.
            CultureInfo culture = CultureInfo.CurrentCulture;
            culture.NumberFormat.DigitSubstitution = DigitShapes.NativeNational;

            // Each dictionary is built only while still null, so labels keep the language that was
            // active when the first instance was constructed.
            if (scheduleTypeList == null)
            {
                scheduleTypeList = new Dictionary<ScheduleType, String>()
                {
                    { 
                        ScheduleType.Daily, 
                        GenericTranslateManager.Instance.getValueByKey("IDS_BACK_061") 
                    },
                    {
                        ScheduleType.Weekly,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BACK_060")
                    },
                    {
                        ScheduleType.Monthly,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BACK_062")
                    }
                };
            }

            if (scheduledDayOfWeek == null)
            {
                scheduledDayOfWeek = new Dictionary<Int32, String>()
                {
                    { 
                        1, 
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_084") 
                    },
                    {
                        2,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_085")
                    },
                    {
                        3,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_086")
                    },
                    {
                        4,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_087")
                    },
                    {
                        5,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_088")
                    },
                    {
                        6,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_089")
                    },
                    {
                        7,
                        GenericTranslateManager.Instance.getValueByKey("IDS_BKP_090")
                    }
                };
            }

            if (scheduledDayOfMonth == null)
            {
                scheduledDayOfMonth = new Dictionary<Int32, String>();

                // The loop stops before 29, giving keys 1 to 28, days that exist in every month.
                for (Int32 i = 1; i < 29; i++)
                {
                    scheduledDayOfMonth.Add(i, i.ToString(culture));
                }
            }
        }

        private void InitTimeRange()
        {
            // Minutes range from 0 to 55, while UpdateScheduledTime keeps only multiples of 15.
            MaximumMinute = 55;
            MinimumMinute = 0;

            if (Is24Hours)
            {
                MinimumHour = 0;
                MaximumHour = 23;
            }
            else
            {
                // The shown hour is never 0 in 12-hour mode because GetAmPmHour formats midnight
                // as 12.
                MinimumHour = 1;
                MaximumHour = 12;
            }
        }

        public void RetrieveSchedulerInfos()
        {
            CloudProfileInfo tmpInfo = CloudProfileManagement.LoadProfileInfo();
            // Without a profile or scheduler info, Schedule stays null, so the editing setters
            // change nothing and ValidateSchedule shows the error box.
            if (tmpInfo == null || tmpInfo.SchedulerInfo == null)
            {
                return;
            }

            this.Schedule = tmpInfo.SchedulerInfo;

            // Manage type
            this.IsScheduled = this.Schedule.Type != ScheduleType.None;

            // Update scheduled day list according to schedule type
            // Day must be update after list according schedule
            int tmpDay = this.Schedule.Day;
            // The day is saved first because this call overwrites Schedule.Day with 1 or 0; a
            // stored monthly day 15 would otherwise come back as 1.
            UpdateScheduledDayList();

            this.ScheduledDay = tmpDay;

            // Manage time
            Boolean isPm = this.Schedule.Time.Hour > 11;
            // isPm must come from the 24-hour value before Hour is set, because the Hour setter
            // rewrites Schedule.Time. In 12-hour mode a stored 15:30 gives Hour 3, and with IsPm
            // still false the setter briefly stores 03:30 until IsPm below restores 15:30.
            // Midnight formats as 12 and is stored as 0. A stored minute that is not a multiple of
            // 15 is rewritten as 0 at this point.
            this.Hour = this.GetAmPmHour(this.Schedule.Time.Hour);

            // When 12Hours and PM, change structure
            if (!this.Is24Hours && isPm)
            {
                // For noon, Hour 12 was stored as 0 while IsPm was false; with IsPm true it stays
                // 12, since only hours below 12 get 12 added.
                this.IsPm = true;
            }
        }

        private void UpdateScheduledDayList()
        {
            if (this.Schedule == null)
            {
                return;
            }

            // A None type falls to the default case and changes nothing.
            switch (this.Schedule.Type)
            {
                case ScheduleType.Weekly:
                    this.ScheduledDayList = scheduledDayOfWeek;
                    this.ScheduledDay = 1;

                    break;
                case ScheduleType.Monthly:
                    this.ScheduledDayList = scheduledDayOfMonth;
                    this.ScheduledDay = 1;

                    break;
                case ScheduleType.Daily:
                    // Daily schedules have no day choice, so the list is cleared and the day set
                    // to 0.
                    this.ScheduledDayList = null;
                    this.ScheduledDay = 0;
                    break;
                default:
                    break;
            }
        }

        private void UpdateScheduledTime(Int32 newHour, Int32 newMinute)
        {
            if (this.Schedule == null)
            {
                return;
            }

            // Avoid bad values
            if (newMinute % 15 != 0)
            {
                // A minute that is not a multiple of 15 becomes 0, e.g. 20 gives 0 while 45 stays
                // 45.
                newMinute = 0;
            }

            // 60 passes the multiple-of-15 test, so it is folded to 0 here instead of falling back
            // to the stored minute.
            if (newMinute == 60)
            {
                newMinute = 0;
            }

            // Only multiples of 15 outside 0–59, such as -15 or 75, still reach this test, since
            // the C# remainder of -15 by 15 is 0; they keep the stored minute.
            if (newMinute < 0 || newMinute > 59)
            {
                DateTime currenttmpDateTime = this.Schedule.Time;
                newMinute = currenttmpDateTime.Minute;
            }

            // An out-of-range hour keeps the stored 24-hour hour, so the DateTime constructor
            // below gets a valid value.
            if (newHour < 0 || newHour > 23)
            {
                DateTime currenttmpDateTime = this.Schedule.Time;
                newHour = currenttmpDateTime.Hour;
            }

            // Manage for 12H/AM/PM
            if (!this.Is24Hours)
            {
                // PM adds 12 to hours 1–11, e.g. 3 becomes 15, while 12 PM stays 12; AM turns 12
                // into 0.
                if (this.IsPm && newHour < 12)
                {
                    newHour += 12;
                }

                if (!this.IsPm && newHour == 12)
                {
                    newHour = 0;
                }
            }

            // Keeps the stored date and resets seconds to zero, so only the hour and minute
            // change.
            this.Schedule.Time = new DateTime(this.Schedule.Time.Year, this.Schedule.Time.Month, this.Schedule.Time.Day, newHour, newMinute, 0);
        }

        private Int32 GetAmPmHour(Int32 newHour)
        {
            // The fixed date only carries the hour for formatting; the DateTime constructor throws
            // for an hour outside 0–23.
            return GetAmPmHour(new DateTime(2012, 01, 10, newHour, 0, 0));
        }

        private Int32 GetAmPmHour(DateTime time)
        {
            // "HH" yields 00–23 and "hh" 01–12, so in 12-hour mode 0 becomes 12 and 15 becomes 3;
            // Int32.Parse drops the leading zero of strings like "03".
            String format = this.Is24Hours ? "HH" : "hh";

            return Int32.Parse(time.ToString(format));
        }

        private void ValidateSchedule(Object o)
        {
            UILoger.Log("FrequencyViewModel : Validate Schedule");

            Boolean showMsgBox = true;

            // A fresh profile is loaded and only its SchedulerInfo is replaced, so the other
            // profile fields come from the stored copy.
            CloudProfileInfo profile = CloudProfileManagement.LoadProfileInfo();

            if (this.Schedule != null && profile != null)
            {
                // When scheduling is off the type becomes None, and the ScheduleType reads below
                // return this new value.
                this.Schedule.Type = this.IsScheduled ? this.ScheduleType : ScheduleType.None;

                profile.SchedulerInfo = this.Schedule;

                UILoger.Log("FrequencyViewModel : Before saving profile info");
                if (CloudProfileManagement.SaveProfileInfo(profile))
                {
                    // The pulse info records the type as its integer value, and the next run time
                    // comes from SchedulerInfo.Next or is cleared when no schedule is active.
                    PulseXmlManager.GetInstance().PulseInfo.NextCloudType = (Int32)this.ScheduleType;

                    if (this.ScheduleType == ScheduleType.None)
                    {
                        PulseXmlManager.GetInstance().PulseInfo.NextCloud = null;
                    }
                    else
                    {
                        PulseXmlManager.GetInstance().PulseInfo.NextCloud = profile.SchedulerInfo.Next;
                    }

                    PulseXmlManager.GetInstance().SavePulseInfo();

                    UILoger.Log("FrequencyViewModel : Change view and send msg to toaster");
                    // Sent only after both the profile and the pulse info have been saved.
                    PipeClient.sendMsg(WCFComm.ToasterMessageEnum.api_ToasterNewSchedulerInfoForActivatedProfile.ToString());

                    // This is the only success path: a null schedule, a missing profile or a
                    // failed save leaves showMsgBox true.
                    showMsgBox = false;
                    UILoger.Log("FrequencyViewModel : End work !! ");

                    CloudBackupScheduleMainView view = new CloudBackupScheduleMainView();
                    view.VM = new CloudBackupScheduleMainViewModel();

                    ViewBase.ChangeSubView(view, true);
                }
            }

            if (showMsgBox)
            {
                // The box's callback, GoToHomePage, leads to the main cloud backup view rather
                // than back to the schedule view.
                ViewModelFactory.ShowMessageBox(GenericTranslateManager.Instance.getValueByKey("IDS_ERR_039"), STUIMvvmCommon.Service.MessageBoxButton.OK, GoToHomePage);
            }
        }

        private Boolean GoToHomePage(STUIMvvmCommon.Service.MessageBoxResult messageBoxResult)
        {
            // The pressed button is ignored; the callback always navigates and returns true.
            CloudBackupMainView view = new CloudBackupMainView();
            view.VM = new CloudBackupMainViewModel();

            ViewBase.ChangeSubView(view, true);

            return true;
        }

        private static bool OnCanValidateSchedule(object o)
        {
            return true;
        }

        private void CancelSchedule(Object o)
        {
            // Returns to the schedule view without saving the profile, so edits made to Schedule
            // are not written to storage here.
            CloudBackupScheduleMainView view = new CloudBackupScheduleMainView();
            view.VM = new CloudBackupScheduleMainViewModel();

            ViewBase.ChangeSubView(view, true);
        }

        private static bool OnCanCancelSchedule(object o)
        {
            return true;
        }
        #endregion
    }
}
