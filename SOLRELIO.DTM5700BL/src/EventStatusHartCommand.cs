/*
 * Reads single event bits for HART items, returning a whole reply parameter when an item names one
 * directly. Otherwise it returns the item's bit masked out of its ExtendedReply group parameter.
 * The constructor prepares the response and extended-reply parameters. Read builds a request with
 * zero defaults, runs the command and maps the response values onto one result per requested item.
 */
using System;

namespace SOLRELIO.DTM5700BL
{
    public class EventStatusHartCommand : SOLRELIO.HART.HartCommand
    {
        /// <summary>
        /// Holds one valueless parameter per ExtendedReply tag, created in the constructor.
        /// </summary>
        private SOLRELIO.HART.HartParameterCollection _extendedReplyParameter;

        #region Constructor

        public EventStatusHartCommand(SOLRELIO.Network.IDataSource dataSource, SOLRELIO.HART.HartCommandDefinition tag, SOLRELIO.HART.HartConfiguration config, SOLRELIO.Network.IChannel channel, SOLRELIO.Util.ILogger logger)
            :base(dataSource, tag, config, channel, logger)
        {
            this._Response.Parameters = this.GetReadParameterCollection();
            this._extendedReplyParameter = new SOLRELIO.HART.HartParameterCollection();

            foreach (var k in this._Tag.ExtendedReply)
            {
                SOLRELIO.HART.HartParameter p = new SOLRELIO.HART.HartParameter(k.Name, k.Length, k.DataType);
                this._extendedReplyParameter.Add(p);
            }
        }
        #endregion

        #region IHartDevice Members

        public override SOLRELIO.Common.StatusCode  Read(SOLRELIO.Common.OperationContext  context, SOLRELIO.Data.ItemCollection itemsToRead,
            out SOLRELIO.Data.ItemValueResultCollection values, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(context, "context");
            SOLRELIO.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            SOLRELIO.Common.StatusCode result = SOLRELIO.Common.StatusCode.Good;
            values = new SOLRELIO.Data.ItemValueResultCollection();
            diagnosticInfo = null;

            // Request parameters are rebuilt from an empty collection on every call, so repeated
            // reads send the same request.
            this._Request.Parameters = new SOLRELIO.HART.HartParameterCollection();
            foreach (var k in this._Tag.Request)
            {
                // Request parameters are created without the definition's Value, so any one left
                // null is sent as 0.
                SOLRELIO.HART.HartParameter p = new SOLRELIO.HART.HartParameter(k.Name, k.Length, k.DataType);
                if (p.Value == null)
                {
                    p.Value = 0;
                }
                this._Request.Parameters.Add(p);
            }

            foreach (var k in itemsToRead)
            {
                SOLRELIO.Data.ItemValueResult r = new SOLRELIO.Data.ItemValueResult(new SOLRELIO.Data.ItemIdentifier(k.Name));
                values.Add(r);
            }
            // Results are filled from the response after this call, whatever status it returns.
            result = this.ExecuteCommand(context);
            
            foreach (var k in values)
            {
                SOLRELIO.HART.HartParameter p = this._Response.Parameters.Find(k.Name);
                if (p != null)
                {
                    k.Value = p.Value;
                }
                else
                {
                    // An item that is neither a reply parameter nor an ExtendedReply tag keeps an
                    // empty value.
                    SOLRELIO.HART.HartParameterTag tag = this._Tag.ExtendedReply.Find(k.Name);
                    if (tag != null)
                    {
                        //retrieving value from extended struct located in parameter with tag name from tag.Group
                        p = this._Response.Parameters.Find(tag.Group);
                        // If the group parameter is missing from the response, the item is left
                        // without a value.
                        if (p != null)
                        {
                            // The group is read as a signed Int32 and widened to long. For
                            // example, -1 becomes 0xFFFFFFFF after the mask below, and with
                            // tag.Index 3 the bit test leaves 8.
                            long value = Convert.ToInt32(p.Value);
                            value = 0xffffffff &value; //Convert to Unsigned long
                            // 1 << tag.Index is an int, so index 31 gives int.MinValue. Widened to
                            // long, it still selects bit 31 of the masked value.
                            value &= (1 << tag.Index);
                            if (tag.DataType == "Bool")
                            {
                                // Bool items give true when the bit is set. Any other data type
                                // gets the masked bit weight, such as 8, rather than 1.
                                k.Value = (value != 0 ? true : false);
                            }
                            else
                            {
                                k.Value = value;
                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
