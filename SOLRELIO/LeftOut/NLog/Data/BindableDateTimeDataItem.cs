/*
 * Formats a data item's value as a date for display. A DateTime value is shown as its short date.
 * Any other value is read as a count of seconds, added to a fixed base date, and rendered through
 * the definition's format string.
 */
using System;
using NLog;
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.Data
{
    public class BindableDateTimeDataItem : DataItem
    {
        string _Format = string.Empty;
        public BindableDateTimeDataItem(VariableDefinition dataItemDefinition, IDevice device, SOLRELIO.Localization.IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _logger = logger;
            _Format = dataItemDefinition.FormatString;
        }
        public override string GetFormatedText()
        {
            try
            {
                TimeSpan timeSpan;
                if (Value is DateTime)
                {
                    DateTime dt = Convert.ToDateTime(Value);
                    DateTime date = dt.Date;
                    return date.ToShortDateString();
                }
                else
                {
                    // A value that is not numeric throws here and falls into the catch, which logs
                    // it and returns an empty string. The zero check comes after the conversion,
                    // so 0.4 seconds rounds to 0 and also shows "None".
                    timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(Value));
                    if (Convert.ToInt32(Value) == 0)
                    {
                        return "None";
                    }
                    var dateTime = new DateTime(1996, 1, 1);
                    var dt = dateTime + timeSpan;
                    if(string.IsNullOrEmpty(_Format))
                    {
                        return "";
                    }
                    return string.Format(_Format, dt);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to Set Formatted Date Time" + ex);
                return string.Empty;
            }
        }
    }
}
