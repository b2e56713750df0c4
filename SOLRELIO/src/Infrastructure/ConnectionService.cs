/*
 * Keeps the application's list of live devices and builds new device objects from device
 * definitions. SetupDevice, SetupUIDevice and SetupClientDevice load a device type by name through
 * the application's TypeLoader and register the data source and definition in the application
 * container. Each then resolves an IDevice, sets its configuration paths, initializes it and
 * registers it in the container under its DeviceID. The setup methods never add to DeviceList;
 * AddConnectedDevice does that, and DisconnectDevice, DisconnectAllDevices and Close remove
 * devices again after stopping and disconnecting them. ConnectDevice and Poll each open a new
 * LocalNetwork channel on the given server URL and pass the connection string to it.
 */
namespace SOLRELIO.Infrastructure
{
    using SOLRELIO.Common;
    using SOLRELIO.Connection;
    using SOLRELIO.Core;
    using SOLRELIO.Network;
    using SOLRELIO.Util;
    using System;
    using System.Reflection;

    public class ConnectionService : IConnectionService
    {
        public IDPIApplication SOLRELIOApplication { get; set; }

        /// <summary>
        /// Looked up both by DeviceID and by position. GetDevices returns this same instance, so
        /// callers see and can change the live list.
        /// </summary>
        public DeviceCollection DeviceList { get; protected set; }

        private ServerConnectionList _ServerConnectionList = new ServerConnectionList();

        public ConnectionService(IDPIApplication solrelioApplication)
        {
            this.SOLRELIOApplication = solrelioApplication;

            this.DeviceList = new DeviceCollection();
        }

        public void DisconnectDevice(string deviceID)
        {
            // Guard rejects a null or empty ID before the lookup. An ID that is not in the list is
            // ignored.
            Guard.StringNotNullOrEmpty(deviceID, "deviceID");

            if (this.DeviceList.Contains(deviceID))
            {
                IDevice device = this.DeviceList[deviceID];
                
                // The device leaves the list before Stop and Disconnect run, so it is gone from
                // the list even if either of them throws.
                this.DeviceList.Remove(deviceID);

                device.Stop();
                device.Disconnect();
            }
        }

        public DeviceCollection GetDevices()
        {
            return this.DeviceList;
        }

        /// <summary>
        /// Returns null rather than throwing when the ID is not in the list.
        /// </summary>
        public IDevice GetDevice(string deviceID)
        {
            if (this.DeviceList.Contains(deviceID))
            {
                return this.DeviceList[deviceID];
            }

            return null;
        }

        public void DisconnectAllDevices()
        {
            // Each DisconnectDevice call removes the head entry, so the list shrinks by one per
            // pass. With three devices the loop runs three times and ends at zero.
            while (this.DeviceList.Count > 0)
            {
                this.DisconnectDevice(this.DeviceList[0].DeviceID);
            }
        }

        public bool IsDeviceConnected(string deviceID)
        {
            if (this.DeviceList.Contains(deviceID))
            {
                return true;
            }

            return false;
        }

        public void AddConnectedDevice(IDevice clientDevice)
        {
            // Any exception from Add is swallowed, so the caller cannot tell from here whether the
            // device joined the list. IsDeviceConnected can confirm it.
            try
            {
                this.DeviceList.Add(clientDevice);
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            // Each channel is closed on its own. A failure on one does not stop the other channels
            // or the device teardown that follows.
            foreach (INetworkChannel networkChannel in this._ServerConnectionList)
            {
                try
                {
                    networkChannel.Close();
                }
                catch (Exception)
                {
                }
            }

            // Same head-first teardown as DisconnectAllDevices, run after the channels are closed.
            while (this.DeviceList.Count > 0)
            {
                this.DisconnectDevice(this.DeviceList[0].DeviceID);
            }
        }

        public StatusCode ConnectDevice(string serverUrl, string deviceConnectionString, out IDataSourceConnector deviceConnection)
        {
            StatusCode statusCode = StatusCode.Bad;
            // deviceConnection is null before the channel is touched, so a throw from the
            // LocalNetwork constructor or from Open leaves it null and the result Bad.
            deviceConnection = null;

            try
            {
                // A new channel is created on every call, and this service does not keep a
                // reference to it.
                INetworkChannel networkChannel = new LocalNetwork();

                if (networkChannel != null)
                {
                    networkChannel.Open(serverUrl);

                    statusCode = networkChannel.Connect(deviceConnectionString, this.SOLRELIOApplication, out deviceConnection);
                }
            }
            catch (Exception)
            {
                // Any exception from Open or Connect becomes StatusCode.Bad and is not rethrown.
                return StatusCode.Bad;
            }

            return statusCode;
        }

        /// <summary>
        /// If DeviceList already holds a device for the data source's DeviceID, that device is
        /// returned. Otherwise a new device is built from the client part of the definition the
        /// registry gives for the data source's Identity. A null data source or a null Identity
        /// yields null.
        /// </summary>
        public IDevice SetupDevice(IDataSource dataSource)
        {
            if (dataSource == null)
                return null;

            if (dataSource.Identity == null)
                return null;

            if (this.DeviceList.Contains(dataSource.DeviceID))
                return this.DeviceList[dataSource.DeviceID];

            IDevice newDevice = null;

            DeviceDefinition deviceDefinition = this.SOLRELIOApplication.DeviceRegistry.GetDeviceDefinition(dataSource.Identity);
            string deviceTypeName = deviceDefinition.ClientDeviceDefinition.Type;
            string deviceConfigurationTypeName = deviceDefinition.ClientDeviceDefinition.DeviceConfigurationType;
            string deviceConfigurationPath = deviceDefinition.ClientDeviceDefinition.DeviceConfigurationPath;
            
            string fdaConfigurationTypeName = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string fdaConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            Type deviceType = null;
            StatusCode statusCode = StatusCode.Bad;

            Type deviceConfigurationType = null;

            Assembly deviceConfigurationTypeFile = null;

            try
            {
                // Load maps a type name to a Type. A throw from either call is caught, and setup
                // still goes on to register with whatever deviceType holds.
                this.SOLRELIOApplication.TypeLoader.Load(deviceTypeName, out deviceType, out deviceConfigurationTypeFile);
                this.SOLRELIOApplication.TypeLoader.Load(deviceConfigurationTypeName, out deviceConfigurationType, out deviceConfigurationTypeFile);
            }
            catch (Exception)
            {
                statusCode = StatusCode.Bad;
            }

            this.SOLRELIOApplication.Container.RegisterInstance<IDataSource>(dataSource);// The DataSource will be injected when the Device object resolved
            this.SOLRELIOApplication.Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            // IDevice is mapped to the type just loaded, so the Resolve below builds an instance
            // of that type.
            this.SOLRELIOApplication.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);

            try
            {
                newDevice = this.SOLRELIOApplication.Container.Resolve<IDevice>();

                if (newDevice != null)
                {
                    statusCode = StatusCode.Good;
                    // Both paths are in place before Initialize runs.
                    newDevice.DeviceConfigurationPath = deviceConfigurationPath; 
                    newDevice.FDADeviceConfigurationPath = fdaConfigurationPath; 
                newDevice.Initialize();

                    // After this the device can also be resolved from the container by its
                    // DeviceID, but it is still not in DeviceList.
                    this.SOLRELIOApplication.Container.RegisterInstance<IDevice>(newDevice.DeviceID, newDevice);
                }
            }
            catch (Exception exception)
            {
                // A throw from Resolve, Initialize or the registration makes the method return
                // null, even when a device object was already built.
                statusCode = StatusCode.Bad;
                newDevice = null;

                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();
                diagnosticInfo.StatusCode = statusCode;
                diagnosticInfo.AdditionalInfo = exception.Message;
            }

            return newDevice;
        }

        /// <summary>
        /// Unlike SetupDevice, this method takes the definition from the caller and does not check
        /// DeviceList. It reads the type, configuration type and configuration path from the UI
        /// part of the definition, while the FDA path still comes from the client part.
        /// </summary>
        public IDevice SetupUIDevice(IDataSource dataSource, DeviceDefinition deviceDefinition)
        {
            if (dataSource == null)
                return null;

            if (deviceDefinition == null)
                return null;

            IDevice newDevice = null;

            string deviceTypeName = deviceDefinition.UIDeviceDefinition.Type;
            string deviceConfigurationTypeName = deviceDefinition.UIDeviceDefinition.ConfigurationType;
            string deviceConfigurationPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;

            string fdaConfigurationTypeName = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string fdaConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            Type deviceType = null;
            StatusCode statusCode = StatusCode.Bad;

            Type deviceConfigurationType = null;

            Assembly deviceConfigurationTypeFile = null;

            try
            {
                this.SOLRELIOApplication.TypeLoader.Load(deviceTypeName, out deviceType, out deviceConfigurationTypeFile);
                this.SOLRELIOApplication.TypeLoader.Load(deviceConfigurationTypeName, out deviceConfigurationType, out deviceConfigurationTypeFile);
            }
            catch (Exception)
            {
                statusCode = StatusCode.Bad;
            }

            this.SOLRELIOApplication.Container.RegisterInstance<IDataSource>(dataSource);// The DataSource will be injected when the Device object resolved
             this.SOLRELIOApplication.Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            this.SOLRELIOApplication.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);

            try
            {
                newDevice = this.SOLRELIOApplication.Container.Resolve<IDevice>();

                if (newDevice != null)
                {
                    statusCode = StatusCode.Good;

                    newDevice.DeviceConfigurationPath = deviceConfigurationPath;
                    newDevice.FDADeviceConfigurationPath = fdaConfigurationPath;
                    newDevice.Initialize();

                    this.SOLRELIOApplication.Container.RegisterInstance<IDevice>(newDevice.DeviceID, newDevice);
                }
            }
            catch (Exception exception)
            {
                statusCode = StatusCode.Bad;
                newDevice = null;

                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();
                diagnosticInfo.StatusCode = statusCode;
                diagnosticInfo.AdditionalInfo = exception.Message;
            }

            return newDevice;
        }

        /// <summary>
        /// Like SetupDevice, it returns a device already in the list for the DeviceID. Otherwise it
        /// uses the caller's definition and loads only the client device type. The client
        /// ConfigurationPath becomes FDADeviceConfigurationPath, and DeviceConfigurationPath is
        /// left as the device sets it.
        /// </summary>
        public IDevice SetupClientDevice(IDataSource dataSource, DeviceDefinition deviceDefinition)
        {
            if (dataSource == null)
                return null;

            if (deviceDefinition == null)
                return null;

            if(this.DeviceList.Contains(dataSource.DeviceID))
                return this.DeviceList[dataSource.DeviceID];

            IDevice newDevice = null;
             string deviceTypeName = deviceDefinition.ClientDeviceDefinition.Type;
            string deviceConfigurationTypeName = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string deviceConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            Type deviceType = null;
            StatusCode statusCode = StatusCode.Bad;

            Assembly deviceConfigurationTypeFile = null;

            try
            {
                this.SOLRELIOApplication.TypeLoader.Load(deviceTypeName, out deviceType, out deviceConfigurationTypeFile);
            }
            catch (Exception)
            {
                statusCode = StatusCode.Bad;
            }

            this.SOLRELIOApplication.Container.RegisterInstance<IDataSource>(dataSource);
            this.SOLRELIOApplication.Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            this.SOLRELIOApplication.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);

            try
            {
                newDevice = this.SOLRELIOApplication.Container.Resolve<IDevice>();

                if (newDevice != null)
                {
                    statusCode = StatusCode.Good;
                    newDevice.FDADeviceConfigurationPath = deviceConfigurationPath;
                    newDevice.Initialize();

                    this.SOLRELIOApplication.Container.RegisterInstance<IDevice>(newDevice.DeviceID, newDevice);
                }
            }
            catch (Exception exception)
            {
                statusCode = StatusCode.Bad;
                newDevice = null;

                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();
                diagnosticInfo.StatusCode = statusCode;
                diagnosticInfo.AdditionalInfo = exception.Message;
            }

            return newDevice;
        }

        /// <summary>
        /// Opens a new LocalNetwork on the URL and lets it poll with the connection string, handing
        /// back the finder it produces. Unlike ConnectDevice, exceptions from the channel are not
        /// caught here.
        /// </summary>
        public StatusCode Poll(string serverUrl, string deviceConnectionString, out IDeviceFinder finder)
        {
            StatusCode statusCode = StatusCode.Bad;
            finder = null;

            INetworkChannel networkChannel = new LocalNetwork();

            if (networkChannel != null)
            {
                networkChannel.Open(serverUrl);

                networkChannel.Poll(deviceConnectionString, this.SOLRELIOApplication, out finder);
            }

            return statusCode;
        }
    }
}
