/*
 * Writes items to a HART device in one transaction. Each item is matched to a request parameter by
 * its own name or, failing that, through the Group of the extended-request tag with the same name.
 * The tag's fixed Value, when such a tag exists, replaces the written value. The single-item write
 * wraps the collection write, and reads throw.
 */
using System;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class FixedValueWriteHartCommand : HartCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">logger</param>
        public FixedValueWriteHartCommand(ILogger logger) : base(logger) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">IDataSource</param>
        /// <param name="tag">HartCommandDefinition</param>
        /// <param name="logger">ILogger</param>
        public FixedValueWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger) : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // This throws instead of returning the base class's BadNotSupported status.
            throw new NotSupportedException();
        }

        #region Overrides

        /// <summary>
        /// Write
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode statCode = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            // The single item is wrapped in a collection so the collection overload does the work.
            // Its first result and first diagnostic are then unwrapped.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);

            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection iDiagnosticInfo = new DiagnosticInfoCollection();

            statCode = Write(context, itemsToWrite, out resultCollection, out iDiagnosticInfo);

            if ((resultCollection != null) && (resultCollection.Count > 0))
                result = resultCollection[0];

            if ((iDiagnosticInfo != null) && (iDiagnosticInfo.Count > 0))
                diagnosticInfo = iDiagnosticInfo[0];

            return statCode;
        }

        /// <summary>
        /// Write Multiple Values
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // The request parameters are rebuilt from the Request tags, with their configured
            // values, on every call, so values from an earlier write do not carry over.
            _Request.Parameters = GetWriteParameterCollection();

            foreach (ItemValue itemValue in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(itemValue.Name));
                resultCollection.Add(result);

                // When an extended-request tag shares the item's name, its fixed Value wins over
                // the written value. For example, if item "Reset" is written with 5 and its tag
                // has Value 1 and Group "Cmd", the parameter "Cmd" gets 1.
                HartParameterTag param = _Tag.ExtendedRequest.Find(delegate(HartParameterTag compareItem) { return compareItem.Name == itemValue.Name; });
                HartParameter requestParam = _Request.Parameters.Find(itemValue.Name);
                // A request parameter that matches the item's name directly takes priority over
                // the tag's Group.
                if (requestParam == null && param != null)
                {
                    requestParam = _Request.Parameters.Find(param.Group);
                }

                // Items that match no parameter are skipped, but their ItemResult was still added
                // above.
                if (requestParam != null)
                {
                    requestParam.Value = param == null ? itemValue.Value : param.Value;
                }

            }
            // The response layout is rebuilt from the Reply tags before sending, so Unpack knows
            // how to split the reply bytes.
            _Response.Parameters.Clear();
            foreach (HartParameterTag parm in _Tag.Reply)
            {
                HartParameter hartParam = new HartParameter(parm.Name, parm.Length, parm.DataType);
                _Response.Parameters.Add(hartParam);
            }
            // All items go out in one device transaction. The per-item results are not updated
            // from its status.
            statCode = ExecuteCommand(context);
            return statCode;
        }

        #endregion
    }
}
