/*
 * Reads a HART command's reply and maps it onto the requested items, including single bits packed
 * into group parameters. Read fills every request parameter with zero and runs the command once
 * through ExecuteCommand. It then matches each requested name against the reply parameters. A name
 * found only among the ExtendedReply tags is answered from the bit at the tag's Index in the reply
 * parameter named by its Group. Every value filled in carries the command's status, which is also
 * what Read returns.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
   public class EventStatusHartCommand : HartCommand
    {
       private HartParameterCollection _extendedReplyParameter;

        public EventStatusHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public EventStatusHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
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

              // The request is rebuilt on each call from the Request tags, so every parameter is
              // sent as zero whatever it held before.
              _Request.Parameters = new HartParameterCollection();
              foreach(HartParameterTag paramTag in _Tag.Request)
              {
                 HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                 hartParameter.Value = 0;
                 _Request.Parameters.Add(hartParameter);
              }

            // Initialize the ItemValues for input.
            foreach (Item item in itemsToRead)
            {
                // There is one result per requested name, in request order; a name matched by
                // neither lookup below stays without a value or status.
                ItemValueResult value = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(value);
            }

            statusCode = ExecuteCommand(context);

            foreach (ItemValueResult value in values)
            {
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
                           // The group value is taken as Int32 and widened to long; the 0xFFFFFFFF
                           // mask keeps its low 32 bits as an unsigned number, so -1 becomes
                           // 0xFFFFFFFF.
                           long val = Convert.ToInt32(hartParameter.Value);
                           val = 0xFFFFFFFF & val;
                           val = val & (1<< tag.Index);

                           // Only the tested bit survives. With group 0x0A and Index 1 the result
                           // is 0x02, so a Bool tag gets true and any other type gets 2, not 1;
                           // Index 2 gives 0 and false.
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

            return statusCode;
        }

    }
}
