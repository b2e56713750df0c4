/*
 * Builds and sends a transaction command whose request parameters are filled at call time, then
 * maps the reply back onto the requested items. Each request parameter takes its value from a
 * same-named public property of HartDataSource when one exists. Otherwise it comes from a data
 * source read of the item with that name, except TransactionCommandNumber, which keeps the value
 * from the command definition. The request and response collections are rebuilt on every call
 * before ExecuteCommand runs, and results are matched afterward by name or through the extended
 * reply group.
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
    /// A read command that uses the Set Txn Command Default Group.  Used to set the group
    /// so that a TxnCommand(s) can be executed that require a certain group
    /// </summary>
    public class SetTransactionReadCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public SetTransactionReadCommand(ILogger logger)
            : base(logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public SetTransactionReadCommand(IDataSource dataSource, HartCommandDefinition tag,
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

            // Results are created for every requested item up front; any that match no reply
            // parameter are returned with default Value and StatusCode.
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
                // Reflection on the HartDataSource type finds only public properties it declares
                // or inherits.
                PropertyInfo prop = typeof(HartDataSource).GetProperty(hpt.Name);
                if (prop != null)
                {
                    // The value is also written back into the tag, so the shared command
                    // definition keeps the last value read.
                    hpt.Value = prop.GetValue(_HartDataSource, null);
                    hp.Value = hpt.Value;
                }
                else
                {
                    if(hpt.Name != "TransactionCommandNumber")
                    {
                        ItemValueResult tempResult = new ItemValueResult();
                        DiagnosticInfo tempDiag = new DiagnosticInfo();
                        // The status of this read is ignored; on failure hp takes whatever Value
                        // tempResult holds.
                        _HartDataSource.Read(context, new Item(hp.Name), out tempResult, out tempDiag);
                        hp.Value = tempResult.Value;
                    }
                }
                _Request.Parameters.Add(hp);
            }

            foreach (HartParameterTag hpt in _Tag.Reply)
            {
                // Reply parameters start with name, length and type only; their values come from
                // the executed command.
                HartParameter hp = new HartParameter(hpt.Name, hpt.Length, hpt.DataType);
                _Response.Parameters.Add(hp);
            }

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
                    // An item with no reply parameter of its own can be an extended reply entry,
                    // in which case it gets the whole value of the parameter named by its Group.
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
