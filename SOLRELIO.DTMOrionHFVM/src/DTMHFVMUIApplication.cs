/*
 * Connects a device user interface to an HFVM device DTM object. The constructor takes the device
 * tag and language from that object. BuildDevice creates the data source, then builds the device
 * either through the base framework or, for software revisions above 17, through the dependency
 * container. The remaining overrides forward host requests such as reads, writes, locking,
 * auditing, features and application data to the DTM object. Each forwarding method checks that
 * object first and falls back to false, an empty string, zero, null or a Bad status when it is
 * missing, logging some of these cases.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using System.Reflection;
using SOLRELIO.Network;
using System.Windows.Forms;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTMOrionHFVM
{
    public class DTMHFVMUIApplication : DTMUIApplication
    {
        #region Members

        /// <summary>
        /// DtmBO is pointer to DtmHART business object
        /// </summary>
        private IHFVMDeviceDtm _DtmBO = null;

        #endregion

        #region Constructor
        /// <summary>
        /// With a null DTM object the tag and language keep whatever the base constructor left, and
        /// only an error is logged; every later forwarding call then takes its fallback branch. The
        /// _DeviceTag set here is the key that BuildDevice(string) uses to look up the device
        /// definition and to register the built device.
        /// </summary>
        public DTMHFVMUIApplication(IHFVMDeviceDtm dtmBO, ILogger logger, string invokeID, AssemblyPackageInformation packageInfo)
            : base(logger, invokeID, packageInfo)
        {
            _DtmBO = dtmBO;
            if (_DtmBO != null)
            {
                _DeviceTag = _DtmBO.GetDeviceDTMName();
                _LanguageID = _DtmBO.GetLanguageID();
                return;
            }
            _Log.Error(string.Format("DTMHFVMUIApplication::DTMSGMUIApplication: DtmBO is Null."));   
        }
        #endregion
      
        #region Methods

        /// <summary>
        /// Initalize the DtmService class with Host and builds the device UI
        /// </summary>
        /// <returns></returns>
        public override bool BuildDevice()
        {
            // This starts as true; when no DTM object exists and neither build path runs, the
            // missing device below turns it to false.
            bool returnValue = true;
            // The connection properties name the HART DTM connection type and are attached to the
            // data source before either build path runs, so BuildDevice(string) finds _DataSource
            // already set.
            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.dtm.hart";

            /// Create the data source
            _DataSource = new DTMHFVMDataSource(this, _Log)
            {
                ConnectionProperties = properties
            };

            if (_DtmBO != null)
            {
                int revision;
                // SoftwareRevision picks the build path: "18" parses to 18 and takes the HFVM
                // path. "17", an empty string or any non-numeric text fails the test and falls
                // back to the base framework build.
                if (int.TryParse(_DtmBO.GetApplicationData("SoftwareRevision"), out revision) && revision > 17)
                    returnValue = BuildDevice("HFVM");
                else
                    returnValue = base.BuildDevice();
            }
            // This runs after either build path and replaces the control factory set inside
            // BuildDevice(string). If no build ran, _Device is null and the build has failed.
            if (returnValue && _Device != null)
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
            else
                returnValue = false;
            if (!returnValue)
                _Log.Error(string.Format("DTMHFVMUIApplication::BuildDevice: BuildDevice Operation is Failed, returning false."));
            return returnValue;
        }

        /// <summary>
        /// Builds the device through the dependency container in this order: initialize types for
        /// deviceName, load resources, look up the device definition by _DeviceTag, load its UI
        /// type, then resolve and configure it. Each missing piece logs an error and returns false;
        /// _Device stays unchanged unless resolution has already run.
        /// </summary>
        public bool BuildDevice(string deviceName)
        {           
            bool returnValue = false;
            // The data source must exist first; BuildDevice() creates it before calling here, and
            // a direct call without it fails at once without logging.
            if (_DataSource == null) { return returnValue; }
            /// Initialize the types (assemblies, hostname etc)
            returnValue = Initialize(deviceName);
            if (!returnValue)
            {
                _Log.Error(string.Format("DTMUIApplication::BuildDevice: Failed to Intialize _Package or _DeviceRegistry, Returning False"));
                return returnValue;
            }
            /// Creates and loads the resource language provider
            LoadResourceProvider();

            #region Load deviceDefinition ( uidefinition.cfgxml, fdadefinition.cfgxml, clientdefinition.cfgxml & fdaOptionsdefination.cfgxml )
            // The definition supplies the UI type name and the UI and client configuration paths
            // read on the next lines; a tag with no definition ends the build.
            DeviceDefinition deviceDefinition = DeviceRegistry.GetDeviceDefinition(_DeviceTag);
            if (deviceDefinition == null)
            {
                _Log.Error(string.Format("DTMUIApplication::BuildDevice: DeviceDefinition is NULL"));
                return false;
            }
            var applicationName = deviceDefinition.UIDeviceDefinition.Type;
            var deviceConfigPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;
            var fdaConfigPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;
            #endregion
            Type deviceType = null;
            Assembly assembly = null;

            #region Register and Resolve the device "DeviceType" with the Unity Container
         
            if (_TypeLoader == null)
            {
                _Log.Error(string.Format("DTMUIApplication :: BuildDevice: TypeLoader Object is NULL"));
                return false;
            }

            // LoadFrom turns the UI type name from the definition into a Type. A name it cannot
            // load leaves deviceType null and ends the build.
            _TypeLoader.LoadFrom(applicationName,out deviceType, out assembly);
            if (deviceType == null)
            {
                _Log.Error(string.Format("DTMUIApplication :: BuildDevice: deviceType Object is NULL"));
                return false;
            }
            if (Container == null)
            {
                _Log.Error(string.Format("DTMUIApplication :: BuildDevice: Container Object is NULL"));
            }
            // The data source and definition are registered as instances before the device type,
            // so both are already in the container when Resolve constructs the device.
            Container.RegisterInstance<IDataSource>(_DataSource);
            Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);
            _Device = Container.Resolve<IDevice>();

            if (Device != null)
            {
                _Device.DeviceConfigurationPath = deviceConfigPath;
                _Device.FDADeviceConfigurationPath = fdaConfigPath;
                if (!string.IsNullOrEmpty(deviceDefinition.ClientDeviceDefinition.ResourcePath))
                {
                    _Device.ResourcePath = deviceDefinition.ClientDeviceDefinition.ResourcePath;
                }                
                // After Initialize, the client configuration is loaded again from fdaConfigPath
                // with every '0' character turned into '1'. For example, ...\client_V0.cfgxml
                // becomes ...\client_V1.cfgxml, and any other '0' in the path changes as well.
                _Device.Initialize();
                // Only devices above software revision 17 are built here (BuildDevice): as the DTM does
                // (OrionHartDTMApplication.LoadConfigurations), their V1 client configuration is loaded over V0.
                _Device.FDADeviceConfiguration.Load(fdaConfigPath.Replace('0', '1'));
                // The configured device is also registered under _DeviceTag as a named instance,
                // separate from the unnamed IDevice type registration above.
                Container.RegisterInstance<IDevice>(_DeviceTag, Device);
                _Device.ControlFactory = new DtmDeviceControlFactory(_Log);
                _Device.ResourceProvider = ResourceProvider;
                // GetUserLevel yields 0 when there is no DTM object, so the device then gets level
                // 0.
                _Device.UserLevel = GetUserLevel();

                returnValue = true;
            }
            else
            {
                returnValue = false;
                _Log.Error(string.Format("DTMUIApplication::BuildDevice: Failed to create Dtm Dummy device Object"));
            }
            #endregion

            return returnValue;
        }

		/// <summary>
        /// Implementation of the IDTMwpfApplication::UnRegisterActiveX function
        /// </summary>
        public override void UnRegisterActiveX()
        {
            if (_DtmBO != null)
            {
                // _InvokeID from the constructor identifies this UI instance to the DTM object;
                // the same ID is passed when registering and closing the ActiveX control.
                _DtmBO.UnRegisterActiveX(_InvokeID);
                _Log.Debug("DTMHFVMUIApplication :: UnRegisterActiveX : " + _InvokeID);
            }
        }

        /// <summary>
        /// Implementation of the IDTMwpfApplication::SaveRequest Function
        /// </summary>
        public override bool SaveRequest()
        {
            // Without a DTM object nothing is saved and false is returned without logging.
            if (_DtmBO == null) { return false; }
            return _DtmBO.SaveRequest();
        }

        /// <summary>
        /// Implementation of the 
        /// IDTMwpfApplication::RegisterActiveX function
        /// </summary>
        public override void RegisterActiveX(object activeXCtrol)
        {
            if (_DtmBO != null)
            {
                _DtmBO.RegisterActiveX(_InvokeID, activeXCtrol);
            }
        }

        /// <summary>
        /// Implementation of the IDTMwpfApplication::LockDataSet Function
        /// </summary>
        public override bool LockDataSet()
        {
            if (_DtmBO == null) { return false; }
            return _DtmBO.LockDataSet();            
        }

        /// <summary>
        /// Implementation of IDTMwpfApplication::UnLockDataSet Function
        /// </summary>
        public override bool UnLockDataSet()
        {
            if (_DtmBO == null) { return false; }
            return _DtmBO.UnlockDataSet();
        }

        /// <summary>
        /// Implementation of the
        /// IDTMwpfApplication::GetSchemaPath Function
        /// </summary>
        public override string GetSchemaPath()
        {
            if (_DtmBO == null) { return string.Empty; };
            return _DtmBO.GetSchemaPath();            
        }

        /// <summary>
        /// Implementation of IDTMWpfApplication::GetFileAbsolutePath
        /// </summary>
        public override string GetFileAbsolutePath(string filename)
        {
            if (_DtmBO == null) { return string.Empty; };
            return _DtmBO.GetFileAbsolutePath(filename);            
        }

        /// <summary>
        /// Implementation of the 
        /// IDTMwpfApplication::CloseActiveXControl function
        /// </summary>
        public override void CloseActiveXControl()
        {
            if (_DtmBO != null)
            {
                _DtmBO.CloseActiveXControlByInvokeID(_InvokeID);                
            }
        }
        /// <summary>
        /// Implemnation of IDTMwpfApplication::EndAuditSequence Function
        /// </summary>
        public override bool EndAuditSequence()
        {
            if (_DtmBO == null) { return false; }
            return _DtmBO.EndAuditSequence();            
        }

        /// <summary>
        /// Implemnation of IDTMwpfApplication::StartAuditSequence Function
        /// </summary>
        public override bool StartAuditSequence()
        {
            if (_DtmBO == null) { return false; }
            return _DtmBO.StartAuditSequence();           
        }

        /// <summary>
        /// Implemnation of IDTMwpfApplication::AuditTrailEvent Function
        /// </summary>
        public override void AuditTrailEvent(string auditTrialXml)
        {
            if (_DtmBO != null)
            {
                _DtmBO.AuditTrailEvent(auditTrialXml);                
            }
        }

        /// <summary>
        /// Implementation of the IDTMwpfApplication::GetUserLevel method
        /// </summary>
        public override int GetUserLevel()
        {
            // 0 is the access level reported when no DTM object exists.
            int accesslevel = 0;
            if (_DtmBO != null)
            {
                accesslevel = _DtmBO.GetUserLevel();
            }
           return accesslevel;
        }

        /// <summary>
        /// Implementation of the IDTMwpfApplication::GetFrameContainer
        /// </summary>
        public override IFdtContainer GetFrameContainer()
        {
            IFdtContainer container = null;
            if (_DtmBO != null)
            {
                container = _DtmBO.GetFrameContainer();
            }
           return container;
        }


        public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            // The status starts as Bad so the returned code signals failure when there is no DTM
            // object. The out strings are cleared first because C# requires them to be assigned on
            // that path too. The DTM's integer result is cast to StatusCode and its Code returned.
            StatusCode returnValue = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;
            if (_DtmBO != null)
            {
                returnValue = (StatusCode)_DtmBO.ReadSync(context,itemsToRead,out result,out diagInfo);
            }
            else
            {
                _Log.Error(string.Format("DTMHFVMUIApplication::ReadSync: Read Failed, DtmBO pointer is NULL."));   
            }
            return returnValue.Code;
        }

        public override int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            // Same Bad-by-default pattern as ReadSync, forwarding to the dispatcher read instead.
            StatusCode returnValue = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;
            if (_DtmBO != null)
            {
                returnValue = (StatusCode)_DtmBO.ReadDispatcherSync(context,itemsToRead,out result,out diagInfo);
            }
            else
            {
                _Log.Error(string.Format("DTMHFVMUIApplication::ReadDispatcherSync: Failed to Read, DtmBO pointer is NULL."));   
            }
            return returnValue.Code;
        }

        public override int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            // Same Bad-by-default pattern as ReadSync, forwarding the write request.
            StatusCode returnValue = StatusCode.Bad;
            results = string.Empty;
            diagInfo = string.Empty;
            if (_DtmBO != null)
            {
                returnValue = (StatusCode)_DtmBO.WriteSync(context,itemsToWrite, out results, out diagInfo);
            }
            else
            {
                _Log.Error(string.Format("DTMHFVMUIApplication::WriteSync: Failed to Write, DtmBO pointer is NULL."));
            }
            return returnValue.Code;
        }

        public override string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            // The caller gets an empty answer when no DTM object can show the dialog.
            string returnValue = string.Empty;
            if (_DtmBO != null)
            {
                returnValue = _DtmBO.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
            }
            else
            {
                _Log.Error("DTMHFVMUIApplication::ShowUserDialog: DtmBO pointer is NULL.");
            }
            return returnValue;
        }

        /// <summary>
        /// Implementation of IDTMwpfApplication::IsFeatureSetMatch Function
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="expressionString"></param>
        /// <returns></returns>
        public override bool IsFeatureSetMatch(int mode, string expressionString)
        {
            bool returnValue = false;
            if (_DtmBO != null)
            {
                returnValue = _DtmBO.IsFeatureSetMatch(mode, expressionString);
            }
            else
            {
                _Log.Error(string.Format("DTMHFVMUIApplication::IsFeatureSetMatch: DtmBO pointer is NULL."));   
            }
            return returnValue;
        }

        public override bool IsFeatureEnabled(int mode, string name)
        {
            bool returnValue = false;
            if (_DtmBO != null)
            {
                returnValue = _DtmBO.IsFeatureEnabled(mode, name);
            }
            else
            {
                _Log.Error(string.Format("DTMHFVMUIApplication::IsFeatureEnabled: DtmBO pointer is NULL."));   
            }
            return returnValue;
        }

        public override bool IsAllFeaturesInitialized(int mode)
        {
            bool returnValue = false;
            if (_DtmBO != null)
            {
                returnValue = _DtmBO.IsAllFeaturesInitialized(mode);
            }
            else
            {
                _Log.Error(string.Format("DTMHFVMUIApplication::IsAllFeaturesInitialized: DtmBO pointer is NULL."));   
            }
            return returnValue;
        }

        public override void RefreshItem(string name, object value)
        {
            if (_DtmBO != null)
            {
                _DtmBO.RefreshItem(name, value);
            }
        }

        public override bool IsPrivateDialogEnabled()
        {
            bool returnValue = false;
            if (_DtmBO != null)
            {
                // The match is exact and case-sensitive: only "True" enables private dialogs,
                // while "true", "TRUE", an empty or a missing value give false.
                // DTMHFVMUIDevice.LaunchUseCase relies on this result to decide whether it opens
                // its own popups.
                returnValue = ("True".Equals(_DtmBO.GetApplicationData("PrivateDialogEnabled")) ? true : false);
            }
            return returnValue;
        }
        public override void CancelRequests(string sessionID)
        {
            if (_DtmBO != null)
            {
                _DtmBO.CancelRequests(sessionID);
            }
        }
        public override void ReadFeature(string featureName)
        {
            if (_DtmBO != null)
            {
                _DtmBO.ReadFeature(featureName);
            }
            else
            {
                _Log.Error("DTMHFVMUIApplication::ReadFeature: DtmBO pointer is NULL.");
            }
        }

        /// <summary>
        /// To get device configuration from device manager.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public override string GetApplicationData(string parameterName)
        {
            string parameterValue = string.Empty;
            if (_DtmBO != null)
            {
                // The interface documents an empty string for a parameter it does not find, so
                // callers get the same value whether the parameter or the DTM object is missing;
                // the latter is logged only at debug level.
                parameterValue = _DtmBO.GetApplicationData(parameterName);
            }
            else
            {
                _Log.Debug("DTMHFVMUIApplication :: GetApplicationData : DtmBo pointer is null.");
            }
            return parameterValue;
        }

        /// <summary>
        /// To set device configuration to device manager.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="value"></param>
        public override void SetApplicationData(string parameterName, string value)
        {
            if (_DtmBO != null)
            {
                // The DTM's success flag is dropped, because this override returns nothing to its
                // caller.
                _DtmBO.SetApplicationData(parameterName, value);
            }
            else
            {
                _Log.Debug("DTMHFVMUIApplication :: SetApplicationData : DtmBo pointer is null.");
            }
        }

        public override void ExpireAllCachedAndFeatures()
        {
            if (_DtmBO != null)
            {
                _DtmBO.ExpireAllCachedAndFeatures();
            }
            else
            {
                _Log.Error("DTMHFVMUIApplication::ExpireAllFeatures: DtmBO pointer is NULL.");
            }
        }

        public override bool IsFeatureRefreshed()
        {
            bool returnValue = false;
            if (_DtmBO != null)
            {
                returnValue = _DtmBO.IsFeatureRefreshed();
            }
            else
            {
                _Log.Error("DTMHFVMUIApplication::IsFeatureRefreshed: DtmBO pointer is NULL.");
            }
            return returnValue;
        }

        #endregion
    }
}
