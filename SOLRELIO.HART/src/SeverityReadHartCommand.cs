/*
 * Reads severity values by sending a HART command whose request carries one byte, the data
 * source's AlarmIndexCode. The constructor sets up _Response.Parameters. Read then rebuilds the
 * request, runs ExecuteCommand and looks up each requested item by name among the response
 * parameters.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class SeverityReadHartCommand : HartCommand
    {
        #region Constructors

        public SeverityReadHartCommand( ILogger logger )
            : base( logger )
        {
        }

        public SeverityReadHartCommand( IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger ) :
            base( dataSource, tag, config, channel, logger )
        {
            // Setting this once here lets every Read call Find item names in the same response
            // collection.
            _Response.Parameters = GetReadParameterCollection();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The value results.</param>
        /// <param name="diagnosticInfo">The diagnostic infos.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            #region Validate Parameters
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            #endregion Validate Parameters

            // A fresh collection on each call keeps parameters from earlier reads out of the
            // request.
            _Request.Parameters = new HartParameterCollection();
            HartParameter requestParameter = new HartParameter( _Request.Parameters.ToString(), 1, "Byte" );
            requestParameter.Value = _HartDataSource.AlarmIndexCode;
            _Request.Parameters.Add(requestParameter);

            values = new ItemValueResultCollection();
            // This is null rather than an empty collection, so callers must check before using it.
            diagnosticInfo = null;
            // The items are looked up even when this status is not good.
            StatusCode statusCode = ExecuteCommand( context );

            foreach ( Item item in itemsToRead)
            {
                var res = _Response.Parameters.Find(item.Name);

                // Names with no matching response parameter are skipped. The result can therefore
                // be shorter than itemsToRead, or empty.
                if ( res != null )
                {
                    var newValue = new ItemValueResult();
                    newValue.Name = res.Name;
                    newValue.Value = res.Value;
                    // Each value carries the command's overall status rather than a status of its
                    // own.
                    newValue.StatusCode = statusCode;

                    values.Add(newValue);
                }
            }
            return statusCode;
        }

        #endregion Methods

    }
}
