/*
 * Turns a count of seconds into a days, hours, minutes and seconds string such as 1d:01h:01m:01s;
 * null gives empty.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class PowerOnTimeFormatter : FormatterBase, IValueFormatter
    {
        public PowerOnTimeFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        string formatedValue = string.Empty;
        public string Format(object value, string formatString)
        {
            string formattedData = string.Empty;
            try
            {
                if (value != null)
                {
                    long powerOnTime = Convert.ToInt64(value);

                    // Example: 90061 seconds gives 1 second and 1501 minutes, then 25 hours and 1
                    // minute, then 1 day and 1 hour.
                    int calculatedSeconds = Convert.ToInt32(powerOnTime % 60);

                    int calculatedMinutes = Convert.ToInt32(powerOnTime / 60);
                    int calculatedHours = calculatedMinutes / 60;
                    calculatedMinutes %= 60;
                    int calculatedDays = calculatedHours / 24;
                    calculatedHours %= 24;

                    formattedData = string.Format("{0:0}{1}{2:00}{3}{4:00}{5}{6:00}{7}", calculatedDays, "d:", calculatedHours, "h:", calculatedMinutes, "m:", calculatedSeconds, "s");
                }
            }
            catch (Exception)
            {
                // Non-numeric input, or a minute count beyond Int32 range, lands here and returns
                // the value's own text.
                formattedData = value.ToString();
            }
            return formattedData;
        }
    }
}
