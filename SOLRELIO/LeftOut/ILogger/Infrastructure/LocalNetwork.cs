/*
 * Local INetworkChannel whose Open and Close do nothing. Poll gets a finder from ChannelFactory
 * for the parsed connection string, initializes it, starts its Find on a new thread and returns
 * Good at once, before any device is found. A null finder also yields Good. Connect gets a
 * connector the same way and initializes it.
 */
using System;
using SOLRELIO.Network;
using SOLRELIO.Connection;
using SOLRELIO.Common;
using SOLRELIO.Core;
using System.Threading;

namespace SOLRELIO.Infrastructure
{
    public class LocalNetwork : INetworkChannel
    {
        #region INetworkChannel Members

        public void Open(string connectionString)
        {
        }

        public void Close()
        {
        }

        public StatusCode Poll(string connectionString, IDPIApplication solrelioApplication, out IDeviceFinder deviceFinder)
        {
            deviceFinder = ChannelFactory.GetDeviceFinder(NamedProperties.Split(connectionString), solrelioApplication);


            if (deviceFinder != null)
            {
                deviceFinder.Initialize(NamedProperties.Split(connectionString));
                // Find runs off the calling thread; progress is read from the finder itself, as
                // DeviceFinder does through IsInProgress.
                Thread pollingThread = new Thread(new ParameterizedThreadStart(RunPoll));
                pollingThread.Start(deviceFinder);
            }

            return StatusCode.Good;
        }

        public StatusCode Connect(string connectionString, IDPIApplication solrelioApplication, out IDataSourceConnector deviceConnector)
        {
            deviceConnector = ChannelFactory.GetDeviceConnector(NamedProperties.Split(connectionString),solrelioApplication);
            deviceConnector.Initialize(NamedProperties.Split(connectionString));
            return StatusCode.Good;
        }

        private void RunPoll(object obj)
        {
            IDeviceFinder pollDataFinder = obj as IDeviceFinder;
            if (pollDataFinder !=null)
            {
                pollDataFinder.Find();
            }
        }

        #endregion
    }
}
