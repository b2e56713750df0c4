/*
 * Unpacks a reply in which the first ungrouped parameter holds a packed word and each later
 * ungrouped parameter is one bit of it, chosen by Position. The read path comes from
 * ModbusReadCommand. The first parameter keeps its CIP-decoded value, while the bits come from a
 * reordered copy of the same bytes.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;
using System;
using System.Collections;
using System.Linq;

namespace SOLRELIO.EthernetIP
{
    public class ModbusBitIndexReadCommand : ModbusReadCommand
    {
        public ModbusBitIndexReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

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

            BitArray bitArray = null;

            foreach (Parameter param in _Response)
            {

                if (param.Group != null)
                {
                    continue;
                }
                if (!firstHandled)
                {
                    firstHandled = true;
                    maximumIndex = Math.Max(maximumIndex, param.Index + noResponseDataLength + param.Length);

                    byte[] buf = new byte[param.Length];

                    // The length check compares against index plus the two-byte offset and the
                    // parameter length.
                    if (commandBuffer.Length < maximumIndex)
                    {
                        ok = false;
                        continue;
                    }

                    Array.Copy(commandBuffer, param.Index + noResponseDataLength, buf, 0, param.Length);

                    byte[] reverseBuf = new byte[buf.Length];

                    //Convert CompactLogix's parameter data type to BitArray for boolean 
                    int index = 0;

                    // For Length above 2, this loop swaps each byte pair and the Array.Reverse
                    // below then reverses the whole array. The effect is that 16-bit words change
                    // order while the bytes within each word keep theirs: [a,b,c,d] becomes
                    // [b,a,d,c], then [c,d,a,b]. Lengths of 1 or 2 are copied unchanged.
                    for (int i = 0; i < buf.Length; i++)
                    {
                        //Reverse bits order for 16bit
                        if (param.Length > 2)
                        {
                            index = (i % 2 == 0) ? (i + 1) : (i - 1);
                        }
                        else
                        {
                            index = i;
                        }
                        
                        reverseBuf[index] = buf[i];
                    }

                    if (param.Length > 2)
                    {
                        Array.Reverse(reverseBuf);
                    }

                    object value = PackUtil.UnpackCIP(buf, param, _Log, 1);

                    // BitArray numbers bits from the lowest bit of byte 0, so Position 0 is that
                    // bit and Position 9 is bit 1 of byte 1.
                    bitArray = new BitArray(reverseBuf);

                    param.Value = value;
                }
                else
                {
                    // bitArray stays null when the first parameter failed the length check, so
                    // later bit parameters keep their previous values.
                    if (bitArray != null)
                    {
                        param.Value = bitArray[param.Position];
                    }
                }
            }
            return ok;
        }
    }
}
