/*
 * Formats a DateTime as a UTC ISO 8601 style string, with the milliseconds always written as the
 * literal .000.
 */
using System;

using System.Globalization;


namespace Melnolio.Credit.Common
{


    class DateTimeUtil
    {
        public string GetFormatDateTimeString(DateTime dateTime)
        {
            string strFormat = "yyyy-MM-dd'T'HH:mm:ss'.000Z'";

            // ConvertTime treats a value of Unspecified kind as local time before converting it to
            // UTC.
            DateTime utcTime = TimeZoneInfo.ConvertTime(dateTime, TimeZoneInfo.Utc);
            string strTime = utcTime.ToString(strFormat, DateTimeFormatInfo.InvariantInfo);

            return strTime;
        }
    }
}
