using System;
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Class defining RTU Serial Modbus channel
    /// </summary>
    public class ModbusSerialRTUChannel : ModbusSerialChannelMaster
    {
        #region COnstructors
        public ModbusSerialRTUChannel(NamedProperties connectionProperties, ILogger logger)
            : base(connectionProperties, logger)
        {
        }

        public ModbusSerialRTUChannel(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Initialize the instance.
        /// </summary>
        /// <param name="connectionProperties">ConnectionProperties</param>
        public override void Initialize(NamedProperties connectionProperties)
        {
            // set the channel as rtu.
            this._TransmissionMode = ModbusTransmissionMode.Rtu;

            // now call the base implementation.
            base.Initialize(connectionProperties);
        }

        #endregion

        #region Protocol Implementation

        /// <summary>
        /// Implements the ProtocolLogic for rtu communication
        /// </summary>
        protected override FrameProcessStatus ProcessIncomingData()
        {
            // Each call deals with at most one field and moves to the next state; More asks to be
            // called again, and NotEnoughData leaves the state and cursor as they are so that the
            // same field is tried again once more bytes arrive.
            switch (this._FrameState)
            {
                case ModbusFrameState.None:
                    this._FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GenericRtuStartPattern);
                    _FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.SlaveAddress:
                    if (!this.HasRequiredData(1))
                        return FrameProcessStatus.NotEnoughData;

                    // The frame starts at the slave address byte; the CRC is computed from here.
                    this._FrameStart = this._ProcessCursorPosition;
                    // get the address bytes
                    this._ResponseFrame.SlaveAddress = this._DataBuffer[this._ProcessCursorPosition];
                    _ProcessCursorPosition++;

                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.FunctionCode:
                    if (!this.HasRequiredData(1))
                        return FrameProcessStatus.NotEnoughData;

                    var functionCode = this._DataBuffer[this._ProcessCursorPosition];
                    this._ResponseFrame.FunctionCode = functionCode;
                    _ProcessCursorPosition++;

                    try
                    {
                        // The start pattern is replaced by the sequence for this function code;
                        // unknown codes throw NotImplementedException and the frame is dropped.
                        this._FrameEnum = SOLRELIO.Modbus.ModbusFrameStateMap.GetEnumerator(functionCode);
                    }
                    catch (NotImplementedException ex)
                    {
                        this._Log.Exception("Invalid modbus function code ", ex);
                        return FrameProcessStatus.Error;
                    }

                    // special handling for invalid responses for 0x5 and 0x6.
                    if (this._ResponseFrame.FunctionCode == ModbusFunctionCode.WriteSingleCoil || this._ResponseFrame.FunctionCode == ModbusFunctionCode.WriteSingleRegister)
                    {
                        // For these single-write codes a length of 2 is preset, since their
                        // replies carry no byte-count field.
                        this._ResponseFrame.DataCount = 2;
                    }


                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.Address:
                    if (!this.HasRequiredData(2))
                        return FrameProcessStatus.NotEnoughData;

                    // get the address bytes
                    this._ResponseFrame.Address = (Int16)ModbusHelper.ConvertRtuToInt(this._DataBuffer, this._ProcessCursorPosition, 2);
                    this._ProcessCursorPosition += 2;

                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.RegisterCount:
                    if (!this.HasRequiredData(2))
                        return FrameProcessStatus.NotEnoughData;

                    // get the register count bytes
                    this._ResponseFrame.Quantity = (Int16)ModbusHelper.ConvertRtuToInt(this._DataBuffer, this._ProcessCursorPosition, 2);
                    this._ProcessCursorPosition += 2;

                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.Exception:
                    if (!this.HasRequiredData(1))
                        return FrameProcessStatus.NotEnoughData;

                    // An exception reply carries one code byte; the Data state then skips it, with
                    // the cursor not moved here.
                    this._ResponseFrame.DataCount = 1;
                    this._ResponseFrame.IsErrorFrame = true;

                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.DataCount:
                    if (!this.HasRequiredData(1))
                        return FrameProcessStatus.NotEnoughData;

                    this._ResponseFrame.DataCount = this._DataBuffer[this._ProcessCursorPosition];
                    this._ProcessCursorPosition++;
                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.ByteCount:
                    if (!this.HasRequiredData(1))
                        return FrameProcessStatus.NotEnoughData;

                    this._ResponseFrame.DataCount = this._DataBuffer[this._ProcessCursorPosition];
                    this._ProcessCursorPosition++;

                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.Data:
                    // DataCount comes from the ByteCount or DataCount field, or is preset for an
                    // exception or for codes 5 and 6; the payload is skipped and left in the
                    // buffer for the caller.
                    if (!this.HasRequiredData(this._ResponseFrame.DataCount))
                        return FrameProcessStatus.NotEnoughData;

                    this._ProcessCursorPosition += this._ResponseFrame.DataCount;

                    // move to the next state.
                    this._FrameEnum.MoveNext();
                    this._FrameState = this._FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.CheckByte:
                    if (!this.HasRequiredData(2))
                        return FrameProcessStatus.NotEnoughData;

                    // calculate and keep the value for comparison.
                    Int32 computedCheckSum = ModbusHelper.ModbusComputeRTUCRC(this._DataBuffer, (Int32)this._FrameStart, this._ProcessCursorPosition
                        - this._FrameStart);

                    // get the checksum from the frame.
                    this._ResponseFrame.CheckSum = (Int32)ModbusHelper.ConvertRtuToInt(this._DataBuffer, this._ProcessCursorPosition, 2);
                    this._ProcessCursorPosition += 2;
                    // some checks needs to be done
                    if (((byte[])this.CurrentRequest.Data)[1] != (this._ResponseFrame.FunctionCode & 0x7F))
                    {
                        // error state
                        return FrameProcessStatus.Error;
                    }

                    if (computedCheckSum != this._ResponseFrame.CheckSum)
                    {
                        // For function code 1 the frame state is left unchanged on a CRC mismatch;
                        // for every other code it moves to Error.
                        if (this._ResponseFrame.FunctionCode == ModbusFunctionCode.ReadCoils)
                        {
                            // error state
                            return FrameProcessStatus.Error;
                        }

                        // error state
                        this._FrameState = ModbusFrameState.Error;
                        return FrameProcessStatus.Error;
                    }

                    // if we are here all the check are pass so we have a valid frame.

                    // now move to the ready state.
                    this._FrameState = ModbusFrameState.Ready;
                    return FrameProcessStatus.Completed;
            }
            // should not come here regardless of what happens because we have covered all the enum values.
            throw new Exception();
        }
        #endregion

        #region Query Verification Methods

        /// <summary>
        /// Implementation for checking if a query is valid for this
        /// channel.
        /// </summary>
        /// <remarks>
        /// This method is only a sanity check and not an all check.
        /// Better check will be performed at the protocol level.
        /// Should be overridden by the derived protocol
        /// </remarks>
        /// <param name="query">Channel query.</param>
        /// <returns>Returns a bool value indicating if the query is valid or not.</returns>
        protected override bool IsValidRequest(IChannelQuery query)
        {
            // for rtu.
            var theBytes = query.Data as byte[];
            //do not respond to NULL requests
            if (theBytes == null) return false;
            // do not respond to blank requests.
            if (theBytes.Length == 0) return false;
            // do not respond to very small or large packets.
            if (theBytes.Length < 4 || theBytes.Length > 256) return false;

            // do a sanity check for the crc16.
            Int32 check = ModbusHelper.ModbusComputeRTUCRC(theBytes, 0, theBytes.Length - 2);
            // The CRC is read from the last two bytes as high byte then low byte, so the value
            // from ModbusComputeRTUCRC must be compared in that same order.
            if (((theBytes[theBytes.Length - 2] << 8) | theBytes[theBytes.Length - 1]) != check)
                return false;

            // seems like its all good as far as we know.
            return true;
        }

        #endregion
    }
}
