using System;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.HART;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Commands for read latest date and time of transmitter signal.
    /// </summary>
    public class TransmitterLastDateTimeReadCommand : SimpleReadHartCommand
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the TransmitterLastDateTimeReadCommand class 
        /// with the specified dataSource and command definition tag and config and channel
        /// </summary>
        /// <param name="dataSource">Interface pointer to a HART data source</param>        
        /// <param name="tag">tag to be used to create the command</param>
        /// <param name="config">Interface pointer to a HART configuration</param>
        /// <param name="channel">Physical channel on which command is to be executed</param>
        /// <param name="logger">Logger to record exceptions and possibly perform instrumentation</param>
        public TransmitterLastDateTimeReadCommand(SOLRELIO.Network.IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, SOLRELIO.Network.IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Response.Parameters = this.GetReadParameterCollection();
            this._Log = logger;
        }

        #endregion

        #region Methods

        #region Read
        /// <summary>
        /// Reads the latest date and time from transmitter.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info. </param>
        /// <returns>return command read status</returns>         
        public override StatusCode Read(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, out SOLRELIO.Data.ItemValueResultCollection values, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            foreach (SOLRELIO.Data.Item identifier in itemsToRead)
            {
                values.Add(new ItemValueResult(identifier.Name));
            }

            // The device is queried once for all requested items; the reply is then read from
            // _Response.Parameters.
            status = ExecuteCommand(context);

            // These stay -1 unless the reply holds the matching parameter; they are only assembled
            // into a date after the whole reply has been scanned.
            int daycode = -1;
            int monthcode = -1;
            int yearcode = -1;
            double last_timecode = -1;

            // Day, Month, Year and last_clock_time are consumed here to build the two dates below;
            // every other reply parameter is passed through as its own result.
            foreach (HartParameter param in _Response.Parameters)
            {
                if (param != null)
                {
                    ItemValueResult valueResult = new ItemValueResult();
                    valueResult.Name = param.Name;

                    if (param.Name == "Day")
                    {
                        daycode = Convert.ToInt16(param.Value);
                    }
                    else if (param.Name == "Month")
                    {
                        monthcode = Convert.ToInt16(param.Value);
                    }
                    else if (param.Name == "Year")
                    {
                        // The device reports the year as an offset from 1900, so a raw 100 gives
                        // year 2000.
                        yearcode = 1900 + Convert.ToInt16(param.Value);
                    }
                    else if (param.Name == "last_clock_time")
                    {
                        last_timecode = Convert.ToDouble(param.Value);
                    }
                    else
                    {
                        valueResult.Value = param.Value;
                        values.Add(valueResult);
                    }
                }
            }
            // Results named last_clock_date and last_clock_time get their value from the assembled
            // date; all other results keep what was set above.
            foreach (SOLRELIO.Data.ItemValueResult valueResult in values)
            {
                try
                {
                    DateTime tempDate = new DateTime(yearcode, monthcode, daycode);

                    if (valueResult.Name == "last_clock_date")
                    {
                        valueResult.Value = tempDate;
                    }
                    if (valueResult.Name == "last_clock_time")
                    {
                        // Clock counts are in 1/32000 of a second, so 3,200,000 counts become 100
                        // seconds after midnight of the recorded day.
                        last_timecode = last_timecode / 32000;
                        valueResult.Value = (new DateTime(yearcode, monthcode, daycode)).AddSeconds(last_timecode); //(1--->32000)/(32000)
                    }
                }
                catch (Exception)
                {
                    // A reply without a valid day, month or year (or a failed command's zeros)
                    // builds no date, so the read is reported Bad.
                    this._Log.Error("Invalid Command Defination");
                    status = StatusCode.Bad;
                }
            }
            return status;
        }
        #endregion

        #endregion
    }
}
