using System;
using System.Globalization;

namespace PhoneApp1
{
    /// <summary>
    /// Tells how old a time stamp is against the current time, and formats it as a short time in the
    /// current culture.
    /// </summary>
    public static class DateTimeFormatHelper
    {
        /// <summary>
        /// True when the time stamp falls in an earlier calendar year.
        /// </summary>
        public static bool IsAnOlderYear(DateTime currentTime, DateTime itemTimeStamp)
        {
            return itemTimeStamp.Year < currentTime.Year;
        }

        /// <summary>
        /// True when the time stamp's day is seven or more days before the current day.
        /// </summary>
        public static bool IsAnOlderWeek(DateTime currentTime, DateTime itemTimeStamp)
        {
            return itemTimeStamp.Date <= currentTime.Date.AddDays(-7);
        }

        /// <summary>
        /// True when the time stamp's day is one of the six days before the current day.
        /// </summary>
        public static bool IsPastDayOfWeekWithWindow(DateTime currentTime, DateTime itemTimeStamp)
        {
            return itemTimeStamp.Date < currentTime.Date && itemTimeStamp.Date > currentTime.Date.AddDays(-7);
        }

        public static string GetShortTime(DateTime itemTimeStamp)
        {
            return itemTimeStamp.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, CultureInfo.CurrentCulture);
        }

        public static bool IsCurrentUICultureFrench()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr";
        }
    }
}
