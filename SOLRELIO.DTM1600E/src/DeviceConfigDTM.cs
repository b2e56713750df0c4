/*
 * A COM-registered device DTM for the 1600E over EtherNet/IP. Registration adds FDT category
 * subkeys and a protocol subkey under the class key, and unregistration deletes the whole class
 * key tree. Initialize starts a DTM1600Application and, on success, a DTMDeviceDTMBase that names
 * DTM1600EActiveXControl as its control class. The three notification overrides fan events out
 * over that base's ActiveXControlMap to each open control implementing IDTM1600EActiveXControl.
 * InitializeLogger routes all logging through an async wrapper to a size-rolled file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.DTM1600;
using SOLRELIO.Network;
using SOLRELIO.Util;
using Jigfdt.Fdt100;
using System.Diagnostics;
using System.Windows;



namespace SOLRELIO.DTM1600E
{
    #region DTM Communications Initialization Methods

    [ComVisible(true),
    ProgId("SOLRELIO.DTM1600E.Device1600EConfigDTM"),
    Guid("C42C261D-5E3F-40B2-A1DA-09D854B91CFE"),
    ClassInterface(ClassInterfaceType.None)
    ]
    public class DeviceConfigDTM : GenericDeviceDTM2, I1600DeviceDtm, IDeviceDtm
    {
        #region Members
        /// <summary>
        /// Class logger passed to the application and the DTM base in Initialize.
        /// </summary>
        protected NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region FDTDevice Life Cycle Members

        public DeviceConfigDTM()
        {
            // Location is a plain file path, unlike the code base used by the ActiveX control; the
            // result becomes the package path in GetPackageAssemblyInfo.
            _DTMPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (_DTMPath.Contains("file:\\"))
            {
                _DTMPath = _DTMPath.Replace("file:\\", "");
            }

        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Assigning LogManager.Configuration replaces the process-wide NLog configuration, so
        /// every logger in the process, not only this DTM's, writes to this file.
        /// </summary>
        protected override void InitializeLogger()
        {


            var config = new NLog.Config.LoggingConfiguration();

            var loggerApp_FileTarget = new NLog.Targets.FileTarget();
            config.AddTarget("file", loggerApp_FileTarget);
            // specialfolder expands to the user's local application data folder, under a 1600E
            // subfolder.
            loggerApp_FileTarget.FileName = "${specialfolder:folder=LocalApplicationData}/1600E/ApplicationLog.log/Application/Application.log";
            loggerApp_FileTarget.ArchiveFileName = "${specialfolder:folder=LocalApplicationData}/1600E/ApplicationLog.log/Application/Application.log.{#}";
            // Once the log passes 1048500 bytes it is archived under the numbered name, with at
            // most 20 archives kept in rolling order.
            loggerApp_FileTarget.ArchiveAboveSize = 1048500;
            loggerApp_FileTarget.MaxArchiveFiles = 20;
            loggerApp_FileTarget.ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.Rolling;
            loggerApp_FileTarget.ConcurrentWrites = true;
            loggerApp_FileTarget.Layout = "${longdate} ${level:uppercase=true} ${message}";


            //wrap File Target in Async target for better performance
            var asyncTargetApplication = new NLog.Targets.Wrappers.AsyncTargetWrapper(loggerApp_FileTarget);
            // The rule sends Debug and higher from all loggers ("*") to the async wrapper, which
            // writes through to the file target.
            config.AddTarget("file", asyncTargetApplication);
            // Define rules
            var ruleApp = new NLog.Config.LoggingRule("*", NLog.LogLevel.Debug, asyncTargetApplication);
            config.LoggingRules.Add(ruleApp);

            NLog.LogManager.Configuration = config;
        }


        /// <summary>
        /// The HKEY_CLASSES_ROOT prefix is removed because the key is opened relative to
        /// ClassesRoot; two category subkeys and one protocol subkey are then created under
        /// Implemented Categories.
        /// </summary>
        [ComRegisterFunction]
        public static void ComRegister(String key)
        {
            StringBuilder KeyName = new StringBuilder(key);
            // The protocol subkey's name is the description text of Protocol.EtherNetIP.
            string protocol = SOLRELIO.Util.EnumUtility.GetEnumDescription(Protocol.EtherNetIP);
            KeyName.Replace("HKEY_CLASSES_ROOT\\", "");

            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(KeyName.ToString() + @"\Implemented Categories", true);
            Microsoft.Win32.RegistryKey gui = rk.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            gui.SetValue("", "FDT DTM");
            gui.Close();
            Microsoft.Win32.RegistryKey device = rk.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            device.SetValue("", "FDT DTM Device");
            device.Close();
            Microsoft.Win32.RegistryKey keyprotocol = rk.CreateSubKey(protocol, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            keyprotocol.SetValue("", "EtherNetIP");
            keyprotocol.Close();
        }

        /// <summary>
        /// Removes the whole class key tree, including the category subkeys that ComRegister added.
        /// </summary>
        [ComUnregisterFunction]
        public static void ComUnregister(String key)
        {
            StringBuilder KeyName = new StringBuilder(key);
            KeyName.Replace("HKEY_CLASSES_ROOT\\", "");
            Microsoft.Win32.RegistryKey ck = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(KeyName.ToString(), true);
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(KeyName.ToString());
        }
        #endregion

        #region Override methods


        /// <summary>
        /// Null entries and controls that are not IDTM1600EActiveXControl are skipped; each control
        /// then acts only if it was opened for the online function.
        /// </summary>
        public override void NotifyActiveXOnOnlineStateChanged(bool state)
        {
            if (null == _DtmBase || null == _DtmBase.ActiveXControlMap)
            {
                return;
            }
            foreach (ActiveXInformation item in _DtmBase.ActiveXControlMap)
            {
                if (null != item && null != item.ActiveX)
                {
                    IDTM1600EActiveXControl activexControl = item.ActiveX as IDTM1600EActiveXControl;
                    if (null != activexControl)
                    {
                        activexControl.OnOnlineStateChanged(state);
                    }
                }
            }
        }

        /// <summary>
        /// Passes upload completion to each open 1600E control, which refreshes the device and its
        /// active widget.
        /// </summary>
        public override void OnUploadFinished()
        {
            if (null == _DtmBase || null == _DtmBase.ActiveXControlMap)
            {
                return;
            }
            foreach (ActiveXInformation item in _DtmBase.ActiveXControlMap)
            {
                if (null != item && null != item.ActiveX)
                {
                    IDTM1600EActiveXControl activexControl = item.ActiveX as IDTM1600EActiveXControl;
                    if (null != activexControl)
                    {
                        activexControl.OnUploadFinished();
                    }
                }
            }

        }


        /// <summary>
        /// The separate null check on ActiveX is not needed here, because the as cast already
        /// yields null for it.
        /// </summary>
        protected override void OnLanguageChanged(int languageID)
        {
            if (null == _DtmBase || null == _DtmBase.ActiveXControlMap)
            {
                return;
            }
            foreach (ActiveXInformation item in _DtmBase.ActiveXControlMap)
            {
                if (null != item)
                {
                    IDTM1600EActiveXControl actXControl = item.ActiveX as IDTM1600EActiveXControl;
                    if (null != actXControl)
                    {
                        actXControl.OnLanguageChanged(languageID);
                    }
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// The finally block sees success false on any failure or exception, disposes whatever was
        /// created, and throws, so an exception raised in the try also ends as this generic
        /// exception.
        /// </summary>
        protected override void Initialize()
        {
            bool success = false;
            IDPIDTMApplication solrelioApplication = null;
            try
            {
                AssemblyPackageInformation packageInfo = GetPackageAssemblyInfo();
                solrelioApplication = new DTM1600Application(_Log, packageInfo);
                success = solrelioApplication.Initialize();
                if (success)
                {
                    // The DTM id is the Guid attribute of this class, the same id it is registered
                    // under.
                    string dtmId = typeof(DeviceConfigDTM).GUID.ToString();
                    // Matches the ProgId and full type name of DTM1600EActiveXControl, which the
                    // base uses to create the control.
                    string activeXClassName = "SOLRELIO.DTM1600E.DTM1600EActiveXControl";
                    _DtmBase = new DTMDeviceDTMBase(_Log, solrelioApplication, dtmId, activeXClassName);
                    success = _DtmBase.Initialize(this);
                    if (!success)
                    {
                        _Log.Error("DeviceConfigDTM::Initialize: Device initialization failed.");
                        // Returning from inside try still runs finally, which cleans up and throws
                        // because success is false.
                        return;
                    }

                }
                else
                {
                    _Log.Error("DeviceConfigDTM::Initialize: Device initialization failed.");

                }
            }
            finally
            {
                if (!success)
                {

                    if (null != _DtmBase)
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }
                    if (null != solrelioApplication)
                    {
                        solrelioApplication.Dispose();
                        solrelioApplication = null;
                    }
                    throw new Exception("Device1600EDTM initialization Failed.");
                }
            }



        }

        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Same package values as the ActiveX control, but the path here is the Location-based
            // directory.
            return new AssemblyPackageInformation("SOLRELIO.DTM1600EPackage", "1.0.25.0", "41580488ad88fd65", _DTMPath);
        }

        #endregion
    }
    #endregion
}
