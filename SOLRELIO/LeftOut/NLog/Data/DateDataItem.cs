/*
 * Holds a date-typed data item and keeps the last date the user entered in a field that
 * GetCurrentDataItem returns. Display text is built as in the bindable date-time item: a DateTime
 * value shows its short date, and a number is read as seconds after a fixed base date, rendered
 * with the definition's format string.
 */
using System;
using SOLRELIO.Core;
using NLog;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
namespace SOLRELIO.Data
{
    public class DateDataItem : DataItem
    {
        private DateTime currentDate;
        string _Format = string.Empty;
        #region Constructor
        public DateDataItem(VariableDefinition dataItemDefinition, IDevice device, SOLRELIO.Localization.IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _logger = logger;
            _Format = dataItemDefinition.FormatString;
        }
        #endregion

        #region Methods

        public void SetCurrentDataItem(DateTime date)
        {
            currentDate = date;           
        }

        public override string GetFormatedText()
        {

            try
            {          
                if (Value is DateTime)
                {
                    DateTime dt = Convert.ToDateTime(Value);
                    DateTime date = dt.Date;
                    return date.ToShortDateString();
                }

                else
                {
                    var timeSpant = TimeSpan.FromSeconds(Convert.ToDouble(Value));
                    // Zero seconds shows "None", and an empty format string shows nothing. A value
                    // that is not numeric throws into the catch and returns an empty string.
                    if (Convert.ToInt32(Value) == 0)
                    {
                        return "None";
                    } 
                    var dateTime = new DateTime(1996, 1, 1);
                    var dt = dateTime + timeSpant;                   
                    if (string.IsNullOrEmpty(_Format))
                    {
                        return "";
                    }
                    return string.Format(_Format, dt);
                
                }
            }           
            catch (Exception ex)
            {
                _logger.Error("Unable to Set Formatted Date Time" + ex);
                return "";
            }
        }
        public DateTime GetCurrentDataItem()
        {
            return currentDate;
        }
        public override void SetUserValue(object value)
        {
            // Input is converted to DateTime before the base conversion runs, outside any try, so
            // text that is not a date throws to the caller. The extra Value notification follows
            // the base UserValueChanged event.
            currentDate = Convert.ToDateTime(value);
            base.SetUserValue(currentDate);
            OnPropertyChanged("Value");
        }

        #endregion
    }

}
