/*
 * Declares the contracts of the Modbus layer. A data source reads and writes single items, item
 * collections or ready frames, and each call returns a StatusCode and fills result and diagnostic
 * out parameters. A device configuration resolves command definitions by name or by address and
 * location type. Builder and parser interfaces turn items into frames and frames into bytes and
 * back.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Data source interface specifically defined for Modbus.
    /// </summary>
    public interface IModbusDataSource : IDataSource, IDisposable
    {
        StatusCode Read(OperationContext context,
                        ModbusItem item,
                        out ModbusItemValueResult result,
                        out DiagnosticInfo info);

        StatusCode Write(OperationContext context,
                        ModbusItemValue item,
                        out ModbusItemResult result,
                        out DiagnosticInfo info);

        StatusCode Read(OperationContext context,
                        ModbusItemCollection itemCollection,
                        out ModbusItemValueResultCollection resultCollection,
                        out DiagnosticInfoCollection infoCollection);

        StatusCode Write(OperationContext context,
                        ModbusItemValueCollection itemCollection,
                        out ModbusItemResultCollection resultCollection,
                        out DiagnosticInfoCollection infoCollection);

        /// <summary>
        /// The frame overloads take a finished request frame and return the device's response
        /// frame, so no item-to-frame building is involved.
        /// </summary>
        StatusCode Read(OperationContext context,
                        ModbusFrame reqFrame,
                        out ModbusFrame resFrame,
                        out DiagnosticInfo diagnosticInfo);

        StatusCode Write(OperationContext context,
                        ModbusFrame reqFrame,
                        out ModbusFrame resFrame,
                        out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// Converters and commands are looked up by name. The write frame builder passes a tag's
        /// DataType, and ReadCommand passes a tag's DeviceToHostConverter.
        /// </summary>
        IHostToDeviceConverter GetHostToDeviceConvertor(string name);
        IDeviceToHostConverter GetDeviceToHostConvertor(string name);

        IReadCommand GetReadCommand(string name);
        IWriteCommand GetWriteCommand(string name);

        void Initialize();
        /// <summary>
        /// ReadCommand resolves every requested item name through this configuration before
        /// building Modbus items.
        /// </summary>
        IModbusDeviceConfiguration ModbusConfiguration { get; }
        string ConfigurationPath { get; set; }
        NamedProperties ConnectionProperties { get; set; }
        /// <summary>
        /// The slave address used for requests. The TCP device finder sets it to 0 when a search
        /// starts and reports it as the current poll address.
        /// </summary>
        int Address { get; set; }
    }
    /// <summary>
    /// Device configuration that supports Modbus data item definitions.
    /// </summary>
    public interface IModbusDeviceConfiguration : IConfiguration, IDisposable
    {
        void Initialize();
        ModbusCommandDefinition GetDataItemDefinition(string name);

        /// <summary>
        /// This overload looks up a definition by register address and location type instead of by
        /// name.
        /// </summary>
        ModbusCommandDefinition GetDataItemDefinition(int address, LocationType locationType);

        TaskDefinition GetTaskDefinition(string taskName);
    }
    public interface IModbusMessageBuilder
    {
        /// <summary>
        /// BuildMessage and Parse are the two directions of one mapping: frame to bytes, and bytes
        /// to frame.
        /// </summary>
        byte[] BuildMessage(ModbusFrame frame);
    }
    public interface IModbusMessageParser
    {
        ModbusFrame Parse(byte[] buffer);
    }
    public interface IModbusReadRequestFrameBuilder
    {
        /// <summary>
        /// Read builders take bare items and write builders take items with values; both need the
        /// slave address.
        /// </summary>
        ModbusFrame BuildFrame(int address, ModbusItem item);
        ModbusFrame BuildFrame(int address, ModbusItemCollection itemCollection);
    }
    public interface IModbusWriteRequestFrameBuilder
    {
        ModbusFrame BuildFrame(int address, ModbusItemValue item);
        ModbusFrame BuildFrame(int address, ModbusItemValueCollection itemCollection);
    }
    /// <summary>
    /// The three DTR line modes: off, on, or used for handshaking.
    /// </summary>
    public enum DTRControlFlows
    {
        disable,
        enable,
        handshake
    }
}
