/*
 * Writes alarm data with one HART command built from the request tags. A lone AlarmIndexCode write
 * is only stored on the HART data source, and a lone AlarmSeverityCode write is completed with
 * that stored index. Each request parameter takes a written value, either directly by name or
 * through an extended request tag whose Group names it. Any parameter without such a value is read
 * from the device before the command is sent.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// 写入报警数据
    /// </summary>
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

        #region ICommand<ItemValueCollection,ItemResultCollection> 成员

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            // 设置结果集
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult itemResult = new ItemResult(new ItemIdentifier(item.Name));
                results.Add(itemResult);
            }

            if (itemsToWrite.Count == 1)
            {
                if (itemsToWrite.Contains("AlarmIndexCode"))
                {
                    // Convert.ToInt32 turns null into 0 and throws on values it cannot convert.
                    // Nothing is sent to the device, and the item results get no status here.
                    _HartDataSource.AlarmIndexCode = Convert.ToInt32(itemsToWrite["AlarmIndexCode"].Value);
                    return result;
                }
                else if (itemsToWrite.Contains("AlarmSeverityCode"))
                {
                    // This adds to the caller's collection, so the stored index is written along
                    // with the severity and stays in itemsToWrite after the call.
                    itemsToWrite.Add(new ItemValue("AlarmIndexCode") { Value = _HartDataSource.AlarmIndexCode });
                }
            }

            // 初始化请求参数集合
            ItemCollection itemsToRead = new ItemCollection();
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
                    // Only the first extended request tag whose Group equals this parameter's name
                    // is considered; its written value is used under the request parameter's own
                    // name.
                    HartParameterTag subParamTag = _Tag.ExtendedRequest.Find(compareItem => compareItem.Group == paramTag.Name);
                    if (subParamTag != null && itemsToWrite.Contains(subParamTag.Name))
                    {
                        itemValue = new ItemValue(paramTag.Name);
                        itemValue.Value = itemsToWrite[subParamTag.Name].Value;
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    }
                    else
                    {
                        // The parameter is still added now, in request order, and gets its value
                        // from the read below.
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                        Item item = new Item(new ItemIdentifier(paramTag.Name));
                        itemsToRead.Add(item);
                    }
                }

                if (itemValue != null)
                {
                    param.Value = itemValue.Value;
                }

                // Parameters are appended to the request collection in the order of the request
                // tags.
                _Request.Parameters.Add(param);
            }

            // 读取写命令所需的当前数据
            if (itemsToRead.Count > 0)
            {
                ItemValueResultCollection resultCollection = null;
                DiagnosticInfoCollection diagCollection = null;

                result = _HartDataSource.Read(context, itemsToRead, out resultCollection, out diagCollection);

                // Read values are applied only when the read is good, and a failed read is
                // returned without sending the command. A good read status is then replaced by
                // the status of the command itself.
                if (!StatusCode.IsGood(result))
                {
                    return result;
                }
                else
                {
                    // Only read values with a matching name are copied; other parameters keep the
                    // value they already have.
                    foreach (HartParameter param in _Request.Parameters)
                    {
                        if (resultCollection.Contains(param.Name))
                        {
                            param.Value = resultCollection[param.Name].Value;
                        }
                    }
                }
            }

            // 初始化响应参数集合
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(param);
            }

            //执行写命令
            result = ExecuteCommand(context);

            return result;
        }

        #endregion
    }
}
