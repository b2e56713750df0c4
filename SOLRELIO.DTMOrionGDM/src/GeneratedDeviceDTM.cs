/*
 * Implements the COM-visible generic HART device DTM. It registers itself under the FDT component
 * categories, sets up a file logger and package information from the assembly's folder, and builds
 * the objects that do the device work. Initialize creates a GDMHartDTMApplication and then an
 * OrionHARTDeviceDTMBase bound to this class's COM GUID. If either step fails, it disposes both
 * and throws. The base object's ActiveX control map is what the online state, language and upload
 * notifications are sent over, reaching each control that implements IDTMGDMActiveXControl.
 */
using System;
using System.Diagnostics;
using System.IO;
using Jigfdt.Fdt100;

using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.DTMOrion;
using SOLRELIO.Util;
using System.Reflection;


using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text;

namespace SOLRELIO.DTMOrionGDM
{
    /// <summary>
    /// This is the Generic Device DTM from which all device specific DTMs are derived.
    /// </summary>
    [
         ComVisible(true),
         Guid("C6738FBB-434B-4066-886E-3E5FAEF285B6"),
         ProgId("SOLRELIO.DTMOrionGDM.GeneratedDeviceDTM"),
         ClassInterface(ClassInterfaceType.None)
    ]
    public class GeneratedDeviceDTM : GenericDeviceDTM2, IGDMDeviceDtm
    {
        #region Constructor
        /// <summary>
        /// Create an instance of Device dtm
        /// </summary>
        public GeneratedDeviceDTM() :  base()
        {
            // The directory of the loaded assembly, which GetPackageAssemblyInfo passes on as the
            // package location.
            _DTMPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (_DTMPath.Contains("file:\\"))
            {
                _DTMPath = _DTMPath.Replace("file:\\", "");
            }

        }
        #endregion
        #region implementation of SOLRELIO Interfaces

        protected override void InitializeLogger()
        {
            string codeBase = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Location is a plain path (the CodeBase URI kept a "file:" prefix, which under Mono is
            // not "file:\\"); a "file:\\" prefix would still be removed

            if (codeBase.Contains("file:\\"))
            {
                codeBase = codeBase.Replace("file:\\", "");
            }

            // The log is written to ApplicationLog.log in an "Orion GDM HART DTM" folder under the
            // user's local application data, while logConfig.xml is read from beside the assembly.
            string logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine("Orion GDM HART DTM", "ApplicationLog"));
            string logConfigPath = Path.Combine(codeBase, "logConfig.xml");

            _Log = new Logger(logFilePath + ".log", logConfigPath, LogType.File);
        }
        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Package name, version and public key token are fixed strings; only the location
            // depends on where the assembly is installed.
            return new AssemblyPackageInformation("SOLRELIO.OrionGDMPackage", "2.0.0.0", "3d18cfee182f312c", _DTMPath);
        }

        #endregion

        /// <summary>
        /// COM registration passes the full class key path. The HKEY_CLASSES_ROOT\ prefix is
        /// stripped because the key is opened relative to Registry.ClassesRoot.
        /// </summary>
        [ComRegisterFunction]
        public static void ComRegister(string key)
        {
            StringBuilder builder = new StringBuilder(key);
            builder.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Opened writable because the three category subkeys below are created inside it. This
            // requires the Implemented Categories key to exist already, since OpenSubKey returns
            // null for a missing key.
            RegistryKey target = Registry.ClassesRoot.OpenSubKey(builder.ToString() + "\\Implemented Categories", true);

            // For Creating Sub key - targetkey
            RegistryKey skey = target.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            skey.SetValue("", "FDT DTM");
            skey.Close();

            // For Creating Sub key - targetkey
            skey = target.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            skey.SetValue("", "FDT DTM Device");
            skey.Close();


            // For Creating Sub key - targetkey , protocol HART
            string keyGUID = EnumUtility.GetEnumDescription(Protocol.HART);
            RegistryKey protocolKey = target.CreateSubKey(keyGUID, RegistryKeyPermissionCheck.ReadWriteSubTree);
            protocolKey.SetValue("", Protocol.HART.ToString());
            protocolKey.Close();
        }

        [ComUnregisterFunction]
        public static void ComUnregister(string key)
        {
            StringBuilder builder = new StringBuilder(key);
            builder.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey ck = Registry.ClassesRoot.OpenSubKey(builder.ToString(), true);
            // Deletes the whole class key recursively, including the category subkeys that
            // ComRegister wrote.
            Registry.ClassesRoot.DeleteSubKeyTree(builder.ToString());
        }

        public override void NotifyActiveXOnOnlineStateChanged(bool state)
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
                return;

            // Each entry and its control are checked for null, and controls that do not implement
            // IDTMGDMActiveXControl are skipped without notice.
            foreach (ActiveXInformation activeXInfo in _DtmBase.ActiveXControlMap)
            {
                if ((activeXInfo != null) && (activeXInfo.ActiveX != null))
                {
                    var activeXControl = activeXInfo.ActiveX as global::SOLRELIO.DTMOrionGDM.IDTMGDMActiveXControl;
                    if (activeXControl != null)
                    {
                        activeXControl.OnOnlineStateChanged(state);
                    }
                }
            }
        }

        protected override void OnLanguageChanged(int languageID)
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
                return;

            foreach (ActiveXInformation activeXInfo in _DtmBase.ActiveXControlMap)
            {
                if (activeXInfo != null)
                {
                    // A null ActiveX simply makes the as cast yield null, so only the entry itself
                    // needs a null check here.
                    var activeXControl = activeXInfo.ActiveX as global::SOLRELIO.DTMOrionGDM.IDTMGDMActiveXControl;
                    if (activeXControl != null)
                    {
                        activeXControl.OnLanguageChanged(languageID);
                    }
                }
            }
        }

        public override void OnUploadFinished()
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
                return;

            foreach (ActiveXInformation activeXInfo in _DtmBase.ActiveXControlMap)
            {
                if (activeXInfo != null)
                {
                    var activeXControl = activeXInfo.ActiveX as global::SOLRELIO.DTMOrionGDM.IDTMGDMActiveXControl;
                    if (activeXControl != null)
                    {
                        activeXControl.OnUploadFinished();
                    }
                }
            }
        }

        /// <summary>
        /// retValue starts false, so an exception thrown inside the try block also reaches the
        /// cleanup in finally. That cleanup disposes whatever was created and throws a new
        /// Exception in its place.
        /// </summary>
        protected override void Initialize()
        {
            bool retValue = false;
            IDPIDTMApplication dtmApp = null;

            try
            {
                AssemblyPackageInformation packageInfo = GetPackageAssemblyInfo();

                dtmApp = new GDMHartDTMApplication(_Log, packageInfo);

                retValue = dtmApp.Initialize();

                if (retValue == true)
                {
                    // The base object gets this class's GUID from its Guid attribute, together
                    // with the DTMGDMActiveXControl type name.
                    string uuid = typeof(GeneratedDeviceDTM).GUID.ToString();

                    string activeXControlName = "SOLRELIO.DTMOrionGDM.DTMGDMActiveXControl";

                    _DtmBase = new OrionHARTDeviceDTMBase(_Log, dtmApp, uuid, activeXControlName);

                    retValue = _DtmBase.Initialize(this);

                    if (retValue == false)
                    {
                        _Log.Debug("GeneratedDeviceDTM::Initialize: Failed to Initialize.");
                        // Returning here still runs finally, which sees retValue false, disposes
                        // both objects and throws.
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
                if (retValue == false)
                {
                    if (_DtmBase != null)
                    {
                        _DtmBase.Dispose();
                        // Setting _DtmBase to null makes the notification methods return early
                        // after a failed start.
                        _DtmBase = null;
                    }

                    if (dtmApp != null)
                    {
                        dtmApp.Dispose();
                        dtmApp = null;
                    }

                    throw new Exception("Orion GDM DTM initialization Failed.");
                }
            }
        }
    }
}
