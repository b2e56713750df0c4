/*
 * Creates, tracks and tears down device objects for a server connection. ConnectDevice and Poll
 * each open a new LocalNetwork channel on the server URL and hand back a connector or a finder.
 * The three Setup methods turn a data source into an IDevice by loading the device type named in a
 * DeviceDefinition, registering it in the application container and resolving it. DeviceList,
 * keyed by device ID, is the shared record of connected devices: Setup methods read it to return
 * an existing device, AddConnectedDevice fills it, and the Disconnect methods and Close empty it,
 * stopping and disconnecting each device.
 */
using SOLRELIO.Common;
using SOLRELIO.Connection;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;
using System.Reflection;

namespace SOLRELIO.Infrastructure
{
    /// <summary>
    /// This class manages the connection to the server and used by the ConnectionModule
    /// </summary>
    public class ConnectionService : IConnectionService
    {
        /// <summary>
        /// Supplies the DeviceRegistry, TypeLoader and Container that the Setup methods depend on,
        /// and is passed to each channel's Connect and Poll.
        /// </summary>
        public IDPIApplication SOLRELIOApplication { get; set; }

        /// <summary>
        /// Keyed by device ID. Entries arrive only through AddConnectedDevice, since none of the
        /// Setup methods add the devices they build.
        /// </summary>
        public DeviceCollection DeviceList { get; protected set; }

        /// <summary>
        /// Close closes every channel held in this list before it disconnects the devices.
        /// </summary>
        private ServerConnectionList _ServerConnectionList = new ServerConnectionList();
        public ConnectionService(IDPIApplication solrelioApplication)
        {
            SOLRELIOApplication = solrelioApplication;
            DeviceList = new DeviceCollection();
        }
        /// <summary>
        /// Unknown IDs are ignored. The device is removed from the list before Stop and Disconnect
        /// run, so it is no longer listed even if either of them throws.
        /// </summary>
        public void DisconnectDevice(string deviceID)
        {
            Guard.StringNotNullOrEmpty(deviceID, "deviceID");
            if(DeviceList.Contains(deviceID))
            {
                var device = DeviceList[deviceID];
                DeviceList.Remove(deviceID);
                device.Stop();
                device.Disconnect();
            }
        }
        public DeviceCollection GetDevices()
        {
            return this.DeviceList;
        }
        public IDevice GetDevice(string deviceID)
        {
            if (DeviceList.Contains(deviceID))
            {
                return DeviceList[deviceID];
            }
            return null;
        }
        public void DisconnectAllDevices()
        {
            // Always takes index 0 because each DisconnectDevice call removes that entry. A
            // foreach over DeviceList would instead modify the collection it is enumerating.
            while(DeviceList.Count > 0)
            {
                DisconnectDevice(DeviceList[0].DeviceID);
            }
        }
        /// <summary>
        /// Reports list membership only; it does not ask the device whether its link is still up.
        /// </summary>
        public bool IsDeviceConnected(string deviceID)
        {
            if(DeviceList.Contains(deviceID))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The only member of this class that adds to DeviceList.
        /// </summary>
        public void AddConnectedDevice(IDevice clientDevice)
        {
            DeviceList.Add(clientDevice);
        }
        public void Close()
        {
            foreach(INetworkChannel channel in this._ServerConnectionList)
            {
                channel.Close();
            }
            // Channels are closed first, then devices are removed one at a time from the front, as
            // in DisconnectAllDevices.
            while(DeviceList.Count >0)
            {
                DisconnectDevice(DeviceList[0].DeviceID);
            }
        }


        /// <summary>
        /// Any exception from opening the channel or connecting becomes StatusCode.Bad. Otherwise
        /// the status comes from the channel's Connect, which also supplies the connector returned
        /// through deviceConnection.
        /// </summary>
        public StatusCode ConnectDevice(string serverUrl, string deviceConnectionString,out IDataSourceConnector deviceConnection)
        {
            StatusCode result = StatusCode.Bad;
            deviceConnection = null;
            try
            {
                // A new channel is created for each call, and this method does not keep a
                // reference to it.
                INetworkChannel channel = new LocalNetwork();
                if (channel != null)
                {
                    channel.Open(serverUrl);
                    result = channel.Connect(deviceConnectionString, this.SOLRELIOApplication, out deviceConnection);
                }

            }
            catch (Exception ex)
            {
                return StatusCode.Bad;
            }
            return result;
        }

        /// <summary>
        /// Returns null for a null data source or one without an Identity. Returns the listed
        /// device when its DeviceID is already in DeviceList. Otherwise the DeviceDefinition is
        /// fetched from the registry by Identity, and the device is built from its
        /// ClientDeviceDefinition.
        /// </summary>
        public IDevice SetupDevice(IDataSource dataSource)
        {
            if(dataSource == null)
            {
                return null;
            }
            if (dataSource.Identity == null)
            {
                return null;
            }
            if (DeviceList.Contains(dataSource.DeviceID))
            {
                return DeviceList[dataSource.DeviceID];
            }
            IDevice result = null;
            DeviceDefinition devices = this.SOLRELIOApplication.DeviceRegistry.GetDeviceDefinition(dataSource.Identity);
            
            string clientDeviceClassName = devices.ClientDeviceDefinition.Type;
            string clientDeviceConfigurationClassName = devices.ClientDeviceDefinition.DeviceConfigurationType;
            string clientDeviceConfigurationPath = devices.ClientDeviceDefinition.DeviceConfigurationPath;

            string fdaClientDeviceConfigurationClassName = devices.ClientDeviceDefinition.ConfigurationType;
            string fdaClientDeviceConfigurationPath = devices.ClientDeviceDefinition.ConfigurationPath;


            Type clientDeviceType = null;
            StatusCode statusCode = StatusCode.Bad;
            Type configurationDeviceType = null;
            Assembly deviceAssembly = null;
            try
            {
                // A load failure is caught and does not stop the method; the registrations and
                // Resolve below still run.
                this.SOLRELIOApplication.TypeLoader.Load(clientDeviceClassName, out clientDeviceType, out deviceAssembly);
                this.SOLRELIOApplication.TypeLoader.Load(clientDeviceConfigurationClassName, out configurationDeviceType, out deviceAssembly);
            }

            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
            }
            // The data source and the definition are registered before Resolve, which builds the
            // device from the type mapped to IDevice on the following line.
            this.SOLRELIOApplication.Container.RegisterInstance<IDataSource>(dataSource);
            this.SOLRELIOApplication.Container.RegisterInstance<DeviceDefinition>(devices);
            this.SOLRELIOApplication.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), clientDeviceType);
            try
            {
                // If Resolve or Initialize throws, the catch sets result back to null, so the
                // caller receives null.
                result = this.SOLRELIOApplication.Container.Resolve<IDevice>();
                if (result != null)
                {
                    statusCode = StatusCode.Good;
                    // Both paths are assigned before Initialize runs, so they are already in place
                    // during initialization.
                    result.DeviceConfigurationPath = clientDeviceConfigurationPath;
                    result.FDADeviceConfigurationPath = fdaClientDeviceConfigurationPath;
                    result.Initialize();
                    this.SOLRELIOApplication.Container.RegisterInstance<IDevice>(result.DeviceID, result);
                }
            }
            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
                result = null;
                DiagnosticInfo diag = new DiagnosticInfo();
                diag.StatusCode = statusCode;
                diag.AdditionalInfo = ex.Message;
            }

            return result;
        }
        /// <summary>
        /// Builds the UI-side device from UIDeviceDefinition using a definition supplied by the
        /// caller. Unlike SetupDevice, it does not consult DeviceList, so a new device is resolved
        /// even for an ID that is already listed. The FDA path still comes from the
        /// ClientDeviceDefinition.
        /// </summary>
        public IDevice SetupUIDevice(IDataSource dataSource, DeviceDefinition deviceDefinition)
        {
            if (dataSource == null)
            {
                return null;
            }

            if (deviceDefinition == null)
            {
                return null;
            }

            IDevice result = null;

            string uiDeviceClassName = deviceDefinition.UIDeviceDefinition.Type;
            string uiDeviceConfigurationClassName = deviceDefinition.UIDeviceDefinition.ConfigurationType;
            string uiDeviceConfigurationPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;

            string fdaClientDeviceConfigurationClassName = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string fdaClientDeviceConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;


            Type clientDeviceType = null;
            StatusCode statusCode = StatusCode.Bad;
            Type configurationDeviceType = null;
            Assembly deviceAssembly = null;
            try
            {
                this.SOLRELIOApplication.TypeLoader.Load(uiDeviceClassName, out clientDeviceType, out deviceAssembly);
                this.SOLRELIOApplication.TypeLoader.Load(uiDeviceConfigurationClassName, out configurationDeviceType, out deviceAssembly);
            }

            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
            }
            this.SOLRELIOApplication.Container.RegisterInstance<IDataSource>(dataSource);
            this.SOLRELIOApplication.Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            this.SOLRELIOApplication.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), clientDeviceType);
            try
            {
                result = this.SOLRELIOApplication.Container.Resolve<IDevice>();
                if (result != null)
                {
                    statusCode = StatusCode.Good;
                    // Here DeviceConfigurationPath takes the UI definition's ConfigurationPath,
                    // whereas SetupDevice uses the client definition's DeviceConfigurationPath.
                    result.DeviceConfigurationPath = uiDeviceConfigurationPath;
                    result.FDADeviceConfigurationPath = fdaClientDeviceConfigurationPath;
                    result.Initialize();
                    this.SOLRELIOApplication.Container.RegisterInstance<IDevice>(result.DeviceID, result);
                }
            }
            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
                result = null;
                DiagnosticInfo diag = new DiagnosticInfo();
                diag.StatusCode = statusCode;
                diag.AdditionalInfo = ex.Message;
            }

            return result;
        }
        /// <summary>
        /// Works like SetupDevice but with a definition supplied by the caller. It returns a listed
        /// device by DeviceID, loads only the client device type, and sets only
        /// FDADeviceConfigurationPath before Initialize.
        /// </summary>
        public IDevice SetupClientDevice(IDataSource dataSource, DeviceDefinition deviceDefinition)
        {
            if (dataSource == null)
            {
                return null;
            }
            if (deviceDefinition == null)
            {
                return null;
            }
            if (DeviceList.Contains(dataSource.DeviceID))
            {
                return DeviceList[dataSource.DeviceID];
            }
            IDevice result = null;

            string clientDeviceClassName = deviceDefinition.ClientDeviceDefinition.Type;
            string clientDeviceConfigurationClassName = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string fdaClientDeviceConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;


            Type clientDeviceType = null;
            StatusCode statusCode = StatusCode.Bad;
           
            Assembly deviceAssembly = null;
            try
            {
                this.SOLRELIOApplication.TypeLoader.Load(clientDeviceClassName, out clientDeviceType, out deviceAssembly);
                
            }

            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
            }
            this.SOLRELIOApplication.Container.RegisterInstance<IDataSource>(dataSource);
            this.SOLRELIOApplication.Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            this.SOLRELIOApplication.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), clientDeviceType);
            try
            {
                result = this.SOLRELIOApplication.Container.Resolve<IDevice>();
                if (result != null)
                {
                    statusCode = StatusCode.Good;
                    result.FDADeviceConfigurationPath = fdaClientDeviceConfigurationPath;
                    result.Initialize();
                    this.SOLRELIOApplication.Container.RegisterInstance<IDevice>(result.DeviceID, result);
                }
            }
            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
                DiagnosticInfo diag = new DiagnosticInfo();
                diag.StatusCode = statusCode;
                diag.AdditionalInfo = ex.Message;
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Opens a fresh channel like ConnectDevice and lets that channel fill finder. Unlike
        /// ConnectDevice, exceptions from Open or Poll are not caught here and reach the caller.
        /// </summary>
        public StatusCode Poll(string serverUrl, string deviceConnectionString, out IDeviceFinder finder)
        {
            StatusCode result = StatusCode.Bad;
            finder = null;
         
                INetworkChannel channel = new LocalNetwork();
                if (channel != null)
                {
                    channel.Open(serverUrl);
                    channel.Poll(deviceConnectionString, this.SOLRELIOApplication, out finder);
                }

      
            return result;
        }


    }
}
