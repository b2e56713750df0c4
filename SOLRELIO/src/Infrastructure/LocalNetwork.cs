/*
 * Implements a network channel whose finders and connectors come from ChannelFactory, built from
 * the connection string split into named properties. Poll initializes the finder and runs its Find
 * on a new thread, returning Good at once while the search goes on; callers follow the finder's
 * progress, as DeviceFinder does.
 */
using System;
using SOLRELIO.Connection;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Core;
using System.Threading;
using SOLRELIO.Util;

namespace SOLRELIO.Infrastructure
{
    public class LocalNetwork : INetworkChannel
    {
        public void Open(string connectionString)
        {
            
        }

        public void Close()
        {
        
        }

        public StatusCode Poll(string connectionString, IDPIApplication solrelioApplication, out SOLRELIO.Network.IDeviceFinder deviceFinder)
        {            
            deviceFinder = ChannelFactory.GetDeviceFinder(NamedProperties.Split(connectionString), solrelioApplication);
                        
            // When the factory gives no finder, the out value is null and Good is still returned.
            if (deviceFinder != null)
            {
                deviceFinder.Initialize(NamedProperties.Split(connectionString));
                // A new Thread is a foreground thread by default, so a running Find keeps the
                // process alive until it returns.
                var thread=new Thread(new ParameterizedThreadStart(RunPoll));
                thread.Start(deviceFinder);                   
            }

            return StatusCode.Good;
        }
        public StatusCode Connect(string connectionString, IDPIApplication solrelioApplication, out SOLRELIO.Network.IDataSourceConnector deviceConnector)
        {
            deviceConnector = ChannelFactory.GetDeviceConnector(NamedProperties.Split(connectionString), solrelioApplication);
            deviceConnector.Initialize(NamedProperties.Split(connectionString));
          
            return StatusCode.Good;
        }

        private void RunPoll(object obj)
        {
            IDeviceFinder deviceFinder = obj as IDeviceFinder;
            if (deviceFinder != null)
            {
                deviceFinder.Find();
            }         
        }
    }
}
