/*
 * Hosts the 5700 device UI. It builds the device object through the container and passes host
 * requests on to the I5700DeviceDtm object given at construction, which also supplies the device
 * tag and language. Every forwarding method first checks that object for null. If it is null, the
 * method returns a default (false, empty string, 0, null or the code of StatusCode.Bad) instead of
 * calling through. BuildDevice picks its build path from the reported software revision.
 */
using System;
using System.Resources;
using System.Security.Permissions;
using System.Reflection;

using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.HARTDTM;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Controls;
namespace SOLRELIO.DTM5700
{
    public class DTM5700UIApplication : DTMUIApplication
    {
        #region Private Fields
        /// <summary>
        /// The DTM object that host requests are passed to. It may be null, in which case each
        /// request falls back to its default result.
        /// </summary>
        private I5700DeviceDtm _DtmBO;
        #endregion Private Fields

        public DTM5700UIApplication(I5700DeviceDtm dtmBO, ILogger logger, string invokeID, AssemblyPackageInformation packageInfo)
            : base(logger, invokeID, packageInfo)
        {
            _DtmBO = dtmBO;
            _Log = logger;

            // With no DTM object, the device tag and language ID stay at their base values and
            // construction still completes after the error is logged.
            if (_DtmBO != null)
            {
                _DeviceTag = _DtmBO.GetDeviceDTMName();
                _LanguageID = _DtmBO.GetLanguageID();
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: Result is Null"));
            }
        }

        /// <summary>
        /// The data source is created before either build path runs, because BuildDevice(string)
        /// returns false when _DataSource is null.
        /// </summary>
        public override bool BuildDevice()
        {
            var isSuccess = true;
            var properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.dtm.hart";

            _DataSource = new DTM5700DataSource(this, _Log)
            {
                ConnectionProperties = properties
            };

            if (_DtmBO != null)
            {
                int rev;
                // Example: "SoftwareRevision" = "14" parses to 14 > 13, so the overload runs with
                // "5700V1". "13", an empty string, a non-numeric value or null all lead to
                // base.BuildDevice().
                if (int.TryParse(_DtmBO.GetApplicationData("SoftwareRevision"), out rev) && rev > 13)
                {
                    isSuccess = BuildDevice("5700V1");
                }
                else
                {
                    isSuccess = base.BuildDevice();
                }
            }

            // With a null _DtmBO neither build runs, so _Device may still be null here, and the
            // build has failed.
            if (_Device == null)
            {
                _Log.Error(string.Format("DTM5700UIApplication :: BuildDevice : _Device is Null."));
                return false;
            }
            else
            {
                // This assignment covers the base build path too; the overload has already set a
                // factory on its own device.
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
            }

            // At this point a device exists, but a failed build is still reported to the caller as
            // false.
            if (!isSuccess)
            {
                _Log.Error(string.Format("DTM5700UIApplication :: BuildDevice : Result is Null"));
            }

            return isSuccess;
        }

        /// <summary>
        /// Builds the device in this order: check the data source, Initialize, load the resource
        /// provider, look up the device definition, load the device type, register with the
        /// container, resolve and set up. Any failed step logs an error and returns false.
        /// </summary>
        public bool BuildDevice(string deviceName)
        {
            bool returnValue = false;

            if (_DataSource == null)
                return returnValue;

            // Initialize receives deviceName, but the definition lookup below uses _DeviceTag,
            // which comes from the DTM.
            returnValue = this.Initialize(deviceName);

            if (!returnValue)
            {
                _Log.Error("DTMUIApplication::BuildDevice: Failed to Intialize _Package or _DeviceRegistry, Returning False");
                return returnValue;
            }
            // The resource provider is loaded here so it can be handed to the device once the
            // device is resolved.
            base.LoadResourceProvider();

            DeviceDefinition deviceDefinition = base.DeviceRegistry.GetDeviceDefinition(_DeviceTag);

            if (deviceDefinition == null)
            {
                _Log.Error("DTMUIApplication::BuildDevice: DeviceDefinition is NULL");
                return returnValue;
            }
            // The UI definition supplies the type name to load and the UI configuration path. The
            // client definition supplies the FDA configuration path and an optional resource path.
            string uiConfigType = deviceDefinition.UIDeviceDefinition.Type;
            string cnfgType = deviceDefinition.UIDeviceDefinition.ConfigurationType;
            string cnfgPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;

            string cnfgFDACnfgType = deviceDefinition.ClientDeviceDefinition.ConfigurationType;
            string cnfgFDAPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            Type deviceType = null;
            Assembly a = null;

            if (_TypeLoader == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: TypeLoader Object is NULL");
                return returnValue;
            }
            // LoadFrom returns both the device type and its assembly; only the type is used below.
            _TypeLoader.LoadFrom(uiConfigType, out deviceType, out a);

            if (deviceType == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: deviceType Object is NULL");
                return returnValue;
            }

            if (Container == null)
            {
                _Log.Error("DTMUIApplication :: BuildDevice: Container Object is NULL");
            }

            // The data source and the definition are registered before IDevice is resolved, so the
            // container has them when it builds the device type.
            Container.RegisterInstance<IDataSource>(_DataSource);
            Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);

            _Device = Container.Resolve<IDevice>();
            if (Device != null)
            {
                _Device.DeviceConfigurationPath = cnfgPath;
                _Device.FDADeviceConfigurationPath = cnfgFDAPath;
                if (!string.IsNullOrEmpty(deviceDefinition.ClientDeviceDefinition.ResourcePath))
                {
                    _Device.ResourcePath = deviceDefinition.ClientDeviceDefinition.ResourcePath;
                }

                // Paths are set before Initialize runs. The device is then registered under the
                // device tag, and its control factory, resource provider and user level are
                // assigned.
                _Device.Initialize();
                Container.RegisterInstance<IDevice>(_DeviceTag, Device);
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
                _Device.ResourceProvider = ResourceProvider;
                // The user level comes from the DTM and is 0 when there is no DTM.
                _Device.UserLevel = GetUserLevel();

                returnValue = true;
            }
            else
            {
                returnValue = false;
                _Log.Error("DTMUIApplication::BuildDevice: Failed to create Dtm Dummy device Object");
            }
            return returnValue;
        }

        /// <summary>
        /// The ActiveX calls pass this UI's _InvokeID, so the DTM can tell this control apart from
        /// others.
        /// </summary>
        public override void UnRegisterActiveX()
        {
            if (_DtmBO == null)
                return;

            _DtmBO.UnRegisterActiveX(_InvokeID);
        }

        public override bool SaveRequest()
        {
            if (_DtmBO == null)
            {
                return false;
            }
            return _DtmBO.SaveRequest();
        }

        public override void RegisterActiveX(object activeXCtrol)
        {
            if (_DtmBO == null)
                return;

            _DtmBO.RegisterActiveX(_InvokeID, activeXCtrol);
        }

        public override bool LockDataSet()
        {
            if (_DtmBO == null)
            {
                return false;
            }
            return _DtmBO.LockDataSet();
        }

        public override bool UnLockDataSet()
        {
            if (_DtmBO == null)
            {
                return false;
            }
            return _DtmBO.UnlockDataSet();
        }

        /// <summary>
        /// Path lookups return an empty string when there is no DTM.
        /// </summary>
        public override string GetSchemaPath()
        {
            if (_DtmBO == null)
            {
                return string.Empty;
            }
            return _DtmBO.GetSchemaPath();
        }

        public override string GetFileAbsolutePath(string filename)
        {
            if (_DtmBO == null)
            {
                return string.Empty;
            }
            return _DtmBO.GetFileAbsolutePath(filename);
        }

        public override void CloseActiveXControl()
        {
            if (_DtmBO == null)
                return;

            _DtmBO.CloseActiveXControlByInvokeID(_InvokeID);
        }

        public override bool EndAuditSequence()
        {
            if (_DtmBO == null)
            {
                return false;
            }
            return _DtmBO.EndAuditSequence();
        }

        public override bool StartAuditSequence()
        {
            if (_DtmBO == null)
            {
                return false;
            }
            return _DtmBO.StartAuditSequence();
        }

        public override void AuditTrailEvent(string auditTrialXml)
        {
            if (_DtmBO == null)
                return;

            _DtmBO.AuditTrailEvent(auditTrialXml);
        }

        public override int GetUserLevel()
        {
            int userLevel = 0;
            if (_DtmBO != null)
            {
                userLevel = _DtmBO.GetUserLevel();
            }
            return userLevel;
        }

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
        /// The DTM returns an int, which is cast to StatusCode, and its Code is returned. Both out
        /// strings start empty so they are assigned even without a DTM, in which case the code of
        /// StatusCode.Bad is returned.
        /// </summary>
        public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode ret = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;

            if (_DtmBO != null)
            {
                ret = (StatusCode)_DtmBO.ReadSync(context, itemsToRead, out result, out diagInfo);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: ReadSync : Result is Null"));
            }
            return ret.Code;
        }

        /// <summary>
        /// Follows the same contract as ReadSync, but uses the DTM's dispatcher read.
        /// </summary>
        public override int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            StatusCode ret = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;

            if (_DtmBO != null)
            {
                ret = (StatusCode)_DtmBO.ReadDispatcherSync(context, itemsToRead, out result, out diagInfo);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: ReadDispatcherSync : Result is Null"));
            }

            return ret.Code;
        }

        /// <summary>
        /// Follows the same status and out-parameter contract as ReadSync, for writes.
        /// </summary>
        public override int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            StatusCode ret = StatusCode.Bad;
            results = string.Empty;
            diagInfo = string.Empty;

            if (_DtmBO != null)
            {
                ret = (StatusCode)_DtmBO.WriteSync(context, itemsToWrite, out results, out diagInfo);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: WriteSync : Result is Null"));
            }
            return ret.Code;
        }

        /// <summary>
        /// Returns an empty string, and logs an error, when no DTM is present.
        /// </summary>
        public override string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            string result = string.Empty;
            if (_DtmBO != null)
            {
                result = _DtmBO.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: ShowUserDialog : Result is Null"));
            }
            return result;
        }

        /// <summary>
        /// Each feature query below returns false and logs an error when no DTM is present.
        /// </summary>
        public override bool IsFeatureSetMatch(int mode, string expressionString)
        {
            bool isFeatureSetMatch = false;

            if (_DtmBO != null)
            {
                isFeatureSetMatch = _DtmBO.IsFeatureSetMatch(mode, expressionString);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: IsFeatureSetMatch : Result is Null"));
            }
            return isFeatureSetMatch;
        }

        public override bool IsFeatureEnabled(int mode, string name)
        {
            bool isFeatureEnabled = false;

            if (_DtmBO != null)
            {
                isFeatureEnabled = _DtmBO.IsFeatureEnabled(mode, name);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: IsFeatureEnabled : Result is Null"));
            }
            return isFeatureEnabled;
        }

        public override bool IsAllFeaturesInitialized(int mode)
        {
            bool isFeaturesInitialized = false;

            if (_DtmBO != null)
            {
                isFeaturesInitialized = _DtmBO.IsAllFeaturesInitialized(mode);
            }
            else
            {
                _Log.Error(string.Format("DTM5700UIApplication :: IsAllFeaturesInitialized : Result is Null"));
            }

            return isFeaturesInitialized;
        }

        /// <summary>
        /// Without a DTM the refresh is dropped and nothing is logged.
        /// </summary>
        public override void RefreshItem(string name, object value)
        {
            if (_DtmBO != null)
            {
                _DtmBO.RefreshItem(name, value);
            }
        }

        public override bool IsPrivateDialogEnabled()
        {
            bool isPrivateDialogEnabled = false;

            if (_DtmBO != null)
            {
                // Only the exact string "True" enables private dialogs; a null return from
                // GetApplicationData leaves them disabled.
                isPrivateDialogEnabled = "True".Equals(_DtmBO.GetApplicationData("PrivateDialogEnabled")) ? true : false;
            }

            return isPrivateDialogEnabled;
        }

        /// <summary>
        /// Without a DTM the cancellation is dropped and nothing is logged.
        /// </summary>
        public override void CancelRequests(string sessionID)
        {
            if (_DtmBO != null)
            {
                _DtmBO.CancelRequests(sessionID);
            }

        }

        public override bool ExpireCache()
        {
            bool cacheState = false;
            if (_DtmBO != null)
            {
                cacheState = _DtmBO.ExpireCache();
            }
            return cacheState;
        }

        /// <summary>
        /// The parameters string is passed through unchanged; the result is false without a DTM.
        /// </summary>
        public override bool ExpireCacheParameters(string parameters)
        {
            bool state = false;
            if (_DtmBO != null) { state = _DtmBO.ExpireCacheParameters(parameters); }
            return state;
        }
    }
}
