/*
 * Reads alert severities: the first response parameter holds the raw alert summary, and each later
 * parameter holds a 4-bit severity cut from it. A severity is reported only when its companion
 * ignore item reads false. Read runs the command, fetches all ignore items in one data-source
 * call, and then builds the results. Unpack fills the parameter values from the reply, decoding
 * the first ungrouped parameter and slicing nibbles for the rest. Both methods rely on
 * _Response[0] being the summary.
 */
using System;
using NLog;
using Logger = NLog.Logger;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.EthernetIP
{
    internal class ModbusAlertSeverityReadCommand : EthernetIPModbusCommand
    {
        public ModbusAlertSeverityReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            ItemValueResultCollection valueCheckItems = null;

            status = ExecuteCommand();

            if (StatusCode.IsGood(status))
            {
                DiagnosticInfoCollection tempGetByIgnoreItems;

                // This read runs only after a good command, and its status replaces the command
                // status. If it fails, every returned item carries that status and valueCheckItems
                // may stay null.
                status = _EthernetIPDataSource.Read(context, GetIgnoreItemCollection(), out valueCheckItems, out tempGetByIgnoreItems);
            }

            //decode each item from registers or coils.
            foreach (var item in itemsToRead)
            {
                ModbusParameter param = _Response.Find(x => x.Name == item.Name) as ModbusParameter;

                if (param != null)
                {
                    if (param.Name == _Response[0].Name)
                    {
                        ItemValueResult val = new ItemValueResult();
                        val.Name = param.Name;
                        val.Value = param.Value;
                        val.StatusCode = status;
                        values.Add(val);
                    }
                    else
                    {
                        ItemValueResult val = new ItemValueResult();
                        val.Name = param.Name;
                        // The value stays 0 when the ignore items are unavailable, when this
                        // parameter's ignore item is missing, or when it reads true.
                        val.Value = 0;

                        if(valueCheckItems != null)
                        {
                            if (valueCheckItems.Contains(param.IgnoreItem))
                            {
                                if (Convert.ToBoolean(valueCheckItems[param.IgnoreItem].Value) == false)
                                {
                                    val.Value = Convert.ToInt16(param.Value);
                                }
                            }
                        }

                        values.Add(val);
                    }
                }
            }

            return status;
        }

        public ItemCollection GetIgnoreItemCollection()
        {
            ItemCollection ItemsToRead = new ItemCollection();

            bool _IgnoreFirstItem = true;

            foreach (ModbusParameter param in _Response)
            {
                if(_IgnoreFirstItem)
                {
                    //The alert summary has no ignore item.
                    _IgnoreFirstItem = false;
                    continue;
                }

                // An item is added for every parameter after the first, including grouped ones,
                // even though Unpack skips grouped parameters.
                ItemsToRead.Add(new Item(param.IgnoreItem));
            }

            return ItemsToRead;
        }

        public override bool Unpack(byte[] commandBuffer)
        {
            Guard.CollectionNotNullOrEmpty(commandBuffer, "commandBuffer");

            bool ok = true;
            //[2] ReponseCode for UCMM(Unconnected Message) => 0x00(No Reponse Data)
            //[3] Reserved
            //[4] DataSize = 2 (Data for Reponse)
            int noResponseDataLength = 2; 
            int maximumIndex = 1;
            bool firstHandled = false;

            // The buffer is sized from the first response parameter and shared by all iterations.
            // Later parameters read their nibble from these bytes, so if the first decode fails
            // the length check they read zeros.
            Byte[] buf = new byte[_Response[0].Length];

            foreach (ModbusParameter param in _Response)
            {
                if (param.Group != null)
                {
                    continue;
                }

                if (!firstHandled)
                {
                    firstHandled = true;
                    // The copy needs Index plus the two-byte offset plus Length bytes. For
                    // example, Index 3 and Length 2 require at least 7 bytes and copy bytes 5 and
                    // 6.
                    maximumIndex = Math.Max(maximumIndex, param.Index + noResponseDataLength + param.Length);

                    if (commandBuffer.Length < maximumIndex)
                    {
                        ok = false;
                        continue;
                    }

                    Array.Copy(commandBuffer, param.Index + noResponseDataLength, buf, 0, param.Length);

                    object value = PackUtil.UnpackCIP(buf, param, _Log, 1);

                    param.Value = value;
                }
                else
                {
                    // MaskValue is a bit offset into buf. A value of 12 gives byte 1 and shift 4,
                    // so the result is (buf[1] >> 4) & 0x0f, the upper four bits of that byte.
                    int arrayIndex = Convert.ToInt16(Math.Floor((decimal)param.MaskValue / 8));
                    int shiftIndex = Convert.ToInt16((param.MaskValue % 8));
                    param.Value = (buf[arrayIndex] >> shiftIndex) & 0x0f;
                }

                
            }
            return ok;
        }
    }
}
