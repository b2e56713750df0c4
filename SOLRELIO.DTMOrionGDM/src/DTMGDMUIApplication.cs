using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.Util;
using Jigfdt.Fdt100;
using System;
using System.IO;
namespace SOLRELIO.DTMOrionGDM
{
    /// <summary>
    /// UIApplication for GDM, Resolving the components for GDM Device
    /// </summary>
    public class DTMGDMUIApplication : DTMUIApplication
    {
        #region DataMembers
        /// <summary>
        /// Reference variable to the DTM Interface BOs
        /// </summary>        
        private IGDMDeviceDtm _DtmBO;

        /// <summary>
        /// Initializes a new instance of the DTMGDMUiApplication class.
        /// </summary>
        /// <param name="dtmBO">SOLRELIO Product bussiness logic object</param>
        /// <param name="logger">Represents Logger Object</param>
        /// <param name="invokeID">Unique key for tracking SOLRELIO.Network.DataSource instance</param>
        /// <param name="packageInfo">represents assembly package information</param>
        public DTMGDMUIApplication(IGDMDeviceDtm dtmBO, ILogger logger, string invokeID, SOLRELIO.Core.AssemblyPackageInformation packageInfo)
            : base(logger, invokeID, packageInfo)
        {
            // A null DTM object is tolerated. Every forwarding member below then returns a default
            // such as false, an empty string, 0 or null.
            _DtmBO = dtmBO;
            if (_DtmBO != null)
            {
                // The device tag read here is later used as the registry key in
                // BuildDevice(string).
                _DeviceTag = _DtmBO.GetDeviceDTMName();
                _LanguageID = _DtmBO.GetLanguageID();
            }
            else
            {
                _Log.Error("DTMGDMUIApplication :: Result is Null");
            }
        }

        /// <summary>
        /// Building up for the device.
        /// Construct the device
        /// </summary>
        /// <returns>A boolean value indicating device is built or not</returns>
        public override bool BuildDevice()
        {
            bool retVal = true;
            NamedProperties connectionProperties = new NamedProperties();
            // The data source must exist before either build path runs, because
            // BuildDevice(string) returns false when it is null.
            connectionProperties["CONNECTION_TYPE"] = "solrelio.dtm.hart";
            this._DataSource = new DTMGDMDataSource(this, _Log);
            this._DataSource.ConnectionProperties = connectionProperties;
            if (_DtmBO != null)
            {
                int softwareRevision;
                // A revision that is missing or not a number falls back to the base build.
                // Example: "18" selects the "GDM" build, while "17" or "abc" selects the base
                // build.
                retVal = (Int32.TryParse(_DtmBO.GetApplicationData("SoftwareRevision"), out softwareRevision) && softwareRevision > 17) ? this.BuildDevice("GDM") : base.BuildDevice();
            }
            // The factory is set again after either build path, when a device exists; without a
            // device the build has failed.
            if (_Device != null)
            {
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
            }
            else
            {
                retVal = false;
            }
            if (retVal == false)
            {
                _Log.Error("DTMGDMUIApplication::BuildDevice: BuildDevice Operation is Failed, returning false.");
            }
            return retVal;
        }

        /// <summary>
        /// Building up for the device.
        /// Construct the device
        /// </summary>
        /// <param name="deviceName">DeviceName</param>
        /// <returns>A boolean value indicating device is built or not</returns>
        public bool BuildDevice(string deviceName)
        {
            bool retVal = false;

            if (this._DataSource == null)
            {
                return retVal;
            }

            // Initialize loads the package and device registry for the given name. Without them
            // nothing below can resolve.
            retVal = this.Initialize(deviceName);

            if (retVal == false)
            {
                this._Log.Error("DTMUIApplication::BuildDevice: Failed to Intialize _Package or _DeviceRegistry, Returning False");
                return retVal;
            }

            this.LoadResourceProvider();

            // Determine the device type.
            DeviceDefinition deviceDefinition = this.DeviceRegistry.GetDeviceDefinition(_DeviceTag);
            // A missing definition is logged and reported as failure.
            if (deviceDefinition == null)
            {
                this._Log.Error("DTMUIApplication::BuildDevice: DeviceDefinition is NULL");
                return false;
            }
            var uiType = deviceDefinition.UIDeviceDefinition.Type;
            var userInterfaceConfigurationType = deviceDefinition.UIDeviceDefinition.ConfigurationType;
            var userInterfaceConfigurationPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;

            var clientInterfaceConfigurationType = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            var clientInterfaceConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            // Construct the device specific object type.
            Type deviceType = null;
            System.Reflection.Assembly assembly = null;
            if (this._TypeLoader == null)
            {
                this._Log.Error("DTMUIApplication :: BuildDevice: TypeLoader Object is NULL");
                return false;
            }

            // The UI type name from the definition is loaded from its assembly through the type
            // loader.
            this._TypeLoader.LoadFrom(uiType, out deviceType, out assembly);
            if (deviceType == null)
            {
                this._Log.Error("DTMUIApplication :: BuildDevice: deviceType Object is NULL");
                return false;
            }

            // A null container is only logged. The next line would then throw.
            if (Container == null)
            {
                this._Log.Error("DTMUIApplication :: BuildDevice: Container Object is NULL");
            }

            // Register the device instance with the container.
            this.Container.RegisterInstance<IDataSource>(this._DataSource);
            this.Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            // The device type is registered against IDevice so the container can inject the data
            // source and definition registered just above.
            this.Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);
            this._Device = base.Container.Resolve<IDevice>();
            if (Device != null)
            {
                this._Device.DeviceConfigurationPath = userInterfaceConfigurationPath;
                this._Device.FDADeviceConfigurationPath = clientInterfaceConfigurationPath;
                if (!String.IsNullOrEmpty(deviceDefinition.ClientDeviceDefinition.ResourcePath))
                {
                    this._Device.ResourcePath = deviceDefinition.ClientDeviceDefinition.ResourcePath;
                }
                this._Device.Initialize();
                // Only devices above software revision 17 are built here (BuildDevice): as the DTM does
                // (OrionHartDTMApplication.LoadConfigurations), their V1 client configuration is loaded over V0.
                this._Device.FDADeviceConfiguration.Load(clientInterfaceConfigurationPath.Replace('0', '1'));
                // The resolved device is registered again under the device tag, so it can be
                // looked up by name.
                base.Container.RegisterInstance<IDevice>(_DeviceTag, Device);
                this._Device.ControlFactory = new DtmDeviceControlFactory(_Log);
                this._Device.ResourceProvider = this.ResourceProvider;
                // The user level comes from the frame, and is 0 when there is no DTM object.
                this._Device.UserLevel = this.GetUserLevel();
                retVal = true;
            }
            else
            {
                retVal = false;
                this._Log.Error("DTMUIApplication::BuildDevice: Failed to create Dtm Dummy device Object");
            }
            return retVal;
        }

        /// <summary>
        /// UnRegisters the Hart ActiveX
        /// </summary>
        public override void UnRegisterActiveX()
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.UnRegisterActiveX(this._InvokeID);
            }
        }

        /// <summary>
        /// Saves data Request
        /// </summary>
        /// <returns>True/False</returns>
        public override bool SaveRequest()
        {
            if (this._DtmBO == null)
            {
                return false;
            }
            else
            {
                return this._DtmBO.SaveRequest();
            }
        }

        /// <summary>
        /// Register ActiveX.
        /// </summary>
        /// <param name="activeXCtrol">AxtiveX Control</param>
        public override void RegisterActiveX(object activeXCtrol)
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.RegisterActiveX(this._InvokeID, activeXCtrol);
            }
        }

        /// <summary>
        /// Locks database.
        /// </summary>
        /// <returns>True if the command successful else false</returns>
        public override bool LockDataSet()
        {
            if (this._DtmBO == null)
            {
                return false;
            }
            else
            {
                return this._DtmBO.LockDataSet();
            }
        }

        /// <summary>
        /// Unlocks databse.
        /// </summary>
        /// <returns>True if the command successful else false</returns>
        public override bool UnLockDataSet()
        {
            if (this._DtmBO == null)
            {
                return false;
            }
            else
            {
                return this._DtmBO.UnlockDataSet();
            }
        }

        /// <summary>
        /// Gets the absolute path for schema
        /// </summary>
        /// <returns>Schema path</returns>
        public override string GetSchemaPath()
        {
            if (this._DtmBO == null)
            {
                return string.Empty;
            }
            else
            {
                return this._DtmBO.GetSchemaPath();
            }
        }

        /// <summary>
        /// Get File Absolute Path.
        /// </summary>
        /// <param name="filename">Name of the file for which absolute path is needed</param>
        /// <returns>Absolute path of the file</returns>
        public override string GetFileAbsolutePath(string filename)
        {
            if (this._DtmBO == null)
            {
                return string.Empty;
            }
            else
            {
                return this._DtmBO.GetFileAbsolutePath(filename);
            }
        }

        /// <summary>
        /// Closes ActiveX Control.
        /// </summary>
        public override void CloseActiveXControl()
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.CloseActiveXControlByInvokeID(this._InvokeID);
            }
        }

        /// <summary>
        /// End Auditing.
        /// </summary>
        /// <returns>True/False</returns>
        public override bool EndAuditSequence()
        {
            if (this._DtmBO == null)
            {
                return false;
            }
            else
            {
                return this._DtmBO.EndAuditSequence();
            }
        }

        /// <summary>
        /// Start auditing.
        /// </summary>
        /// <returns>True/False</returns>
        public override bool StartAuditSequence()
        {
            if (this._DtmBO == null)
            {
                return false;
            }
            else
            {
                return this._DtmBO.StartAuditSequence();
            }
        }

        /// <summary>
        /// Audit Trail Event.
        /// </summary>
        /// <param name="auditTrialXml">Audit Trial Xml</param>
        public override void AuditTrailEvent(string auditTrialXml)
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.AuditTrailEvent(auditTrialXml);
            }
        }

        /// <summary>
        /// Get User Level
        /// </summary>
        /// <returns>User Level</returns>
        public override int GetUserLevel()
        {
            int level = 0;
            if (this._DtmBO != null)
            {
                level = this._DtmBO.GetUserLevel();
            }

            return level;
        }

        /// <summary>
        /// Gets the FDT frame container.
        /// </summary>
        /// <returns>FDT frame container</returns>
        public override IFdtContainer GetFrameContainer()
        {
            IFdtContainer result = null;

            if (this._DtmBO != null)
            {
                result = this._DtmBO.GetFrameContainer();
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// This member overrides the base method, to read the data from specific device(s).
        /// </summary>
        /// <param name="context">Context being requested</param>
        /// <param name="itemsToRead">Request(s)</param>
        /// <param name="result">Response(s)</param>
        /// <param name="diagInfo">Diagnostic info for the response</param>
        /// <returns>Status code</returns>
        public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode status = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;

            if (_DtmBO != null)
            {
                // Call native code
                status = (StatusCode)this._DtmBO.ReadSync(context, itemsToRead, out result, out  diagInfo);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::ReadSync: Read Failed, DtmBO pointer is NULL.");
            }
            // The status is returned as its integer code so the shared base signature can carry
            // it.
            return status.Code;
        }

        /// <summary>
        /// Read the data synchronously from the device
        /// </summary>
        /// <param name="context">Context being requested</param>
        /// <param name="itemsToRead">Request(s)</param>
        /// <param name="result">Response(s)</param>
        /// <param name="diagInfo">Diagnostic info for the response</param>
        /// <returns>Status code</returns>
        public override int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode status = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;
            if (this._DtmBO != null)
            {
                // Call native code
                status = (StatusCode)this._DtmBO.ReadDispatcherSync(context, itemsToRead, out result, out diagInfo);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::ReadDispatcherSync: Failed to Read, DtmBO pointer is NULL.");
            }
            return status.Code;
        }

        /// <summary>
        /// This member overrides the base method, to write the data to specific device(s).
        /// </summary>
        /// <param name="context">Context being requested</param>
        /// <param name="itemsToWrite">Request(s)</param>
        /// <param name="results">Response(s)</param>
        /// <param name="diagInfo">Diagnostic info for the response</param>
        /// <returns>Status code</returns>
        public override int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            StatusCode status = StatusCode.Bad;
            results = string.Empty;
            diagInfo = string.Empty;

            if (_DtmBO != null)
            {
                // Call native code
                status = (StatusCode)this._DtmBO.WriteSync(context, itemsToWrite, out results, out diagInfo);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::WriteSync: Failed to Write, DtmBO pointer is NULL.");
            }

            return status.Code;
        }

        /// <summary>
        /// Display the message dialog and get the user response
        /// </summary>
        /// <param name="msgType">Message Type</param>
        /// <param name="title">Dialog Title</param>
        /// <param name="msgContent">Message Content</param>
        /// <param name="msgButtons">Message buttons</param>
        /// <param name="msgDefaultButton">Default buttons</param>
        /// <returns>Validation result</returns>
        public override string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            string result = string.Empty;
            if (this._DtmBO != null)
            {
                result = this._DtmBO.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::ShowUserDialog: DtmBO pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Determines whether the given feature set matched or not
        /// </summary>
        /// <param name="mode">Mode</param>
        /// <param name="expressionString">Expression String</param>
        /// <returns>True/False</returns>
        public override bool IsFeatureSetMatch(int mode, string expressionString)
        {
            bool result = false;
            if (this._DtmBO != null)
            {
                result = this._DtmBO.IsFeatureSetMatch(mode, expressionString);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::IsFeatureSetMatch: DtmBO pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Determines whether the given feature is enabled or not.
        /// </summary>
        /// <param name="mode">Mode</param>
        /// <param name="name">Feature name</param>
        /// <returns>True/False</returns>
        public override bool IsFeatureEnabled(int mode, string name)
        {
            bool result = false;
            if (this._DtmBO != null)
            {
                result = this._DtmBO.IsFeatureEnabled(mode, name);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::IsFeatureEnabled: DtmBO pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Method gives boolean result if Feature is initialized
        /// </summary>
        /// <param name="mode">Mode</param>
        /// <returns>Result ie true initialized or false not initialized.</returns>
        public override bool IsAllFeaturesInitialized(int mode)
        {
            bool result = false;
            if (this._DtmBO != null)
            {
                result = this._DtmBO.IsAllFeaturesInitialized(mode);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::IsAllFeaturesInitialized: DtmBO pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Refreshes the name with the given value
        /// </summary>
        /// <param name="name">Name to be refreshed</param>
        /// <param name="value">Value</param>
        public override void RefreshItem(string name, object value)
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.RefreshItem(name, value);
            }
        }

        /// <summary>
        /// Determines whether the private dialog is enabled or not.
        /// </summary>
        /// <returns>True/False</returns>
        public override bool IsPrivateDialogEnabled()
        {
            bool result = false;
            if (this._DtmBO != null)
            {
                // Only the exact string "True" enables private dialogs. A null value from the
                // frame leaves them disabled.
                result = "True".Equals(this._DtmBO.GetApplicationData("PrivateDialogEnabled")) ? true : false;
            }
            return result;
        }

        /// <summary>
        /// Cancels the Session ID connected requests
        /// </summary>
        /// <param name="sessionID">Session ID</param>
        public override void CancelRequests(string sessionID)
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.CancelRequests(sessionID);
            }
        }

        /// <summary>
        /// Reads the feature using feature name
        /// </summary>
        /// <param name="featureName">Feature Name</param>
        public override void ReadFeature(string featureName)
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.ReadFeature(featureName);
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::ReadFeature: DtmBO pointer is NULL.");
            }
        }

        /// <summary>
        /// Gets the application data by parameter name
        /// </summary>
        /// <param name="parameterName">Name of the parameter</param>
        /// <returns>value of the parameter</returns>
        public override string GetApplicationData(string parameterName)
        {
            string result = string.Empty;
            if (this._DtmBO != null)
            {
                result = this._DtmBO.GetApplicationData(parameterName);
            }
            else
            {
                this._Log.Debug("DTMGDMUIApplication :: GetApplicationData : DtmBo pointer is null.");
            }

            return result;
        }

        /// <summary>
        /// Sets the application data with the given parameter
        /// </summary>
        /// <param name="parameterName">Parameter Name</param>
        /// <param name="value">Value</param>
        public override void SetApplicationData(string parameterName, string value)
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.SetApplicationData(parameterName, value);
            }
            else
            {
                this._Log.Debug("DTMGDMUIApplication :: SetApplicationData : DtmBo pointer is null.");
            }
        }

        /// <summary>
        /// Expires all the cached and the features
        /// </summary>
        public override void ExpireAllCachedAndFeatures()
        {
            if (this._DtmBO != null)
            {
                this._DtmBO.ExpireAllCachedAndFeatures();
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::ExpireAllFeatures: DtmBO pointer is NULL.");
            }
        }

        /// <summary>
        /// Determines whether the feature is refreshed or not
        /// </summary>
        /// <returns>True/False</returns>
        public override bool IsFeatureRefreshed()
        {
            bool result = false;
            if (this._DtmBO != null)
            {
                result = this._DtmBO.IsFeatureRefreshed();
            }
            else
            {
                this._Log.Error("DTMGDMUIApplication::IsFeatureRefreshed: DtmBO pointer is NULL.");
            }
            return result;
        }
        #endregion
    }
}
