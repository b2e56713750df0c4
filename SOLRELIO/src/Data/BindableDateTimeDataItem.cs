/*
 * Formats an item's value for display as a date. A DateTime value shows only its date part. Any
 * other value is read as a number of seconds, added to a fixed start date and rendered through the
 * definition's format string. Any failure is logged and gives an empty string.
 */
using System;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class BindableDateTimeDataItem : DataItem
    {
        #region Constructor
        public BindableDateTimeDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            Logger = logger;
            // Copied once here; GetFormatedText reads only this copy of the format.
            _Format = dataItemDefinition.FormatString;
        }

        #endregion

        private string _Format = string.Empty;

        #region Public Methods
        public override string GetFormatedText()
        {
             try
            {
                TimeSpan timeSpan;
                if (Value is DateTime)
                {
                    DateTime dateTime = Convert.ToDateTime(Value);
                    System.DateTime date = dateTime.Date;
                    string result = date.ToShortDateString();
                    return result;
                    
                }
                else
                {
                    timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(Value));
                    // Zero gives "None" before the format check. ToInt32 rounds, so 0.4 seconds
                    // also gives "None". A null value converts to 0 and lands here too.
                    if (Convert.ToInt32(Value) == 0) return "None";
                    DateTime startDate = new DateTime(1996,1,1);
                    DateTime endDate = new DateTime(timeSpan.Ticks);
                    // For example 86400 seconds is one day, so the result is the day after the
                    // start date, passed as argument {0} to the format.
                    endDate = startDate + timeSpan;
                    if (string.IsNullOrEmpty(_Format)) return string.Empty;
                    return string.Format(_Format, endDate);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("Unable to Set Formatted Date Time", ex);
            }
            return string.Empty;

        }
        #endregion

        
    }
}
