/*
 * Writes alarm severity settings, either by storing the alarm index code on the data source or by
 * sending a HART command. When AlarmIndexCode is the only item, it is kept on _HartDataSource for
 * later commands and nothing is sent. When AlarmSeverityCode is the only item, that stored index
 * code is added to the items to write. Each request parameter is then filled from a written item,
 * from a written extended request item grouped under it, or from a data source read. The reply
 * parameters are rebuilt before ExecuteCommand runs.
 */
namespace SOLRELIO.HART
{
    using System;
    using SOLRELIO.Data;
    using SOLRELIO.Configuration;
    using SOLRELIO.Network;
    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using System.Linq;

    public class SeverityWriteHartCommand : HartCommand
    {
        public SeverityWriteHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public SeverityWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// The status returned is that of ExecuteCommand, except on the AlarmIndexCode-only path,
        /// which returns Good.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue value in itemsToWrite)
            {
                ItemResult res = new ItemResult(new ItemIdentifier(value.Name));
                results.Add(res);
            }

            if (itemsToWrite.Count == 1 && itemsToWrite.Contains("AlarmIndexCode"))
            {
                // Convert.ToInt32 gives 0 for a null value and throws for text that is not a
                // number.
                _HartDataSource.AlarmIndexCode = Convert.ToInt32(itemsToWrite["AlarmIndexCode"].Value);
                return result;
            }
            else
            {
                if (itemsToWrite.Count == 1 && itemsToWrite.Contains("AlarmSeverityCode"))
                {
                    ItemValue itemWCode = new ItemValue("AlarmIndexCode");
                    itemWCode.Value = _HartDataSource.AlarmIndexCode;

                    // The added item goes into the caller's collection after results were built,
                    // so it gets no entry in results.
                    itemsToWrite.Add(itemWCode);
                }
            }

            // The Severity Code Should now be set
            // Collect up any additional tags and odd balls

            ItemCollection itemsToRead = new ItemCollection();

            _Request.Parameters.Clear();
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                ItemValue itemValue = null;
                HartParameter param = null;

                if (itemsToWrite.Contains(paramTag.Name))
                {
                    itemValue = itemsToWrite[paramTag.Name];
                    param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                }
                else
                {
                    // A request parameter not written by name can take the value of a written
                    // extended request item whose Group names it. For example, with request tag G
                    // and extended request tag S whose Group is G, writing S = 5 sends G = 5.
                    HartParameterTag tag = _Tag.ExtendedRequest.Find(
                        delegate(HartParameterTag compareItem)
                        {
                            return compareItem.Group == paramTag.Name;
                        }
                        );
                    if (tag != null && itemsToWrite.Contains(tag.Name))
                    {
                        itemValue = new ItemValue(paramTag.Name);
                        itemValue.Value = itemsToWrite[tag.Name].Value;
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    }
                    else
                    {
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                        // read from the device
                        Item item = new Item(new ItemIdentifier(paramTag.Name));
                        // Parameters with neither source are read from the data source and filled
                        // below.
                        itemsToRead.Add(item);
                    }
                }

                if (itemValue != null)
                {
                    param.Value = itemValue.Value;
                }

                _Request.Parameters.Add(param);
            }

            if (itemsToRead.Count > 0)
            {
                ItemValueResultCollection valueCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection = null;

                // This read status is replaced by ExecuteCommand's status below. A failed read
                // therefore leaves those parameters without read values, but the command is still
                // sent.
                result = _HartDataSource.Read(context, itemsToRead, out valueCollection, out diagnosticInfoCollection);

                if (StatusCode.IsGood(result))
                {
                    foreach (HartParameter parameter in _Request.Parameters)
                    {
                        if (valueCollection.Contains(parameter.Name))
                        {
                            parameter.Value = valueCollection[parameter.Name].Value;

                        }
                    }
                }
            }




            // Reply parameters are rebuilt from the Reply tags, each with the tag's name, length
            // and data type.
            _Response.Parameters.Clear();
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(param);
            }

            result = ExecuteCommand(context);


            return result;
        }
    }
}
