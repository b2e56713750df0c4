/*
 * Reads items from one HART command reply, either as whole reply parameters or as 4-bit fields
 * taken from a group parameter. The constructor prepares the response parameters and an
 * extended-reply collection built from the definition's ExtendedReply tags. Read first creates one
 * result per requested item. It then rebuilds the request from the definition, runs the command
 * and fills each result from the response.
 */
using System;
using SOLRELIO.HART;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    public class AlertSeverityReadHartCommand : SOLRELIO.HART.HartCommand
    {
        /// <summary>
        /// Holds one parameter per ExtendedReply tag, with name, length and data type but no value.
        /// </summary>
        private SOLRELIO.HART.HartParameterCollection _ExtendedReplyParameter;

        #region Constructor

        public AlertSeverityReadHartCommand(SOLRELIO.Network.IDataSource dataSource, SOLRELIO.HART.HartCommandDefinition tag, SOLRELIO.HART.HartConfiguration config, SOLRELIO.Network.IChannel channel, SOLRELIO.Util.ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // The response parameters are set up once here, so ExecuteCommand has reply slots to
            // decode into on every Read.
            this._Response.Parameters = this.GetReadParameterCollection();
            this._ExtendedReplyParameter = new SOLRELIO.HART.HartParameterCollection();

            foreach (var k in this._Tag.ExtendedReply)
            {
                SOLRELIO.HART.HartParameter p = new SOLRELIO.HART.HartParameter(k.Name, k.Length, k.DataType);
                this._ExtendedReplyParameter.Add(p);
            }
        }
        #endregion

        #region IHartDevice Members

        public override StatusCode  Read(OperationContext  context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            foreach (var k in itemsToRead)
            {
                ItemValueResult r = new ItemValueResult(new ItemIdentifier(k.Name));
                values.Add(r);
            }

            // The request is cleared and refilled from the definition, including each tag's fixed
            // Value, so every call sends the same request.
            this._Request.Parameters.Clear();
            foreach (var k in this._Tag.Request)
            {
                SOLRELIO.HART.HartParameter p = new SOLRELIO.HART.HartParameter(k.Name, k.Length, k.DataType, k.Value);
                this._Request.Parameters.Add(p);
            }
            // The status is kept for the return value, but results are filled from the response
            // whatever it is.
            result = this.ExecuteCommand(context);
            
            foreach (var k in values)
            {
                SOLRELIO.HART.HartParameter p = this._Response.Parameters.Find(k.Name);
                //Checks the reply parameter (Reply Parameter Definition)
                if (p != null)
                {
                    // An item whose name matches a reply parameter gets that parameter's value
                    // unchanged.
                    k.Value = p.Value;
                }
                else
                {
                    //Checks ExtendedReply Parameter (in this Sample "PvEventSeverity")
                    HartParameterTag tag = this._Tag.ExtendedReply.Find(k.Name);
                    if (tag != null)
                    {
                        //retrieving value from extended struct located in parameter with tag name from tag.Group
                        //All _ExtendedReplyParameter are created from a parameter.
                        p = this._Response.Parameters.Find(tag.Group);
                        object v = null;
                        // tag.Value is the shift count within the group parameter. For example, a
                        // group value of 0x1234 with tag.Value 4 becomes 0x123, and the mask below
                        // leaves 3. Convert.ToInt16 throws OverflowException for group values
                        // outside the Int16 range.
                        v = Convert.ToInt16(p.Value) >> Convert.ToInt16(tag.Value);
                        // Only the low four bits after the shift are kept, so the result is always
                        // 0 to 15.
                        v = Convert.ToInt16(v) & 0x0F;
                        k.Value = v;
                    }
                }
            }

            // The command status is returned, and diagnosticInfo stays null.
            return result;
        }

        #endregion
    }
}
