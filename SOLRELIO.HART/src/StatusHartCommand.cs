/*
 * Runs a HART read command and answers each requested name from its reply. The answer comes either
 * from a reply parameter of that name or from one bit of a group reply parameter named by an
 * ExtendedReply tag. Unlike the event status reader, it leaves the request parameters as they are
 * before ExecuteCommand and keeps only the low 16 bits of a group value.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
   public class StatusHartCommand : HartCommand
    {
        private HartParameterCollection _extendedReplyParameter;

        public StatusHartCommand(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public StatusHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Response.Parameters = GetReadParameterCollection();
            _extendedReplyParameter = new HartParameterCollection();
            foreach (HartParameterTag paramTag in _Tag.ExtendedReply)
            {
                HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _extendedReplyParameter.Add(hartParameter);
            }
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // validate arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode statusCode = StatusCode.Good;

            // initialize output parameters.
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // Initialize the ItemValues for input.
            foreach (Item item in itemsToRead)
            {
                // A name found in neither the reply nor the ExtendedReply tags is returned with no
                // value or status set.
                ItemValueResult value = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(value);
            }

            statusCode = ExecuteCommand(context);

            foreach (ItemValueResult value in values)
            {
                // A reply parameter with the requested name takes precedence over an ExtendedReply
                // tag of the same name.
                HartParameter hartParameter = _Response.Parameters.Find(value.Name);
                if (hartParameter != null)
                {
                    value.Value = hartParameter.Value;
                    value.StatusCode = statusCode;
                }
                else
                {
                    HartParameterTag tag = _Tag.ExtendedReply.Find(value.Name);
                    if (tag != null)
                    {
                        // get hart parameter for group name
                        hartParameter = _Response.Parameters.Find(tag.Group);
                        if(hartParameter != null)
                        {
                           int val = Convert.ToInt32(hartParameter.Value);
                           // Only the low 16 bits count, so a tag with Index 16 to 31 yields 0 and
                           // false. Example: group 0x10004 masks to 0x0004, and Index 2 gives 4,
                           // so a Bool tag is true and any other type gets 4.
                           val = val & 0xFFFF;
                           val = val & (1<< tag.Index);

                           if(tag.DataType == "Bool")
                           {
                              value.Value = val == 0 ? false : true;
                              value.StatusCode = statusCode;
                           }
                           else
                           {
                              value.Value = val;
                              value.StatusCode = statusCode;
                           }
                        }

                    }
                }


            }

            // The status returned is ExecuteCommand's, the same one put on each filled value.
            return statusCode;
        }

    }
}
