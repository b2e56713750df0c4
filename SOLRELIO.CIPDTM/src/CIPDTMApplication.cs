using System;
using Jigfdt.Fdt100;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.EthernetIP;
using SOLRELIO.Network;

namespace SOLRELIO.CIPDTM
{
    /// <summary>
    /// Application of the EtherNet/IP (CIP) DTMs: the device of the device definition reads and
    /// writes through an EtherNet/IP data source (the definition's data source of the connection type
    /// "solrelio.dtm.ethernetip"), whose channel passes each CIP frame as a transaction to the
    /// communication the frame hands the DTM. The product application validates the device
    /// (ValidateDevice).
    /// </summary>
    public abstract class CIPDTMApplication : DTMApplication
    {
        /// <summary>
        /// Connection type of the EtherNet/IP channel through the FDT frame.
        /// </summary>
        public const string ConnectionType = "solrelio.dtm.ethernetip";

        protected new Logger _Log;
        protected EthernetIPDataSource _EthernetDataSource;

        protected CIPDTMApplication(Logger logger, AssemblyPackageInformation packageInfo)
            : base(new SOLRELIO.Util.Logger(logger), packageInfo)
        {
            _Log = logger;
        }

        /// <summary>
        /// Builds the EtherNet/IP data source (not yet on a channel) and the client device with its
        /// FDA configuration; false when the definition lacks one of them.
        /// </summary>
        protected override bool CreateDevice()
        {
            DataSourceDefinition dataSourceDefinition = _DeviceDefinition.GetDataSource(ConnectionType);
            ClientDeviceDefinition clientDefinition = _DeviceDefinition.ClientDeviceDefinition;
            if (dataSourceDefinition == null || clientDefinition == null)
            {
                _Log.Error("CIPDTMApplication::CreateDevice: the device definition lacks its " + ConnectionType + " data source or client device");
                return false;
            }

            NamedProperties connectionProperties = new NamedProperties();
            connectionProperties["CONNECTION_TYPE"] = ConnectionType;

            Type dataSourceType = _TypeLoader.LoadType(dataSourceDefinition.Type);
            _EthernetDataSource = dataSourceType == null ? null
                : Activator.CreateInstance(dataSourceType, connectionProperties, this, _Log) as EthernetIPDataSource;
            if (_EthernetDataSource == null)
            {
                _Log.Error("CIPDTMApplication::CreateDevice: cannot create the data source " + dataSourceDefinition.Type);
                return false;
            }
            _EthernetDataSource.DataSourceDefinition = dataSourceDefinition;
            _EthernetDataSource.DeviceDefinition = _DeviceDefinition;
            _EthernetDataSource.ConfigurationPath = dataSourceDefinition.ConfigurationPath;

            return CreateClientDevice(clientDefinition, _EthernetDataSource);
        }

        /// <summary>
        /// Opens an EtherNet/IP channel on the frame's communication; null gives the channel back.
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

            _Channel = new EthernetIPDtmChannel(base._Log) { Communication = communication, Name = ConnectionType };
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
            _EthernetDataSource.Initialize(_Channel);
            return _Channel.Connect(out diagnosticInfo);
        }

        /// <summary>
        /// Takes the data source off the channel; the channel disconnects when nothing holds it.
        /// </summary>
        public override void Disconnect()
        {
            if (_Channel != null)
            {
                _Channel.ReleaseChannel(_EthernetDataSource);
            }
        }
    }
}
