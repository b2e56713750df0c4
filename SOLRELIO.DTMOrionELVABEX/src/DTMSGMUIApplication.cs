/*
 * Connects the host's device DTM object to the UI layer: reads, writes, feature queries, audit,
 * dialogs, data-set locks and application data are handed on to that object, with a neutral value
 * returned when it is missing. BuildDevice creates a DTMSGMDataSource that calls back into this
 * class, so device traffic flows from the data source to these ReadSync, WriteSync and
 * ReadDispatcherSync overrides and then to the DTM object. The device is then built from a package
 * configuration when the DTM reports a software revision above the revision-17 constant, and by
 * the base build otherwise. A control factory is attached only when a device results, and the
 * device tag read in the constructor selects the package device definition.
 */
using System;
using System.Configuration;

using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.UI; 
using SOLRELIO.Controls;

namespace SOLRELIO.DTMOrionELVABEX
{
    /// <summary>
    /// UI application that forwards host services (data sets, audit, dialogs, features, reads and
    /// writes) to the device DTM object. Most members return a neutral value (false, empty, 0 or
    /// null) when that object is null.
    /// </summary>
    public class DTMSGMUIApplication : DTMUIApplication
    {

        #region Data members

        /// <summary>
        /// Set once in the constructor and never replaced, so a null here leaves every forwarding
        /// member below on its fallback path for the object's whole life.
        /// </summary>
        private ISGMDeviceDtm _DtmBO;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// The device tag and language are read only once, here; later changes on the DTM object
        /// are not picked up.
        /// </summary>
        public DTMSGMUIApplication(ISGMDeviceDtm dtmBO, ILogger logger, string invokeID, AssemblyPackageInformation packageInfo) : base(logger, invokeID, packageInfo)
        {
            // Kept even when null; the members below test it on each call instead of failing here.
            _DtmBO = dtmBO;

            if (_DtmBO != null)
            {
                // The tag is the key for the package device definition lookup and for the named
                // device registration in BuildDevice(string).
                _DeviceTag = _DtmBO.GetDeviceDTMName();
                _LanguageID = _DtmBO.GetLanguageID();
            }
            else
            {
                // With no DTM object the device tag and language keep whatever the base
                // constructor gave them.
                _Log.Error("DTMSGMUIApplication::DTMSGMUIApplication: DtmBO is Null.");
            }
            
        }
        #endregion Constructor and Destructor

        #region Overridden members

        /// <summary>
        /// The data source has to exist before either build path, because BuildDevice(string)
        /// returns false without it.
        /// </summary>
        public override bool BuildDevice()
        {
            // Starts true, so with no DTM object neither build runs and the outcome depends only
            // on whether _Device was already set.
            bool result = true;
            NamedProperties connectionProperties = new NamedProperties();
            // These properties go to the data source created next; the value is passed on as
            // given.
            connectionProperties["CONNECTION_TYPE"] = "solrelio.dtm.hart";

            // A new data source replaces any earlier one on each call, and its reads and writes
            // come back to this instance.
            this._DataSource = new DTMSGMDataSource(this, _Log)
            {
                ConnectionProperties = connectionProperties
            };

            if (_DtmBO != null)
            {
                // Only read when TryParse succeeds; a missing or non-numeric revision fails the
                // test and takes the base build.
                int softwareRevision;

                // Check for SoftwareRevision 18 Onwards. 
                if (int.TryParse(_DtmBO.GetApplicationData("SoftwareRevision"), out softwareRevision) && softwareRevision > Constants.SoftwareRevision17)
                {
                    // Load Multinode Configuration Files from DeviceConfigurations folder.
                    result = BuildDevice("ELVABEX");
                }
                else
                {
                    // Any revision that parses but is not above the constant also lands here.
                    result = base.BuildDevice();
                }

            }

            // The control factory is set only when the device was built; otherwise the build is
            // reported as failed.
            if (result && _Device != null)
            {
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
            }
            else
            {
                // Covers both a failed build and a build that reported success but left _Device
                // null.
                result = false;
            }
            
            if (!result)
            {
                _Log.Error("DTMSGMUIApplication::BuildDevice: BuildDevice Operation is Failed, returning false.");
            }

            // The device from this path is left with the factory just assigned, even when
            // BuildDevice(string) set one of its own.
            return result;
        }

        /// <summary>
        /// Builds the device for the named package configuration: registers the data source,
        /// definition and device type in the container, then resolves and initializes the device.
        /// </summary>
        public bool BuildDevice(string deviceName)
        {
            // Stays false on every early return, so any failing step reports the build as not
            // done.
            bool isBuild = false;

            // Without a data source there is nothing to register for the device, so this returns
            // without logging.
            if (_DataSource == null) { return isBuild; }

            // Per its log message, a false result here means the package or device registry could
            // not be set up, and nothing else is tried.
            isBuild = Initialize(deviceName);

            if (!isBuild)
            {
                _Log.Error("DTMUIApplication::BuildDevice: Failed to Intialize _Package or _DeviceRegistry, Returning False");
                return isBuild;
            }

            // Runs before the device exists; ResourceProvider is handed to the device once it has
            // been resolved and initialized.
            LoadResourceProvider();


            // The definition is looked up by the device tag taken from the DTM object in the
            // constructor.
            DeviceDefinition deviceDefinition = DeviceRegistry.GetDeviceDefinition(_DeviceTag);

            if (deviceDefinition == null)
            {
                _Log.Error("DTMUIApplication::BuildDevice: DeviceDefinition is NULL");
                // A tag with no matching definition in the package stops the build here.
                return false;
            }

            // Names the device class that the type loader is asked to load.
            string deviceType = deviceDefinition.UIDeviceDefinition.Type;
            string uiDeviceConfigurationType = deviceDefinition.UIDeviceDefinition.ConfigurationType;
            // Becomes DeviceConfigurationPath, which Initialize reads.
            string uiDeviceConfigurationPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;


            string clientDeviceConfigurationType = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            // Used twice: as FDADeviceConfigurationPath and, after character substitution, as the
            // file loaded into FDADeviceConfiguration.
            string clientDeviceConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            System.Type deviceidtype = null;
            System.Reflection.Assembly deviceAssembly = null;
            if (_TypeLoader == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: TypeLoader Object is NULL");
                // A null type loader makes the device class impossible to load, so the build ends.
                return false;
            }
            // Both outputs come from the loader; only the type is used after this point.
            _TypeLoader.LoadFrom(deviceType, out deviceidtype, out deviceAssembly);

            if(deviceidtype == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: deviceType Object is NULL");
                // A type name the loader could not resolve ends the build without touching the
                // container.
                return false;
            }
            // A null Container is only logged here, so the RegisterInstance call below then
            // throws.
            if(Container == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: Container Object is NULL");
            }

            // Instances registered here are what the container can supply when it builds the
            // device type below.
            Container.RegisterInstance<SOLRELIO.Network.IDataSource>(_DataSource);
            Container.RegisterInstance<SOLRELIO.Common.DeviceDefinition>(deviceDefinition);
            // The device type is registered before Resolve so the container can build it with the
            // data source and definition registered above.
            Container.RegisterTypeWithLifetimeManager(typeof(SOLRELIO.Network.IDevice), deviceidtype);


            // Resolution goes through the interface mapping registered just above, so the concrete
            // class is the one named in the definition.
            _Device = Container.Resolve<SOLRELIO.Network.IDevice>();

            if (Device != null)
            {
                _Device.DeviceConfigurationPath = uiDeviceConfigurationPath;
                _Device.FDADeviceConfigurationPath = clientDeviceConfigurationPath;

                // The device's own resource path is overwritten only when the definition supplies
                // a non-empty one.
                if (!String.IsNullOrEmpty(deviceDefinition.ClientDeviceDefinition.ResourcePath))
                {
                    _Device.ResourcePath = deviceDefinition.ClientDeviceDefinition.ResourcePath;
                }

                // Paths and the resource path are set before Initialize, which reads them.
                _Device.Initialize();
                // Only devices above software revision 17 are built here (BuildDevice): as the DTM does
                // (OrionHartDTMApplication.LoadConfigurations), their V1 client configuration is loaded over V0.
                _Device.FDADeviceConfiguration.Load(clientDeviceConfigurationPath.Replace('0', '1'));

                // Registered under the device tag so later lookups by tag return this same
                // instance.
                Container.RegisterInstance<SOLRELIO.Network.IDevice>(_DeviceTag, Device);
                // The factory, resource provider and user level are attached after registration,
                // on the instance the container just returned.
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
                _Device.ResourceProvider = ResourceProvider;
                // Taken from the DTM object, or 0 when there is none.
                _Device.UserLevel = GetUserLevel();

                // Success is reported only after every step on the resolved device has run.
                isBuild = true;
            }
            else
            {
                isBuild = false;
                // Reached when the container returned no device.
                _Log.Error("DTMUIApplication::BuildDevice: Failed to create Dtm Dummy device Object");
            }
            return isBuild;
        }

        /// <summary>
        /// Uses the same invoke ID as RegisterActiveX, so the DTM object can match the two calls.
        /// </summary>
        public override void UnRegisterActiveX()
        {
            if (_DtmBO != null)
            {
                _DtmBO.UnRegisterActiveX(_InvokeID);

                _Log.Debug("DTMSGMUIApplication :: UnRegisterActiveX : " + _InvokeID);
            }
        }

        /// <summary>
        /// No save is requested without a DTM object; false is returned instead.
        /// </summary>
        public override bool SaveRequest()
        {
            if (_DtmBO == null) { return false; }

            return _DtmBO.SaveRequest();
        }

        /// <summary>
        /// Keyed by the invoke ID passed to the base constructor; nothing is registered without a
        /// DTM object.
        /// </summary>
        public override void RegisterActiveX(Object activeXCtrol)
        {
            if (_DtmBO != null)
            {
                _DtmBO.RegisterActiveX(_InvokeID, activeXCtrol);
            }
        }

        /// <summary>
        /// Lock and unlock both return false without a DTM object, so callers cannot tell that case
        /// from a refused lock.
        /// </summary>
        public override bool LockDataSet()
        {
            if (_DtmBO == null) { return false; }

            return _DtmBO.LockDataSet();
        }

        public override bool UnLockDataSet()
        {
            if (_DtmBO == null) { return false; }

            return _DtmBO.UnlockDataSet();
        }

        /// <summary>
        /// Empty string stands in for a path whenever the DTM object is missing.
        /// </summary>
        public override string GetSchemaPath()
        {
            if (_DtmBO == null) { return string.Empty; }

            return _DtmBO.GetSchemaPath();
        }

        /// <summary>
        /// The file name is passed on unchanged; resolving it is left to the DTM object.
        /// </summary>
        public override string GetFileAbsolutePath(string filename)
        {
            if (_DtmBO == null) { return string.Empty; }

            return _DtmBO.GetFileAbsolutePath(filename);
        }

        /// <summary>
        /// Closes the control registered under this instance's invoke ID.
        /// </summary>
        public override void CloseActiveXControl()
        {
            if (_DtmBO != null)
            {
                _DtmBO.CloseActiveXControlByInvokeID(_InvokeID);
            }
        }

        /// <summary>
        /// Audit start and end both report false without a DTM object.
        /// </summary>
        public override bool EndAuditSequence()
        {
            if (_DtmBO == null) { return false; }

            return _DtmBO.EndAuditSequence();
        }
        public override bool StartAuditSequence()
        {
            if (_DtmBO == null) { return false; }

            return _DtmBO.StartAuditSequence();
        }
        /// <summary>
        /// The audit XML is dropped without logging when there is no DTM object.
        /// </summary>
        public override void AuditTrailEvent(string auditTrialXml)
        {
            if (_DtmBO != null)
            {
                _DtmBO.AuditTrailEvent(auditTrialXml);
            }
        }

        /// <summary>
        /// Falls back to user level 0 when there is no DTM object.
        /// </summary>
        public override int GetUserLevel()
        {
            int userLevel = 0;
            if (_DtmBO != null)
            {
                userLevel = _DtmBO.GetUserLevel();
            }
            return userLevel;
        }

        /// <summary>
        /// Callers get null here when there is no DTM object and must check for it.
        /// </summary>
        public override Jigfdt.Fdt100.IFdtContainer GetFrameContainer()
        {
            Jigfdt.Fdt100.IFdtContainer fdtContainer = null;
            if (_DtmBO != null)
            {
                fdtContainer = _DtmBO.GetFrameContainer();
            }
            return fdtContainer;
        }

        /// <summary>
        /// Bad is returned when there is no DTM object; the StatusCode is converted to its integer
        /// code for the caller.
        /// </summary>
        public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            // The DTM object's integer result is cast to StatusCode and its Code returned, and the
            // data source casts that back; without a DTM object the caller gets Bad's code with
            // empty outputs.
            StatusCode returnResult = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;
            if (_DtmBO != null)
            {

                returnResult = (StatusCode)_DtmBO.ReadSync(context, itemsToRead, out result, out diagInfo);
            }
            else
                _Log.Error("DTMSGMUIApplication::ReadSync: Read Failed, DtmBO pointer is NULL.");
            return returnResult.Code;
        }

        /// <summary>
        /// Same fallback as ReadSync, for dispatcher reads.
        /// </summary>
        public override int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode returnResult = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;
            if (_DtmBO != null)
            {
                returnResult = (StatusCode)_DtmBO.ReadDispatcherSync(context, itemsToRead, out result, out diagInfo);
            }
            else
                _Log.Error("DTMSGMUIApplication::ReadDispatcherSync: Failed to Read, DtmBO pointer is NULL.");
            return returnResult.Code;
        }

        /// <summary>
        /// Same fallback as ReadSync; without a DTM object nothing is written and Bad's code is
        /// returned.
        /// </summary>
        public override int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            StatusCode returnResult = StatusCode.Bad;
            results = string.Empty;
            diagInfo = string.Empty;
            if (_DtmBO != null)
            {
                returnResult = (StatusCode)_DtmBO.WriteSync(context, itemsToWrite, out results, out diagInfo);
            }
            else
                _Log.Error("DTMSGMUIApplication::WriteSync: Failed to Write, DtmBO pointer is NULL.");
            return returnResult.Code;
        }

        /// <summary>
        /// The dialog's answer comes back as a string, and an empty string means no DTM object was
        /// there to show it.
        /// </summary>
        public override string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            string returnResult = string.Empty;
            if (_DtmBO != null)
            {
                returnResult = _DtmBO.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
            }
            else
                _Log.Error("DTMSGMUIApplication::ShowUserDialog: DtmBO pointer is NULL.");
            return returnResult;
        }

        /// <summary>
        /// The three feature queries below return false without a DTM object, which reads the same
        /// as a feature that does not match or is not ready.
        /// </summary>
        public override bool IsFeatureSetMatch(int mode, string expressionString)
        {
            bool returnResult = false;
            if (_DtmBO != null)
            {
                returnResult = _DtmBO.IsFeatureSetMatch(mode, expressionString);
            }
            else
                _Log.Error("DTMSGMUIApplication::IsFeatureSetMatch: DtmBO pointer is NULL.");
            return returnResult;
        }

        public override bool IsFeatureEnabled(int mode, string name)
        {
            bool returnResult = false;
            if (_DtmBO != null)
            {
                returnResult = _DtmBO.IsFeatureEnabled(mode, name);
            }
            else
                _Log.Error("DTMSGMUIApplication::IsFeatureEnabled: DtmBO pointer is NULL.");
            return returnResult;
        }

        public override bool IsAllFeaturesInitialized(int mode)
        {
            bool returnResult = false;
            if (_DtmBO != null)
            {
                returnResult = _DtmBO.IsAllFeaturesInitialized(mode);
            }
            else
                _Log.Error("DTMSGMUIApplication::IsAllFeaturesInitialized: DtmBO pointer is NULL.");
            return returnResult;
        }

        /// <summary>
        /// Refreshes are silently skipped when there is no DTM object.
        /// </summary>
        public override void RefreshItem(string name, object value)
        {
            if (_DtmBO != null)
            {
                _DtmBO.RefreshItem(name,value);
            }
        }

        /// <summary>
        /// Read on every call, not cached, so a change in the DTM object's application data takes
        /// effect on the next launch.
        /// </summary>
        public override bool IsPrivateDialogEnabled()
        {
            bool isEnabled = false;

            if (_DtmBO != null)
            {
                // Only the exact string "True" enables private dialogs, and a null value from
                // GetApplicationData leaves them disabled.
                isEnabled = "True".Equals(_DtmBO.GetApplicationData("PrivateDialogEnabled")) ? true : false;
            }

            return isEnabled;
        }
         
        /// <summary>
        /// Cancellation is keyed by session ID and skipped without a DTM object.
        /// </summary>
        public override void CancelRequests(string sessionID)
        {
            if (_DtmBO != null)
            {
                _DtmBO.CancelRequests(sessionID);
            }
        }

        /// <summary>
        /// Unlike RefreshItem, a missing DTM object is logged here as an error.
        /// </summary>
        public override void ReadFeature(string featureName)
        {
            if (_DtmBO != null)
            {
                _DtmBO.ReadFeature(featureName);
            }
            else
                _Log.Error("DTMSGMUIApplication::ReadFeature: DtmBO pointer is NULL.");
        }

        /// <summary>
        /// BuildDevice reads SoftwareRevision and PrivateDialogEnabled through the DTM object
        /// directly, while DTMSGMUIDevice reads ChangeCounterMap through this method; without a DTM
        /// object the empty result is logged only at debug level.
        /// </summary>
        public override string GetApplicationData(string parameterName)
        {
            string returnResult = string.Empty;
            if (_DtmBO != null)
            {
                returnResult = _DtmBO.GetApplicationData(parameterName);
            }
            else
                _Log.Debug("DTMSGMUIApplication :: GetApplicationData : DtmBo pointer is null.");
            return returnResult;
        }

        /// <summary>
        /// Without a DTM object the value is dropped, so change counters saved by DTMSGMUIDevice on
        /// dispose would not persist.
        /// </summary>
        public override void SetApplicationData(string parameterName, string value)
        {
            if (_DtmBO != null)
            {
                _DtmBO.SetApplicationData(parameterName, value);
            }
            else
                _Log.Debug("DTMSGMUIApplication :: SetApplicationData : DtmBo pointer is null.");
        }

        /// <summary>
        /// The log text names ExpireAllFeatures, so search the log for that name, not this
        /// method's.
        /// </summary>
        public override void ExpireAllCachedAndFeatures()
        {
            if (_DtmBO != null)
            {
                _DtmBO.ExpireAllCachedAndFeatures();
            }
            else
                _Log.Error("DTMSGMUIApplication::ExpireAllFeatures: DtmBO pointer is NULL.");
        }

        /// <summary>
        /// False both when features are not refreshed and when there is no DTM object.
        /// </summary>
        public override bool IsFeatureRefreshed()
        {
            bool returnResult = false;
            if (_DtmBO != null)
            {
                returnResult = _DtmBO.IsFeatureRefreshed();
            }
            else
                _Log.Error("DTMSGMUIApplication::IsFeatureRefreshed: DtmBO pointer is NULL.");
            return returnResult;
        }


        #endregion Overridden
    }

}
