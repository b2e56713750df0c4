/*
 * Exposes the ELVABEX HART DTM as a COM-visible FDT device DTM. The constructor finds the
 * assembly's folder, which GetPackageAssemblyInfo passes into the package information. Initialize
 * uses that information to build and initialize an ELVABEXHartDTMApplication and then an
 * OrionHARTDeviceDTMBase tied to this class's GUID, and throws if either step fails. The static
 * COM functions add or remove the category and protocol registry keys. The notification overrides
 * fan out online state, language and upload-finished events to every hosted control that
 * implements IDTMSGMActiveXControl.
 */
using System;
using System.Text;

using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;

using SOLRELIO.DTM;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Common;
using Jigfdt.Fdt100;
using Util = SOLRELIO.Util;
using System.Reflection;
using SOLRELIO.DTMOrion;

namespace SOLRELIO.DTMOrionELVABEX
{
    #region Global defines

    [ComVisible(true)]
    [Guid("EEB5DE8A-19F0-4C52-AB6C-B9151A6903D6")]
    [ProgId("SOLRELIO.DTMOrionELVABEX.GeneratedDeviceDTM")]
    [ClassInterface(ClassInterfaceType.None)]
    #endregion
    public class GeneratedDeviceDTM : GenericDeviceDTM2, ISGMDeviceDtm
    {
        #region Constructor

        /// <summary>
        /// Works out the folder this assembly was loaded from.
        /// </summary>
        public GeneratedDeviceDTM()
        {
            _Log.Debug("GeneratedDeviceDTM Constructor.");
            // The result feeds GetPackageAssemblyInfo; a file:\ prefix, if the location string
            // contains one, is removed so the value is a plain folder path.
            _DTMPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (_DTMPath.Contains(@"file:\"))
            {
                _DTMPath = _DTMPath.Replace(@"file:\", "");
            }
        }

        #endregion

        #region Overriden Methods
        protected override void InitializeLogger()
        {
            // Same prefix stripping as in the constructor, repeated here because it may
            // run before _DTMPath is set.
            string exeFolderForConfig = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (exeFolderForConfig.Contains(@"file:\"))
            {
                exeFolderForConfig = exeFolderForConfig.Replace(@"file:\", "");
            }
            // Log files go under the user's local application data folder, while the log
            // configuration is read from logConfig.xml beside the assembly.
            string logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine("Orion ELVABEX HART DTM", "ApplicationLog"));
            string logConfigPath = Path.Combine(exeFolderForConfig, "logConfig.xml");
            // The ".log" suffix is appended to the combined folder path, so the file is
            // "ApplicationLog.log" inside the "Orion ELVABEX HART DTM" folder.
            _Log = new Util.Logger(logFilePath + ".log", logConfigPath, LogType.LOGFILE);
        }

        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Fixed package name, version and identity strings are passed together with the folder
            // found in the constructor.
            return new AssemblyPackageInformation("SOLRELIO.OrionELVABEXPackage", "2.0.0.0", "3d18cfee182f312c", this._DTMPath);
        }

        #region ComRegisterFunction ComUnregisterFunction

        [ComRegisterFunction()]
        public static void ComRegister(String key)
        {
            StringBuilder sb = new StringBuilder(key);
            // COM registration passes a full key path, and Registry.ClassesRoot already points at
            // that hive, so the prefix is stripped. For example,
            // HKEY_CLASSES_ROOT\CLSID\{EEB5DE8A-...} becomes CLSID\{EEB5DE8A-...}.
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(sb.ToString() + "\\Implemented Categories", true);

            RegistryKey newKey;
            // Two component category keys are created under Implemented Categories with display
            // names. A third key follows, named by the HART enum's description and holding the
            // enum name as its value.
            newKey = rk.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            newKey.SetValue("", "FDT DTM");
            newKey.Close();

            newKey = rk.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            newKey.SetValue("", "FDT DTM Device");
            newKey.Close();

            String keyname = EnumUtility.GetEnumDescription(Protocol.HART);
            newKey = rk.CreateSubKey(keyname, RegistryKeyPermissionCheck.ReadWriteSubTree);
            newKey.SetValue("", Protocol.HART.ToString());
            newKey.Close();
        }

        [ComUnregisterFunction()]
        public static void ComUnregister(String key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // Deleting the whole class key also removes the category subkeys written by
            // ComRegister.
            Registry.ClassesRoot.DeleteSubKeyTree(sb.ToString());
        }

        #endregion ComUnregisterFunction

        public override void NotifyActiveXOnOnlineStateChanged(bool state)
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }

            // Null entries and controls that don't implement IDTMSGMActiveXControl are skipped;
            // the same loop shape handles language changes and upload completion.
            foreach (ActiveXInformation activeXInformation in _DtmBase.ActiveXControlMap)
            {
                if (activeXInformation != null && activeXInformation.ActiveX != null)
                {
                    IDTMSGMActiveXControl activeXControl = activeXInformation.ActiveX as IDTMSGMActiveXControl;

                    if (activeXControl != null)
                    {
                        activeXControl.OnOnlineStateChanged(state);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the online-state loop, this one does not null-check ActiveX first; the as cast
        /// yields null for such entries, so they are skipped too.
        /// </summary>
        protected override void OnLanguageChanged(int languageID)
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }

            foreach (ActiveXInformation activeXInformation in _DtmBase.ActiveXControlMap)
            {
                if (activeXInformation != null)
                {
                    IDTMSGMActiveXControl activeXControl = activeXInformation.ActiveX as IDTMSGMActiveXControl;

                    if (activeXControl != null)
                    {
                        activeXControl.OnLanguageChanged(languageID);
                    }
                }
            }
        }


        /// <summary>
        /// Tells every ELVABEX control that the upload has finished, so each can refresh from the
        /// uploaded data.
        /// </summary>
        public override void OnUploadFinished()
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }

            foreach (ActiveXInformation activeXInformation in _DtmBase.ActiveXControlMap)
            {
                if (activeXInformation != null)
                {
                    IDTMSGMActiveXControl activeXControl = activeXInformation.ActiveX as IDTMSGMActiveXControl;

                    if (activeXControl != null)
                    {
                        activeXControl.OnUploadFinished();
                    }
                }
            }
        }

        protected override void Initialize()
        {
            Boolean isInitialized = false;
            IDPIDTMApplication app = null;
            // isInitialized stays false unless both initializations succeed, and the finally block
            // keys off it.
            try
            {
                // Create helper objects for configuration and SOLRELIOApplication
                var packageInformation = this.GetPackageAssemblyInfo();
                app = new ELVABEXHartDTMApplication(_Log, packageInformation);

                isInitialized = app.Initialize();

                if (isInitialized)
                {
                    // Initialize the Base
                    var dtmGuid = typeof(GeneratedDeviceDTM).GUID.ToString();
                    var assemblyName = @"SOLRELIO.DTMOrionELVABEX.DTMSGMActiveXControl";
                    // The base receives the class GUID and the control assembly name, and its
                    // Initialize receives this DTM.
                    _DtmBase = new OrionHARTDeviceDTMBase(_Log, app, dtmGuid, assemblyName);
                    isInitialized = _DtmBase.Initialize(this);

                    if (!isInitialized)
                    {
                        _Log.Debug("GeneratedDeviceDTM::Initialize: Failed to Initialize.");
                        return;
                    }
                }
                else
                {
                    _Log.Debug("GeneratedDeviceDTM::Initialize: Initialization is successfull.");
                }
            }
            finally
            {
                // On any failure, whether a false return or an exception inside try, the base and
                // the application are disposed and cleared, and a new exception is thrown. Because
                // it is thrown from finally, it replaces any exception already in flight.
                if (!isInitialized)
                {
                    if (_DtmBase != null)
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }

                    if (app != null)
                    {
                        app.Dispose();
                        app = null;
                    }
                    
                    var errorMessage = "DeviceELVABEX DTM initialization Failed.";
                    throw new System.Exception(errorMessage);
                }
            }
        }

        #endregion
    }
}
