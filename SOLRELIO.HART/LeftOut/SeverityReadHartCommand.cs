/*
 * Reads alarm severity values with a HART command whose request is a single byte holding the alarm
 * index code stored on the data source. That code is whatever _HartDataSource.AlarmIndexCode
 * holds, which the severity write command sets when AlarmIndexCode is written on its own.
 */
namespace SOLRELIO.HART
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Network;
    using SOLRELIO.Util;
    using SOLRELIO.Data;

    public class SeverityReadHartCommand : HartCommand
    {
        public SeverityReadHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public SeverityReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // Response parameters are built only here, so Read reuses this same collection on
            // every call.
            _Response.Parameters = GetReadParameterCollection();
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            _Request.Parameters = new HartParameterCollection();

            // The request parameter is one byte of type Byte; its name comes from ToString of the
            // empty collection just created.
            HartParameter requestParameter = new HartParameter(_Request.Parameters.ToString(), 1, "Byte");
            // Get the Value we want from the data source
            requestParameter.Value = _HartDataSource.AlarmIndexCode;
            _Request.Parameters.Add(requestParameter);

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // Every returned value carries this command status.
            StatusCode result = ExecuteCommand(context);

            // Deliver the results we've requested

            foreach (Item item in itemsToRead)
            {
                // Only requested names found in the response are returned; the others are left
                // out.
                HartParameter parameter = _Response.Parameters.Find(item.Name);

                if (parameter != null)
                {
                    ItemValueResult value = new ItemValueResult();
                    value.Name = parameter.Name;
                    value.Value = parameter.Value;
                    value.StatusCode = result;

                    values.Add(value);
                }
            }

            return result;
        }
    }
}
