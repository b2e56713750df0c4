/*
 * Presents a date-valued item. Its display text is the date part of a DateTime value, or a number
 * of seconds added to a fixed start date and formatted with the definition's format string. User
 * input is converted to DateTime, kept as the current date, and then passed through the base
 * validation path. SetCurrentDataItem and GetCurrentDataItem work on that stored date directly,
 * without touching Value.
 */
using System;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class DateDataItem : DataItem
    {
        #region Private Members
        private DateTime currentDate;

        #endregion

        #region Constructor
        public DateDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            Logger = logger;
            _Format = dataItemDefinition.FormatString;
        }
        #endregion
        #region Public Methods
        public void SetCurrentDataItem(DateTime date)
        {
            // Sets only the stored date. Value, IsHot and notifications are unchanged.
            currentDate = date;
        }
        public override string GetFormatedText()
        {
            try
            {
                TimeSpan timeSpan;
                // DateTime values display only their date part, in the current culture's short
                // date format.
                if (Value is DateTime)
                {
                    DateTime dateTime = Convert.ToDateTime(Value);
                    System.DateTime date = dateTime.Date;                 
                    string result  = date.ToShortDateString();
                    return result;
                }
                else
                {
                    timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(Value));
                    // Zero seconds gives "None" even when no format string is set. A null value
                    // converts to 0 and lands here too.
                    if (Convert.ToInt32(Value) == 0) return "None";
                    DateTime startDate = new DateTime(1996, 1, 1);
                    DateTime endDate = new DateTime(timeSpan.Ticks);
                    endDate = startDate + timeSpan;
                    // With no format string, every nonzero number of seconds shows as empty.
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


        public DateTime GetCurrentDataItem()
        {
            return this.currentDate; 
        }

        public override void SetUserValue(object value)
        {
            // Convert.ToDateTime parses strings with the current culture and throws on text it
            // cannot read. That exception is not caught here, so it reaches the caller before any
            // state changes. Null becomes DateTime.MinValue.
            this.currentDate = Convert.ToDateTime(value);
            base.SetUserValue(currentDate);
            // Raised after the base method's own user-value-changed event.
            OnPropertyChanged("Value");

        }
        #endregion

        private string _Format = string.Empty;

        
    }
}
