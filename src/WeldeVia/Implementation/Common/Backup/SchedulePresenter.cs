/*
 * Turns a backup SchedulerInfo into a localized, readable line of text. RenderSchedule picks a
 * translated format string by schedule type and fills it with a weekday name, a clock time from
 * RenderHour, or a day of month from RenderDay. RenderHour builds the clock text, giving 24-hour
 * or 12-hour output according to EnvironmentHelper.Is24Hours. Every translated piece comes from
 * GenericTranslateManager by key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using STUICore.Core;
using STUICore.Backup.Common;
using TranslateFrmk;


namespace WeldeVia.Implementation.Common.Backup
{
    public static class SchedulePresenter
    {
        public static string RenderSchedule(SchedulerInfo schedulerInfo)
        {
            // A missing schedule renders the same text as ScheduleType.None.
            if (schedulerInfo == null)
            {
                return GenericTranslateManager.Instance.getValueByKey("IDS_BACK_046");
            }
            string res = string.Empty;

            // Maps SchedulerInfo.Day values 1 to 7 to translated weekday names; the table is
            // rebuilt and retranslated on every call.
            Dictionary<int, string> dayDict = new Dictionary<int, string>
            {
                {1, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_084")},
                {2, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_085")},
                {3, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_086")},
                {4, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_087")},
                {5, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_088")},
                {6, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_089")},
                {7, GenericTranslateManager.Instance.getValueByKey("IDS_BKP_090")}
            };

            string dailyFormat = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_056");
            string weeklyFormat = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_057");
            string monthlyFormat = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_058");

            switch (schedulerInfo.Type)
            {
                case ScheduleType.None:
                    res = GenericTranslateManager.Instance.getValueByKey("IDS_BACK_046");
                    break;
                // A one-time schedule, and any type not listed below, returns an empty string.
                case ScheduleType.OneTime:
                    break;
                case ScheduleType.Daily:
                    res = String.Format(dailyFormat, RenderHour(schedulerInfo.Time));
                    break;
                case ScheduleType.Weekly:
                    // A Day outside 1 to 7 leaves the weekday slot empty instead of throwing
                    // KeyNotFoundException.
                    string day = dayDict.ContainsKey(schedulerInfo.Day) ? dayDict[schedulerInfo.Day] : string.Empty;
                    res = string.Format(CultureInfo.CurrentUICulture, weeklyFormat, day, RenderHour(schedulerInfo.Time));
                    break;
                case ScheduleType.AtEvery2Weeks:
                    res = string.Format(CultureInfo.CurrentUICulture, "{0}, {1}", GenericTranslateManager.Instance.getValueByKey("IDS_BACK_061"), RenderHour(schedulerInfo.Time));
                    break;

                case ScheduleType.Monthly:
                    res = String.Format(monthlyFormat, RenderDay(schedulerInfo));
                    break;
                default:
                    break;
            }
            return res;

        }


        /// <summary>
        /// Appends a suffix to the day-of-month number. Days 1, 2 and 3 each have their own suffix
        /// variable, and every other day shares one. The number is written with the current
        /// culture.
        /// </summary>
        public static string RenderDay(SchedulerInfo schedulerInfo)
        {
            string Dayspan_1 = string.Empty;
            string Dayspan_2 = string.Empty;
            string Dayspan_3 = string.Empty;
            string Dayspan_other = string.Empty;
           
            switch (schedulerInfo.Day)
            {

                case 1:
                    return "1" + Dayspan_1;
                case 2:
                    return "2" + Dayspan_2;
                case 3:
                    return "3" + Dayspan_3;
                default:
                    return string.Format(CultureInfo.CurrentCulture, "{0}{1}",
                        schedulerInfo.Day, Dayspan_other);
            }
        }

        public static string RenderHour(DateTime time)
        {
            return RenderHour(time.Hour, time.Minute);
        }

        public static string RenderHour(int hour, int minute)
        {
            DateTime today = DateTime.Now;
            // Building a DateTime range-checks the inputs: an hour outside 0–23 or a minute
            // outside 0–59 makes the constructor throw ArgumentOutOfRangeException.
            DateTime time = new DateTime(today.Year, today.Month, today.Day, hour, minute, 0);

            string timeIndicator = String.Empty;
            string t = time.Hour.ToString(CultureInfo.CurrentCulture);
            if (!EnvironmentHelper.Is24Hours())
            {
                // In 12-hour mode, hours 13–23 drop by 12 and hour 0 becomes 12 below. For
                // example, 0:05 gives "12:05" with IDS_BKP_286, 12:30 stays "12:30" with
                // IDS_BKP_287, and 13:07 gives "1:07" with IDS_BKP_287.
                t = time.Hour <= 12 ? time.Hour.ToString(CultureInfo.CurrentCulture) : (time.Hour - 12).ToString(CultureInfo.CurrentCulture);
                timeIndicator = GenericTranslateManager.Instance.getValueByKey(time.Hour > 11 ? "IDS_BKP_287" : "IDS_BKP_286");
                if (time.Hour == 0)
                {
                    t = "12";
                }
            }
            // Minutes are zero-padded to two digits, so minute 5 becomes "05"; hours are not
            // padded.
            t += ":" + time.Minute.ToString(CultureInfo.CurrentCulture).PadLeft(2, '0');

            // The time text is format argument 0 and the indicator is argument 1; in 24-hour mode
            // the indicator stays String.Empty.
            string result = String.Format(CultureInfo.CurrentCulture, 
                GenericTranslateManager.Instance.getValueByKey("IDS_BACK_059"), t, timeIndicator);

            return result;
        }
    }
}
