/*
 * Wraps a device business object, _DtmBO, behind the DTM UI application base class and builds the
 * matching UI device. Most overrides forward to _DtmBO. When it is null they do nothing or return
 * a neutral value: false, an empty string, 0, null or the Bad status code. The constructor copies
 * the device tag and language ID from the business object. BuildDevice() must run before the
 * device is usable: it creates the Ethernet/IP data source, then picks a version-specific build or
 * the base build by software revision. The one-argument BuildDevice depends on that data source
 * and on _DeviceTag already being set.
 */
using System;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.DTM;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600E
{
    public class DTM1600EUIApplication : DTMUIApplication
    {
        /// <summary>
        /// The Device Business Object Class
        /// </summary>
        public I1600DeviceDtm _DtmBO;

        /// <summary>
        /// A null business object is only logged. _DeviceTag and _LanguageID then keep the values
        /// the base class gave them, and every forwarding method falls back to its default.
        /// </summary>
        public DTM1600EUIApplication(I1600DeviceDtm dtmBO, Logger logger, String invokeID, AssemblyPackageInformation packageInfo)
            : base(logger, invokeID, packageInfo)
        {
            _DtmBO = dtmBO;
            if (_DtmBO != null)
            {
                _DeviceTag = _DtmBO.GetDeviceDTMName();
                _LanguageID = _DtmBO.GetLanguageID();
            }
            else
                _Log.Error("DTM1600EUIApplication :: Result is Null");
        }

        public override bool BuildDevice()
        {
            // With no business object neither build runs, so success then rests only on whether
            // _Device already exists.
            bool result = true;
            NamedProperties connProperties = new NamedProperties();
            connProperties["CONNECTION_TYPE"] = "solrelio.dtm.ethernetip";
            // The data source is created before either build, because BuildDevice(string) returns
            // false when _DataSource is null and registers it in the container.
            _DataSource = new DTM1600EDataSource(this, _Log) { ConnectionProperties = connProperties };
            if (_DtmBO != null)
            {
                int version;
                // The && is evaluated before ?:, so the revision must parse as a whole number
                // above 130 to take the "1600V1" path. For example, "131" builds "1600V1", while
                // "130", "1.31" or a missing value fall back to base.BuildDevice().
                result = Int32.TryParse(_DtmBO.GetApplicationData("SoftwareRevision"), out version) &&
                         version > 130
                             ? BuildDevice("1600V1")
                             : base.BuildDevice();
            }

            // Without a device there is nothing to attach the control factory to, and the build has
            // failed.
            if (_Device == null)
            {
                _Log.Error("DTM1600UIApplication :: BuildDevice : _Device is Null.");
                return false;
            }
            // Set here as well so the factory is attached whichever path built the device; on the
            // "1600V1" path this replaces the one BuildDevice(string) already assigned.
            _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
            if (!result)
                _Log.Error("DTM1600EUIApplication :: BuildDevice : Result is Null");
            return result;
        }

        /// <summary>
        /// Builds the device from the registry definition and returns false at the first missing
        /// piece: data source, initialization, definition, type loader or device type. deviceName
        /// is passed only to Initialize.
        /// </summary>
        public bool BuildDevice(string deviceName)
        {
            bool result = false;
            if (_DataSource == null)
                return result;

            result = Initialize(deviceName);

            if (!result)
            {
                _Log.Error("DTMUIApplication::BuildDevice: Failed to Intialize _Package or _DeviceRegistry, Returning False");
                return result;
            }

            LoadResourceProvider();
            // Reset so that every early return from here on reports failure until a device has
            // been resolved.
            result = false;

            // Looked up by the tag read from the business object in the constructor, not by
            // deviceName.
            DeviceDefinition deviceDeviceDefinition = DeviceRegistry.GetDeviceDefinition(_DeviceTag);

            if (deviceDeviceDefinition == null)
            {
                _Log.Error("DTMUIApplication::BuildDevice: DeviceDefinition is NULL");
                return result;
            }

            // The UI definition supplies the assembly to load and the device configuration path.
            // The client definition supplies the FDA configuration path and an optional resource
            // path.
            string uiAssemblyPath = deviceDeviceDefinition.UIDeviceDefinition.Type;
            string uiAssemblyConfigurationType = deviceDeviceDefinition.UIDeviceDefinition.ConfigurationType;
            string uiAssemblyConfigurationPath = deviceDeviceDefinition.UIDeviceDefinition.ConfigurationPath;

            string clientAssemblyConfigurationType = deviceDeviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string clientAssemblyConfigurationPath = deviceDeviceDefinition.ClientDeviceDefinition.ConfigurationPath;
            Type deviceType = null;
            System.Reflection.Assembly deviceAssembly = null;

            if (_TypeLoader == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: TypeLoader Object is NULL");
                return result;
            }

            // LoadFrom reports through out parameters, and only deviceType is checked afterwards.
            _TypeLoader.LoadFrom(uiAssemblyPath, out deviceType, out deviceAssembly);

            if (deviceType == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: deviceType Object is NULL");
                return result;
            }

            if (Container == null)
                _Log.Error("DTMUIApplication :: BuildDevice: Container Object is NULL");
            // The data source and definition are registered before IDevice is mapped and resolved,
            // so the container holds them when it constructs the loaded device type.
            Container.RegisterInstance(_DataSource);
            Container.RegisterInstance(deviceDeviceDefinition);
            Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);
            _Device = Container.Resolve<IDevice>();
            if (Device != null)
            {
                // Paths are assigned before Initialize is called. Registration under _DeviceTag,
                // the control factory, resources and user level follow it.
                _Device.DeviceConfigurationPath = uiAssemblyConfigurationPath;
                _Device.FDADeviceConfigurationPath = clientAssemblyConfigurationPath;
                // An empty or missing client resource path leaves the device's existing
                // ResourcePath as it is.
                if (!String.IsNullOrEmpty(deviceDeviceDefinition.ClientDeviceDefinition.ResourcePath))
                    _Device.ResourcePath = deviceDeviceDefinition.ClientDeviceDefinition.ResourcePath;
                _Device.Initialize();
                Container.RegisterInstance(_DeviceTag, Device);
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
                _Device.ResourceProvider = ResourceProvider;
                // GetUserLevel gives 0 when there is no business object.
                _Device.UserLevel = GetUserLevel();
                result = true;
            }
            else
            {
                result = false;
                _Log.Error("DTMUIApplication::BuildDevice: Failed to create Dtm Dummy device Object");
            }
            return result;
        }

        /// <summary>
        /// ActiveX registration, unregistration and closing are all keyed by this application's
        /// _InvokeID, and are skipped without a business object.
        /// </summary>
        public override void UnRegisterActiveX()
        {
            if (_DtmBO != null)
                _DtmBO.UnRegisterActiveX(_InvokeID);
        }

        /// <summary>
        /// Save, lock, unlock and audit-sequence requests all report false without a business
        /// object, so callers see them as refused.
        /// </summary>
        public override bool SaveRequest()
        {
            if (_DtmBO == null)
                return false;

            return _DtmBO.SaveRequest();
        }

        public override void RegisterActiveX(Object activeXCtrol)
        {
            if (_DtmBO != null)
                _DtmBO.RegisterActiveX(_InvokeID, activeXCtrol);
        }

        public override bool LockDataSet()
        {
            if (_DtmBO == null)
                return false;

            return _DtmBO.LockDataSet();
        }

        public override bool UnLockDataSet()
        {
            if (_DtmBO == null)
                return false;

            return _DtmBO.UnlockDataSet();
        }

        /// <summary>
        /// Path queries return an empty string, not null, without a business object.
        /// </summary>
        public override string GetSchemaPath()
        {
            if (_DtmBO == null)
                return string.Empty;

            return _DtmBO.GetSchemaPath();
        }

        public override string GetFileAbsolutePath(string filename)
        {
            if (_DtmBO == null)
                return string.Empty;

            return _DtmBO.GetFileAbsolutePath(filename);
        }

        public override void CloseActiveXControl()
        {
            if (_DtmBO != null)
                _DtmBO.CloseActiveXControlByInvokeID(_InvokeID);
        }

        public override bool EndAuditSequence()
        {
            if (_DtmBO == null)
                return false;

            return _DtmBO.EndAuditSequence();
        }

        public override bool StartAuditSequence()
        {
            if (_DtmBO == null)
                return false;

            return _DtmBO.StartAuditSequence();
        }

        public override void AuditTrailEvent(string auditTrialXml)
        {
            if (_DtmBO != null)
                _DtmBO.AuditTrailEvent(auditTrialXml);
        }
        
        public override int GetUserLevel()
        {
            int result = 0;
            if (_DtmBO != null)
                result = _DtmBO.GetUserLevel();
            return result;
        }

        /// <summary>
        /// Null without a business object, so callers must check the result before using the
        /// container.
        /// </summary>
        public override IFdtContainer GetFrameContainer()
        {
            IFdtContainer result = null;
            if (_DtmBO != null)
                result = _DtmBO.GetFrameContainer();

            return result;
        }
        /// <summary>
        /// The business object's integer result is cast to StatusCode and its Code returned.
        /// Without a business object the outputs stay empty and the Bad status code is returned.
        /// </summary>
        public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode statusCode = StatusCode.Bad;
            result = String.Empty;
            diagInfo = String.Empty;
            if (_DtmBO != null)
                statusCode = (StatusCode)_DtmBO.ReadSync(context, itemsToRead, out result, out diagInfo);
            else
                _Log.Error("DTM1600EUIApplication :: ReadSync : Result is Null");

            return statusCode.Code;
        }
        /// <summary>
        /// Same pattern as ReadSync, forwarding to the dispatcher read.
        /// </summary>
        public override int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode statusCode = StatusCode.Bad;
            result = String.Empty;
            diagInfo = String.Empty;
            if (_DtmBO != null)
                statusCode = (StatusCode)_DtmBO.ReadDispatcherSync(context, itemsToRead, out result, out diagInfo);
            else
                _Log.Error("DTM1600EUIApplication :: ReadDispatcherSync : Result is Null");

            return statusCode.Code;
        }
        /// <summary>
        /// Same pattern as ReadSync: empty outputs and the Bad code when no business object exists.
        /// </summary>
        public override int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            StatusCode statusCode = StatusCode.Bad;
            results = String.Empty;
            diagInfo = String.Empty;
            if (_DtmBO != null)
                statusCode = (StatusCode)_DtmBO.WriteSync(context, itemsToWrite, out results, out diagInfo);
            else
                _Log.Error("DTM1600EUIApplication :: WriteSync : Result is Null");

            return statusCode.Code;
        }
        /// <summary>
        /// Returns an empty string when there is no business object, otherwise the response the
        /// business object reports.
        /// </summary>
        public override string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            string userResponse = String.Empty;

            if (_DtmBO != null)
                userResponse = _DtmBO.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
            else
                _Log.Error("DTM1600EUIApplication :: ShowUserDialog : Result is Null");

            return userResponse;
        }

        /// <summary>
        /// Feature queries return false without a business object, so features then read as
        /// unmatched, disabled or not initialized.
        /// </summary>
        public override bool IsFeatureSetMatch(int mode, string expressionString)
        {
            bool result = false;
            if (_DtmBO != null)
                result = _DtmBO.IsFeatureSetMatch(mode, expressionString);
            else
                _Log.Error("DTM1600EUIApplication :: IsFeatureSetMatch : Result is Null");

            return result;
        }

        public override bool IsFeatureEnabled(int mode, string name)
        {
            bool result = false;
            if (_DtmBO != null)
                result = _DtmBO.IsFeatureEnabled(mode, name);
            else
                _Log.Error("DTM1600EUIApplication :: IsFeatureEnabled : Result is Null");

            return result;
        }

        public override bool IsAllFeaturesInitialized(int mode)
        {
            bool result = false;
            if (_DtmBO != null)
                result = _DtmBO.IsAllFeaturesInitialized(mode);
            else
                _Log.Error("DTM1600EUIApplication :: IsAllFeaturesInitialized : Result is Null");

            return result;
        }

        /// <summary>
        /// Refresh and cancel requests are dropped without a business object.
        /// </summary>
        public override void RefreshItem(string name, object value)
        {
            if (_DtmBO != null)
                _DtmBO.RefreshItem(name, value);
        }

        public override bool IsPrivateDialogEnabled()
        {
            bool result = false;
            // Only the exact, case-sensitive string "True" enables the dialog. A null return from
            // GetApplicationData leaves it disabled.
            if (_DtmBO != null)
                result = ("True".Equals(_DtmBO.GetApplicationData("PrivateDialogEnabled"))) ? true : false;

            return result;
        }

        public override void CancelRequests(string sessionID)
        {
            if (_DtmBO != null)
                _DtmBO.CancelRequests(sessionID);
        }

        /// <summary>
        /// Empty when there is no business object, otherwise whatever the business object returns.
        /// BuildDevice parses this for "SoftwareRevision".
        /// </summary>
        public override string GetApplicationData(string parameterName)
        {
            string result = String.Empty;
            if (_DtmBO != null)
                result = _DtmBO.GetApplicationData(parameterName);

            return result;
        }
        /// <summary>
        /// The business object's bool result is dropped here, so callers cannot tell whether the
        /// value was stored.
        /// </summary>
        public override void SetApplicationData(string parameterName, string parameterValue)
        {
            if (_DtmBO != null)
                _DtmBO.SetApplicationData(parameterName, parameterValue);
        }
    }
}
