/*
 * Sends the command as configured and returns reply values straight to the caller without further
 * parsing. The constructor sets up the response parameter collection once. Each Read runs
 * ExecuteCommand before looking up every requested name among the response parameters, falling
 * back to the extended reply group for names not found directly.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// Read command that does not do a GSV request and user input, just does the request
    /// and immediately returns an unparsed reply.
    /// </summary>
    public class SimpleReadHartCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public SimpleReadHartCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // Set once here, so every Read reuses this collection rather than rebuilding it.
            this._Response.Parameters = GetReadParameterCollection();
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode rtnVal = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            // The command runs before any lookup, and its status becomes the status of each
            // returned entry and of the call.
            rtnVal = ExecuteCommand(context);

            foreach (Item item in itemsToRead)
            {
                HartParameter param = _Response.Parameters.Find(item.Name);
                if (param != null)
                {
                    ItemValueResult result = new ItemValueResult();
                    result.Name = param.Name;
                    result.Value = param.Value;
                    result.StatusCode = rtnVal;
                    values.Add(result);
                }
                else
                {
                    // Items matching neither a reply parameter nor an extended reply group are
                    // left out, so values can have fewer entries than itemsToRead.
                    HartParameterTag paramTag = _Tag.ExtendedReply.Find(item.Name);
                    if (paramTag != null)
                    {
                        HartParameter groupParam = _Response.Parameters.Find(paramTag.Group);
                        if (groupParam != null)
                        {
                            ItemValueResult result = new ItemValueResult();
                            // The extended item keeps its own name but carries the entire group
                            // parameter's value.
                            result.Name = item.Name;
                            result.Value = groupParam.Value;
                            result.StatusCode = rtnVal;
                            values.Add(result);
                        }
                    }
                }
            }

            return rtnVal;
        }
    }
}
