using System;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.HART;
using SOLRELIO.Util;

namespace SOLRELIO.HARTDTM
{
    /// <summary>
    /// Application of the HART DTMs: the device of the device definition reads and writes through a
    /// HART data source (the definition's data source of ConnectionType.HARTDTM), whose channel passes
    /// the HART transactions to the communication the frame hands the DTM (the registry's channel of
    /// that connection type). The product application validates the device (ValidateDevice).
    /// </summary>
    public abstract class HartDTMApplication : DTMApplication
    {
        protected HartDataSource _HartDataSource;

        protected HartDTMApplication(ILogger logger, AssemblyPackageInformation packageInfo)
            : base(logger, packageInfo)
        {
        }

        /// <summary>
        /// Builds the HART data source (not yet on a channel) and the client device with its FDA
        /// configuration; false when the definition lacks one of them.
        /// </summary>
        protected override bool CreateDevice()
        {
            DataSourceDefinition dataSourceDefinition = _DeviceDefinition.GetDataSource(Common.ConnectionType.HARTDTM);
            ClientDeviceDefinition clientDefinition = _DeviceDefinition.ClientDeviceDefinition;
            if (dataSourceDefinition == null || clientDefinition == null)
            {
                _Log.Error("HartDTMApplication::CreateDevice: the device definition lacks its " + Common.ConnectionType.HARTDTM + " data source or client device");
                return false;
            }

            NamedProperties connectionProperties = new NamedProperties();
            connectionProperties["CONNECTION_TYPE"] = Common.ConnectionType.HARTDTM;
            connectionProperties[ConnectionParams.ADDRESS] = "0";

            Type dataSourceType = _TypeLoader.LoadType(dataSourceDefinition.Type);
            _HartDataSource = dataSourceType == null ? null
                : Activator.CreateInstance(dataSourceType, connectionProperties, this, _Log) as HartDataSource;
            if (_HartDataSource == null)
            {
                _Log.Error("HartDTMApplication::CreateDevice: cannot create the data source " + dataSourceDefinition.Type);
                return false;
            }
            _HartDataSource.DataSourceDefinition = dataSourceDefinition;
            _HartDataSource.DeviceDefinition = _DeviceDefinition;
            _HartDataSource.ConfigurationPath = dataSourceDefinition.ConfigurationPath;

            return CreateClientDevice(clientDefinition, _HartDataSource);
        }

        /// <summary>
        /// Opens the registry's channel of ConnectionType.HARTDTM on the frame's communication; null
        /// gives the channel back.
        /// </summary>
        public override bool SetCommunication(IFdtCommunication communication)
        {
            if (_Channel != null)
            {
                _Channel.Dispose();
                _Channel = null;
            }
            if (communication == null)
            {
                return true;
            }

            ChannelDefinition channelDefinition = _DeviceRegistry.GetChannelDefinition(Common.ConnectionType.HARTDTM);
            Type channelType = channelDefinition == null ? null : _TypeLoader.LoadType(channelDefinition.Type);
            HartDtmChannel channel = channelType == null ? null : Activator.CreateInstance(channelType, _Log) as HartDtmChannel;
            if (channel == null)
            {
                _Log.Error("HartDTMApplication::SetCommunication: the registry names no HART DTM channel for " + Common.ConnectionType.HARTDTM);
                return false;
            }
            channel.Name = Common.ConnectionType.HARTDTM;
            channel.Communication = communication;
            _Channel = channel;
            return true;
        }

        /// <summary>
        /// Puts the data source on the channel and connects the channel to the device.
        /// </summary>
        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            if (_Channel == null)
            {
                diagnosticInfo = new DiagnosticInfo(StatusCode.Bad, "No communication");
                return StatusCode.Bad;
            }
            _HartDataSource.Initialize(_Channel);
            return _Channel.Connect(out diagnosticInfo);
        }

        /// <summary>
        /// Takes the data source off the channel; the channel disconnects when nothing holds it.
        /// </summary>
        public override void Disconnect()
        {
            if (_Channel != null)
            {
                _Channel.ReleaseChannel(_HartDataSource);
            }
        }
    }
}
