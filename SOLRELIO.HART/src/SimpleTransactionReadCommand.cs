/*
 * Sends a transaction command built from its definition and returns the reply values directly for
 * the requested items. Request parameters take their values from same-named public properties of
 * HartDataSource where such a property exists, and otherwise keep the definition's configured
 * value. Request and response collections are rebuilt on each call and ExecuteCommand runs. Each
 * result is then matched to a reply parameter by name or through its extended reply group.
 */
using System.Reflection;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// A read command that is not parsed by an Instrument layer and read but the data is 
    /// immediately returned.  Uses a Txn Command but not GSV which is addressed by class. 
    /// </summary>
    public class SimpleTransactionReadCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public SimpleTransactionReadCommand(ILogger logger)
            : base(logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public SimpleTransactionReadCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode rtnVal = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // Every requested item gets a result before execution; those left unmatched keep
            // default Value and StatusCode.
            foreach (Item item in itemsToRead)
            {
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(result);
            }

            _Request.Parameters = new HartParameterCollection();
            _Response.Parameters = new HartParameterCollection();

            foreach (HartParameterTag hpt in _Tag.Request)
            {
                HartParameter hp = new HartParameter(hpt.Name, hpt.Length, hpt.DataType, hpt.Value);
                // Only public properties declared on or inherited by HartDataSource are found by
                // this reflection lookup.
                PropertyInfo prop = typeof(HartDataSource).GetProperty(hpt.Name);
                if (prop != null)
                {
                    // Writing the value back into the tag means the command definition holds the
                    // last property value after the call.
                    hpt.Value = prop.GetValue(_HartDataSource, null);
                    hp.Value = hpt.Value;
                }
                _Request.Parameters.Add(hp);
            }

            foreach (HartParameterTag hpt in _Tag.Reply)
            {
                HartParameter hp = new HartParameter(hpt.Name, hpt.Length, hpt.DataType);
                _Response.Parameters.Add(hp);
            }

            // Returned as is, and copied into the status of every matched result.
            rtnVal = ExecuteCommand(context);

            foreach (ItemValueResult result in values)
            {
                HartParameter param = _Response.Parameters.Find(result.Name);
                if (param != null)
                {
                    result.Value = param.Value;
                    result.StatusCode = rtnVal;
                }
                else
                {
                    // For item B listed in ExtendedReply with Group G, B receives the full value
                    // of reply parameter G.
                    HartParameterTag paramTag = _Tag.ExtendedReply.Find(result.Name);
                    if (paramTag != null)
                    {
                        param = _Response.Parameters.Find(paramTag.Group);
                        if (param != null)
                        {
                            result.Value = param.Value;
                            result.StatusCode = rtnVal;
                        }
                    }
                }
            }

            return rtnVal;
        }
    }
}
