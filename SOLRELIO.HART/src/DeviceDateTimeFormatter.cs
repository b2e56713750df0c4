namespace SOLRELIO.Client
{
    /// <summary>
    /// Turns the three date bytes of a HART reply (day, month, year counted from 1900) into the
    /// day, month and year of a calendar date.
    /// </summary>
    public class DeviceDateTimeFormatter
    {
        public int DayFormatter(byte day)
        {
            return day;
        }

        public int MonthFormatter(byte month)
        {
            return month;
        }

        public int YearFormatter(byte year)
        {
            return 1900 + year;
        }
    }
}
