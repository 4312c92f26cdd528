/*
 * Backs a backup-location and schedule screen with sample data. The constructor fills four sample
 * drives, fixes the time range to 24-hour mode, and builds a weekly schedule from the current
 * clock. Hour, Minute and IsPm all write through UpdateScheduledTime into Schedule.Time, so
 * Schedule must exist before any of them is touched; that is why RetrieveSchedulerInfos creates it
 * first. Changing ScheduleType swaps which static day dictionary is exposed and resets the
 * selected day to 1. Both commands leave the screen by loading a fresh backup main view into the
 * main window's placeholder.
 */
namespace WeldeVia.Simulation.Fsb
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using STUICore.Backup.Common;
    using STUICore.Backup.SystemBackup;

    using STUIMvvmCommon.ViewModel;

    using STUIViews;
    using STUIViews.Backup;
    using DbrResources;

    public class LocationViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Call order matters here: InitTimeRange must set Is24Hours before RetrieveSchedulerInfos
        /// runs, because GetAmPmHour and UpdateScheduledTime read that flag when they convert the
        /// schedule's hour. The two day dictionaries are static, so each construction replaces them
        /// with new empty ones for every instance.
        /// </summary>
        public LocationViewModel()
        {
            this.ValidateLocationCommand = new DelegateCommand<object>(ValidateLocation, OnCanValidateLocation);
            this.CancelLocationCommand = new DelegateCommand<object>(CancelLocation, OnCanCancelLocation);

            this.InitAvailableLocationsList();
            this.InitTimeRange();
            this.RetrieveSchedulerInfos();

            scheduledDayOfWeek = new Dictionary<int, string>();
            scheduledDayOfMonth = new Dictionary<int, string>();
        }

        #endregion

        

        #region Properties

        public SchedulerInfo Schedule
        {
            get
            {
                return this.schedule;
            }

            set
            {
                this.schedule = value;
                this.OnPropertyChanged("Schedule");
            }
        }

        /// <summary>
        /// Hour keeps its own backing field holding the value as shown to the user (1–12 in 12-hour
        /// mode), while Schedule.Time holds the 24-hour value. The setter pushes the new value,
        /// together with the current Minute, through UpdateScheduledTime.
        /// </summary>
        public int Hour
        {
            get
            {
                return this.hour;
            }

            set
            {
                this.hour = value;
                this.UpdateScheduledTime(value, this.Minute);
                this.OnPropertyChanged("Hour");
            }
        }

        /// <summary>
        /// Minute has no backing field: the getter reads Schedule.Time directly and the setter only
        /// rewrites Schedule.Time. A null Schedule therefore makes both the getter and the setter
        /// throw.
        /// </summary>
        public int Minute
        {
            get
            {
                return this.Schedule.Time.Minute;
            }

            set
            {
                this.UpdateScheduledTime(this.Hour, value);
                this.OnPropertyChanged("Minute");
            }
        }

        public bool IsScheduled
        {
            get
            {
                return this.isScheduled;
            }

            set
            {
                // Turning scheduling on while the type is none picks weekly; through the
                // ScheduleType setter this also swaps in the weekly day list and resets the day to
                // 1. Turning scheduling off leaves the type as it was.
                this.isScheduled = value;

                if (value && this.Schedule.Type == ScheduleType.none)
                {
                    this.ScheduleType = ScheduleType.weekly;
                }

                this.OnPropertyChanged("IsScheduled");
            }
        }

        public long MaximumHour
        {
            get
            {
                return this.maximumHour;
            }

            set
            {
                this.maximumHour = value;
                this.OnPropertyChanged("MaximumHour");
            }
        }

        public long MinimumHour
        {
            get
            {
                return this.minimumHour;
            }

            set
            {
                this.minimumHour = value;
                this.OnPropertyChanged("MinimumHour");
            }
        }

        public long MaximumMinute
        {
            get
            {
                return this.maximumMinute;
            }

            set
            {
                this.maximumMinute = value;
                this.OnPropertyChanged("MaximumMinute");
            }
        }

        public long MinimumMinute
        {
            get
            {
                return this.minimumMinute;
            }

            set
            {
                this.minimumMinute = value;
                this.OnPropertyChanged("MinimumMinute");
            }
        }

        public bool Is24Hours
        {
            get
            {
                return this.is24Hours;
            }

            set
            {
                this.is24Hours = value;
                this.OnPropertyChanged("Is24Hours");
            }
        }

        public bool IsPm
        {
            get
            {
                return this.isPm;
            }

            set
            {
                this.isPm = value;
                this.UpdateScheduledTime(this.Hour, this.Minute);
                this.OnPropertyChanged("IsPm");
            }
        }

        public ObservableCollection<BkpDrvInfo> AvailableLocations
        {
            get;
            set;
        }

        public Dictionary<ScheduleType, string> ScheduleTypeList
        {
            get
            {
                return scheduleTypeList;
            }

            set
            {
                scheduleTypeList = value;
                this.OnPropertyChanged("ScheduleTypeList");
            }
        }

        public Dictionary<int, string> ScheduledDayList
        {
            get
            {
                return this.scheduledDayList;
            }

            set
            {
                this.scheduledDayList = value;
                this.OnPropertyChanged("ScheduledDayList");
            }
        }

        /// <summary>
        /// Falls back to none when no Schedule exists. The setter still raises its notification and
        /// calls UpdateScheduledDayList in that case, and that method returns early on a null
        /// Schedule.
        /// </summary>
        public ScheduleType ScheduleType
        {
            get
            {
                ScheduleType value = ScheduleType.none;
                
                if (this.Schedule != null)
                {
                    value = this.Schedule.Type;
                }

                return value;
            }

            set
            {
                if (this.Schedule != null)
                {
                    this.Schedule.Type = value;
                }

                this.OnPropertyChanged("ScheduleType");
                this.UpdateScheduledDayList();
            }
        }

        /// <summary>
        /// Returns 1 when there is no Schedule, which is the same day UpdateScheduledDayList resets
        /// to when the type becomes weekly or monthly.
        /// </summary>
        public int ScheduledDay
        {
            get
            {
                int value = 1;

                if (this.Schedule != null)
                {
                    value = this.Schedule.Day;
                }

                return value;
            }

            set
            {
                if (this.Schedule != null)
                {
                    this.Schedule.Day = value;
                }

                this.OnPropertyChanged("ScheduledDay");
            }
        }

        public ICommand ValidateLocationCommand { get; private set; }
        public ICommand CancelLocationCommand { get; private set; }

        #endregion

        #region Methods

        public void RetrieveSchedulerInfos()
        {
            // NextDouble lies in [0, 1), so the random offset adds less than one minute to the
            // current time.
            this.Schedule = new SchedulerInfo { Day = 5, Type = ScheduleType.weekly, Time = DateTime.Now.AddMinutes(new Random().NextDouble()) };

            this.IsScheduled = this.Schedule.Type != ScheduleType.none;

            // UpdateScheduledDayList overwrites Day with 1 for a weekly schedule, so the loaded
            // day (5) is cached here and written back after the call.
            int cachedDay = this.Schedule.Day;
            this.UpdateScheduledDayList();
            this.ScheduledDay = cachedDay;

            // The AM/PM decision is taken from the 24-hour value before Hour is assigned, because
            // the Hour setter rewrites Schedule.Time. Example in 12-hour mode: 15:40 gives
            // isPmTime true and GetAmPmHour returns 3. The Hour setter then briefly stores 03:40,
            // and IsPm = true reruns UpdateScheduledTime, which restores 15:40. In the 24-hour
            // mode that InitTimeRange selects, the hour passes through unchanged and IsPm stays
            // false.
            bool isPmTime = this.Schedule.Time.Hour > 11;

            this.Hour = this.GetAmPmHour(this.Schedule.Time.Hour);
            if (!this.Is24Hours)
            {
                if (isPmTime)
                {
                    this.IsPm = true;
                }
            }
        }

        #endregion

        #region Command methods

        /// <summary>
        /// Accepting copies nothing from this view model into the new screen; it loads a new
        /// BackupMainView with a new BackupMainViewModel into the main window's placeholder.
        /// </summary>
        private static void ValidateLocation(object o)
        {
            var placeHolder = MainWindow.GetInstance().Placeholder;
            var view = new BackupMainView();
            view.VM = new BackupMainViewModel();
            AnimationHelper.ChangeView(placeHolder, view, false, default(AnimationHelper.TransitionChoose));
        }

        /// <summary>
        /// Runs the same navigation as ValidateLocation, so cancelling and accepting end on the
        /// same screen.
        /// </summary>
        private static void CancelLocation(object o)
        {
            var placeHolder = MainWindow.GetInstance().Placeholder;
            var view = new BackupMainView();
            view.VM = new BackupMainViewModel();
            AnimationHelper.ChangeView(placeHolder, view, false, default(AnimationHelper.TransitionChoose));
        }

        private static bool OnCanValidateLocation(object o)
        {
            return true;
        }

        private static bool OnCanCancelLocation(object o)
        {
            return true;
        }

        #endregion

        #region Util methods

        /// <summary>
        /// Fixed sample drives, two fixed and two removable. D: is the nearly full entry, with 750
        /// free out of 20000.
        /// </summary>
        private void InitAvailableLocationsList()
        {
            this.AvailableLocations = new ObservableCollection<BkpDrvInfo>
                                          {
                                              new BkpDrvInfo { DriveLetter = "C:\\", DriveName = "Local Disk", FreeSpace = 50000, TotalSpace = 100000, Type = DriveTypeEnum.fixedType },
                                              new BkpDrvInfo { DriveLetter = "D:\\", DriveName = "Data", FreeSpace = 750, TotalSpace = 20000, Type = DriveTypeEnum.fixedType },
                                              new BkpDrvInfo { DriveLetter = "E:\\", DriveName = "My Passport", FreeSpace = 75000, TotalSpace = 100000, Type = DriveTypeEnum.removableType },
                                              new BkpDrvInfo { DriveLetter = "F:\\", DriveName = "Elements", FreeSpace = 25000, TotalSpace = 100000, Type = DriveTypeEnum.removableType },
                                          };
        }

        private void InitTimeRange()
        {
            this.MaximumMinute = 59;
            this.MinimumMinute = 0;

            // Is24Hours is forced to true just before the check, so the 0–23 hour range is the one
            // applied here.
            this.Is24Hours = true;

            if (this.Is24Hours)
            {
                this.MinimumHour = 0;
                this.MaximumHour = 23;
            }
            else
            {
                this.MinimumHour = 1;
                this.MaximumHour = 12;
            }
        }

        /// <summary>
        /// Only weekly and monthly change the exposed list; none or any other type leaves the
        /// previous list in place. Both of those cases reset ScheduledDay to 1, which is why
        /// RetrieveSchedulerInfos caches the day and restores it around this call.
        /// </summary>
        private void UpdateScheduledDayList()
        {
            if (this.Schedule == null)
            {
                return;
            }

            switch (this.Schedule.Type)
            {
                default:
                    {
                        break;
                    }

                case ScheduleType.weekly:
                    {
                        this.ScheduledDayList = scheduledDayOfWeek;
                        this.ScheduledDay = 1;
                        break;
                    }

                case ScheduleType.monthly:
                    {
                        this.ScheduledDayList = scheduledDayOfMonth;
                        this.ScheduledDay = 1;
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the new Schedule.Time from the date part of the old value, the requested hour and
        /// minute, and zero seconds. Out-of-range inputs fall back to the currently stored values
        /// instead of throwing.
        /// </summary>
        private void UpdateScheduledTime(int newHour, int newMinute)
        {
            if (newMinute < 0 || newMinute > 59)
            {
                newMinute = this.Schedule.Time.Minute;
            }

            if (newHour < 0 || newHour > 23)
            {
                newHour = this.Schedule.Time.Hour;
            }

            // In 12-hour mode the shown value is converted to 24-hour form: with IsPm, 7 becomes
            // 19 while 12 stays 12 (noon); without IsPm, 12 becomes 0 (midnight). The range check
            // above runs first, so a PM value such as 13 passes it and is kept as 13.
            if (!this.Is24Hours)
            {
                if (this.IsPm && newHour < 12)
                {
                    newHour += 12;
                }

                if (!this.IsPm && newHour == 12)
                {
                    newHour = 0;
                }
            }

            this.Schedule.Time = new DateTime(this.Schedule.Time.Year, this.Schedule.Time.Month, this.Schedule.Time.Day, newHour, newMinute, 0);
        }

        /// <summary>
        /// Only the hour of this fixed date matters; the date is built just so it can be formatted.
        /// An hour outside 0–23 makes the DateTime constructor throw.
        /// </summary>
        private int GetAmPmHour(int newHour)
        {
            return this.GetAmPmHour(new DateTime(2012, 1, 10, newHour, 0, 0));
        }

        /// <summary>
        /// HH yields 00–23 and hh yields 01–12, and int.Parse drops the leading zero. Example: hour
        /// 0 gives 0 in 24-hour mode and 12 in 12-hour mode, and hour 15 gives 15 or 3.
        /// </summary>
        private int GetAmPmHour(DateTime time)
        {
            string format = "hh";
            if (this.Is24Hours)
            {
                format = "HH";
            }

            return int.Parse(time.ToString(format));
        }

        #endregion

        /// <summary>
        /// These fields are static, so every LocationViewModel instance shares them. The
        /// ScheduleTypeList setter replaces the value for all instances but raises the change only
        /// on the instance it was called on.
        /// </summary>
        private static Dictionary<ScheduleType, string> scheduleTypeList;

        private static Dictionary<int, string> scheduledDayOfWeek;

        private static Dictionary<int, string> scheduledDayOfMonth;

        private SchedulerInfo schedule;

        private int hour;

        private bool isScheduled;

        private long maximumHour;
        private long minimumHour;
        private long maximumMinute;
        private long minimumMinute;

        private bool is24Hours;

        private bool isPm;

        private Dictionary<int, string> scheduledDayList;
    }
}
