using System;

using SOLRELIO.Network;
using SOLRELIO.HART;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Supports the HART Command 235 DTM functionality.
    /// </summary>
    public class TransmitterDateTimeWriteCommand : SimpleWriteHartCommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLRELIO.DTM5700BL.TransmitterDateTimeWriteCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The <see cref="SOLRELIO.Network.IDataSource"/> for this View.</param>
        /// <param name="tag">The <see cref="SOLRELIO.HART.HartCommandDefinition"/> for this command.</param>
        /// <param name="config">The <see cref="SOLRELIO.HART.HartConfiguration"/> for this command.</param>
        /// <param name="channel">The <see cref="SOLRELIO.Network.IChannel"/> to execute the Hart command on.</param>
        /// <param name="logger">The <see cref="SOLRELIO.Util.ILogger"/> to log information to.</param>
        public TransmitterDateTimeWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the items.  The $HART$_0235_WriteTransmitterDateTime.xml file defines
        /// what items are written.
        /// </summary>
        /// <param name="context">The <see cref="SOLRELIO.Common.OperationContext"/> for this call.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results of the write.</param>
        /// <param name="diagnosticInfo">The diagnostic information.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnStatus = StatusCode.Bad;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            ItemCollection currentValues = new ItemCollection();
            currentValues.Add(new Item("last_clock_date"));
            currentValues.Add(new Item("last_clock_time"));

            ItemValueResultCollection currentState;
            DiagnosticInfoCollection currentDiag;
            // Reads the device's current date and time so any part the caller does not supply
            // keeps the value already in the transmitter.
            returnStatus = _HartDataSource.Read(context, currentValues, out currentState, out currentDiag);
            if (StatusCode.IsError(returnStatus) || currentState == null
                || !currentState.Contains("last_clock_date") || !currentState.Contains("last_clock_time")
                || currentState["last_clock_date"].Value == null || currentState["last_clock_time"].Value == null)
            {
                diagnosticInfo = currentDiag;
                foreach (ItemValue item in itemsToWrite)
                {
                    ItemResult failed = new ItemResult(new ItemIdentifier(item.Name));
                    failed.StatusCode = StatusCode.Bad;
                    results.Add(failed);
                }
                return StatusCode.Bad;
            }

            //Combine data send by the user with new settings
            DateTime dateTimeFromDevice = Convert.ToDateTime(currentState["last_clock_date"].Value);
            DateTime clockTimeFromDevice = Convert.ToDateTime(currentState["last_clock_time"].Value);

            DateTime combineDateAndTime = new DateTime(dateTimeFromDevice.Year, dateTimeFromDevice.Month, dateTimeFromDevice.Day, clockTimeFromDevice.Hour, clockTimeFromDevice.Minute, clockTimeFromDevice.Second);

            // Start from the device values; only the parts present in itemsToWrite are replaced
            // below.
            int day = dateTimeFromDevice.Day;
            int month = dateTimeFromDevice.Month;
            int year = dateTimeFromDevice.Year;
            int time_hour = clockTimeFromDevice.Hour;
            int time_minutes = clockTimeFromDevice.Minute;
            int time_seconds = clockTimeFromDevice.Second;


            // Date                               
            if (itemsToWrite.Contains("last_clock_date"))
            {
                // Only the calendar date of the supplied value is used; its time of day is
                // ignored.
                DateTime dt = Convert.ToDateTime(itemsToWrite["last_clock_date"].Value);
                day = dt.Day;
                month = dt.Month; 
                year = dt.Year;
            }

            // Time
            DateTime ct = new DateTime(0);
            if (itemsToWrite.Contains("last_clock_time"))
            {
                // Only hour, minute and second are used; fractions of a second are dropped.
                ct = Convert.ToDateTime(itemsToWrite["last_clock_time"].Value);
                time_hour = ct.Hour;
                time_minutes = ct.Minute;
                time_seconds = ct.Second;
            }
            // The fixed date only carries the time fields; TimeOfDay keeps just hour, minute and
            // second.
            TimeSpan partTimeTest = new DateTime(1900, 1, 1, time_hour, time_minutes, time_seconds).TimeOfDay;
            // Seconds since midnight times 32000, e.g. 12:00:00 gives 43200 * 32000 =
            // 1,382,400,000; the largest, 23:59:59, gives 2,764,768,000, which still fits a uint.
            uint partTime = Convert.ToUInt32(partTimeTest.TotalSeconds * 32000.0);               

            //Build set of parameters to send to the meter.
            _Request.Parameters    = new HartParameterCollection();
            foreach (HartParameterTag tag in _Tag.Request)
            {        
                // Assigning tag.Value changes the shared command definition, so these values stay
                // on _Tag after this call.
                if (tag.Name == "Day") { tag.Value = day; }
                if (tag.Name == "Month") { tag.Value = month; }
                // Year is sent as its distance from 1900, e.g. 2024 becomes 124.
                if (tag.Name == "Year") { tag.Value = Math.Abs(1900 - year); }
                if (tag.Name == "last_clock_time") { tag.Value = partTime; }

                // Parameters keep the order of _Tag.Request; tags other than the four above go out
                // with the Value already on the definition.
                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType, tag.Value);
                _Request.Parameters.Add(param);
            }

            returnStatus = ExecuteCommand(context);

            // Every requested item gets a result carrying the same status.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = returnStatus;
                results.Add(result);
            }            

            return returnStatus;
        }
        #endregion

    }

}
