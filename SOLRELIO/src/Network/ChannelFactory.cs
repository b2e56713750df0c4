using System;
using System.Reflection;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Creates the channels, device finders and data source connectors of a connection. The
    /// connection properties name the CONNECTION_TYPE; the device registry's channel definition
    /// for it names the types to create:
    ///  - Type: the channel; a channel is shared by every data source on the same port
    ///    (PORT, IPADDRESS), unless ProviderType names an IChannelProvider that gets or creates it;
    ///  - DeviceFinderType: the device finder, built with (IDPIApplication, ILogger);
    ///  - DataSourceConnectorType: the connector, built with (IDPIApplication, ILogger).
    /// </summary>
    public static class ChannelFactory
    {
        /// <summary>
        /// The open channel for the connection, or a new one, initialized and connected. Returns
        /// null, with the reason in diagnosticInfo, when the connection type has no channel
        /// definition or the channel fails to connect.
        /// </summary>
        public static IChannel GetChannel(OperationContext context, NamedProperties connectionProperties,
            IDPIApplication solrelioApplication, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.ArgumentNotNull(solrelioApplication, "solrelioApplication");

            diagnosticInfo = null;

            ChannelDefinition channelDefinition = GetChannelDefinition(connectionProperties, solrelioApplication);
            if (channelDefinition == null)
            {
                diagnosticInfo = new DiagnosticInfo(StatusCode.Bad, "No channel definition for connection type " +
                                                    connectionProperties.GetFailSafeString("CONNECTION_TYPE"));
                return null;
            }

            if (!string.IsNullOrEmpty(channelDefinition.ProviderType))
            {
                IChannelProvider provider = Activator.CreateInstance(
                    solrelioApplication.TypeLoader.LoadType(channelDefinition.ProviderType)) as IChannelProvider;
                return provider.GetOrCreateChannel(context, connectionProperties, solrelioApplication, out diagnosticInfo);
            }

            string channelKey = channelDefinition.Type + "|" + connectionProperties.GetFailSafeString("PORT") +
                                "|" + connectionProperties.GetFailSafeString("IPADDRESS");

            IChannel channel = ObjectRegistry.GetComponent(channelKey, typeof(IChannel)) as IChannel;
            if (channel != null)
            {
                diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
                return channel;
            }

            Type channelType = solrelioApplication.TypeLoader.LoadType(channelDefinition.Type);
            ILogger logger = GetLogger(solrelioApplication);
            ConstructorInfo loggerConstructor = channelType.GetConstructor(new Type[] { typeof(ILogger) });
            channel = (loggerConstructor != null)
                ? loggerConstructor.Invoke(new object[] { logger }) as IChannel
                : Activator.CreateInstance(channelType) as IChannel;

            channel.Initialize(connectionProperties);
            channel.Name = channelKey;

            if (StatusCode.IsError(channel.Connect(out diagnosticInfo)))
            {
                logger.Error("ChannelFactory::GetChannel: Failed to connect channel " + channelKey);
                channel.Dispose();
                return null;
            }

            ObjectRegistry.RegisterComponentInstance(channelKey, typeof(IChannel), channel);
            return channel;
        }

        /// <summary>
        /// A new device finder for the connection, or null when the connection type has no
        /// channel definition.
        /// </summary>
        public static IDeviceFinder GetDeviceFinder(NamedProperties connectionProperties, IDPIApplication solrelioApplication)
        {
            ChannelDefinition channelDefinition = GetChannelDefinition(connectionProperties, solrelioApplication);
            if (channelDefinition == null)
            {
                return null;
            }

            return Activator.CreateInstance(solrelioApplication.TypeLoader.LoadType(channelDefinition.DeviceFinderType),
                                            solrelioApplication, GetLogger(solrelioApplication)) as IDeviceFinder;
        }

        /// <summary>
        /// A new data source connector for the connection, or null when the connection type has
        /// no channel definition.
        /// </summary>
        public static IDataSourceConnector GetDeviceConnector(NamedProperties connectionProperties, IDPIApplication solrelioApplication)
        {
            ChannelDefinition channelDefinition = GetChannelDefinition(connectionProperties, solrelioApplication);
            if (channelDefinition == null)
            {
                return null;
            }

            return Activator.CreateInstance(solrelioApplication.TypeLoader.LoadType(channelDefinition.DataSourceConnectorType),
                                            solrelioApplication, GetLogger(solrelioApplication)) as IDataSourceConnector;
        }

        private static ChannelDefinition GetChannelDefinition(NamedProperties connectionProperties, IDPIApplication solrelioApplication)
        {
            return solrelioApplication.DeviceRegistry.GetChannelDefinition(connectionProperties.GetFailSafeString("CONNECTION_TYPE"));
        }

        /// <summary>
        /// The application device's logger; before a device exists, a logger of its own.
        /// </summary>
        private static ILogger GetLogger(IDPIApplication solrelioApplication)
        {
            if (solrelioApplication.Device != null && solrelioApplication.Device.Logger != null)
            {
                return solrelioApplication.Device.Logger;
            }
            return new Util.Logger(NLog.LogManager.GetLogger(typeof(ChannelFactory).FullName));
        }
    }
}
