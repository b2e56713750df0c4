/*
 * Returns a connected Modbus channel for a set of connection properties. It builds an identity key
 * from the properties and reuses a channel registered under that key. Otherwise it creates the
 * channel type named by the application's channel definition for the connection type, initializes
 * it, names it and connects it.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class ModbusChannelProvider : IChannelProvider
    {
        #region IChannelProvider Members

        public SOLRELIO.Network.IChannel GetOrCreateChannel(OperationContext context, NamedProperties connectionProperties, IDPIApplication solrelioApplication, out DiagnosticInfo diagnosticInfo)
        {
            diagnosticInfo = null;

            // Any CONNECTION_TYPE containing lowercase "tcp" switches to the TCP identity, which
            // yields a different unique key.
            ChannelIdentity channelIdentity = new ModbusChannelIdentity(connectionProperties);

            if (connectionProperties.ContainsKey("CONNECTION_TYPE") && connectionProperties["CONNECTION_TYPE"].Contains("tcp"))
                channelIdentity = new ModbusTCPChannelIdentity(connectionProperties);

            SOLRELIO.Network.IChannel channel = ObjectRegistry.GetComponent(channelIdentity.UniqueKey, typeof(SOLRELIO.Network.IChannel)) as SOLRELIO.Network.IChannel;

            // The channel definition is looked up by connection type and is used only when a new
            // channel must be created.
            ChannelDefinition channelDefinition = solrelioApplication.DeviceRegistry.GetChannelDefinition(connectionProperties.GetFailSafeString("CONNECTION_TYPE"));

            if (channel == null)
            {
         
                    // Created by reflection with a new logger, passed as the single constructor
                    // argument.
                    channel = Activator.CreateInstance(solrelioApplication.TypeLoader.LoadType(channelDefinition.Type), new Logger(NLog.LogManager.GetCurrentClassLogger())) as SOLRELIO.Network.IChannel;
                    channel.Initialize(connectionProperties);
                    channel.Name = channelIdentity.UniqueKey;

                    // On a connect error the caller gets null and the diagnostic, and the channel
                    // is not registered, so the next call tries again.
                    if (StatusCode.IsError(channel.Connect(out diagnosticInfo)))
                    {
                       return null;
                    }

                    // Only non-TCP channels are registered, so each TCP request finds no cached
                    // channel and creates and connects a new one.
                    if (!connectionProperties["CONNECTION_TYPE"].Contains("tcp"))
                        ObjectRegistry.RegisterComponentInstance(channelIdentity.UniqueKey, typeof(SOLRELIO.Network.IChannel), channel);                    
              
            }

            return channel;
        }

        #endregion
    }
}
