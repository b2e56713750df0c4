using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.DTMOrion;
using SOLRELIO.Util;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SOLRELIO.DTMOrionHFVM
{
    /// <summary>
    /// GENERATED class from which the .NET COM Interop interface will be derived.
    /// 
    /// This class also serves as the "basis" for any .NET Methods or Events that are to be called from/by a COM client.
    /// Any public methods or attributes created in this class will have a COM interface derived and generated during project compilation.  
    /// 
    /// This GENERATED class is implemented only to call a generic base class method and return error codes.
    /// </summary>
    [ComVisible(true)]
    [Guid("382C6769-3EDB-45F7-B1F1-65FE5D5FCBC4")]
    [ProgId("SOLRELIO.DTMOrionHFVM.GeneratedDeviceDTM")]
    [ClassInterface(ClassInterfaceType.None)]
    public class GeneratedDeviceDTM : GenericDeviceDTM2, IHFVMDeviceDtm
    {
        public GeneratedDeviceDTM()
        {
            _Log.Debug("GeneratedDeviceDTM Constructor.");
            // Location is a plain directory path (the CodeBase URI, as in the ActiveX control, kept a
            // "file:" prefix, which under Mono is not "file:\"); a "file:\" prefix would still be removed.
            _DTMPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (_DTMPath.Contains("file:\\"))
            {
                _DTMPath = _DTMPath.Replace("file:\\", "");
            }
        }
        #region GenericDeviceDTM2 Overrides
        /// <summary>
        /// Initialize the Logger
        /// </summary>
        /// 
        protected override void InitializeLogger()
        {
            string dtmPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (dtmPath.Contains("file:\\"))
            {
                dtmPath = dtmPath.Replace("file:\\", "");
            }
            // The log file goes under the user's local application data, in "Orion HFVM HART
            // DTM\ApplicationLog.log". The logging configuration is read from logConfig.xml next
            // to the assembly.
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), (Path.Combine("Orion HFVM HART DTM", "ApplicationLog")));
            string configPath = Path.Combine(dtmPath, "logConfig.xml");
            _Log = new Logger(FilePath + ".log", configPath, LogType.FILE);
        }

        /// <summary>
        /// Method to get the package information
        /// </summary>
        /// <returns>AssemblyPackageInformation</returns>
        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new AssemblyPackageInformation("SOLRELIO.OrionHFVMPackage", "2.0.0.0", "3d18cfee182f312c", _DTMPath);
        }
        #endregion

        #region DTM Registration

        /// <summary>
        /// Registers DTM with the FDT Frame
        /// </summary>
        [ComRegisterFunction]
        public static void ComRegister(string key)
        {
            // The registration key arrives as a full path under HKEY_CLASSES_ROOT. The hive prefix
            // is stripped so it can be opened relative to ClassesRoot.
            StringBuilder builder = new StringBuilder(key);
            builder.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(builder.ToString() + @"\Implemented Categories", true);
            // DTM category ID
            RegistryKey subKey = rk.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            // The DTM and DTM Device component categories let FDT frames find this class as a
            // device DTM.
            subKey.SetValue("", "FDT DTM");
            subKey.Close();
            // DTM Device category ID
            subKey = rk.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            subKey.SetValue("", "FDT DTM Device");
            subKey.Close();

            // The protocol category key is the description attribute of Protocol.HART, and its
            // default value is the enum name.
            string protocol = EnumUtility.GetEnumDescription(Protocol.HART);
            subKey = rk.CreateSubKey(protocol, RegistryKeyPermissionCheck.ReadWriteSubTree);
            subKey.SetValue("", Protocol.HART.ToString());
            subKey.Close();
        }

        /// <summary>
        /// Removes DTM from the FDT Frame
        /// </summary>
        [ComUnregisterFunction]
        public static void ComUnregister(string key)
        {
            StringBuilder builder = new StringBuilder(key);
            builder.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Unregistering removes the whole class key tree, including the categories written by
            // ComRegister.
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(builder.ToString(), true);
            Registry.ClassesRoot.DeleteSubKeyTree(builder.ToString());
        }

        #endregion

        #region NotifyActiveXOnOnlineStateChanged
        /// <summary>
        /// Notifies ActiveX control to support IDtmActiveXControl functionalities
        /// </summary>
        /// <param name="state"></param>
        public override void NotifyActiveXOnOnlineStateChanged(bool state)
        {
            if ((_DtmBase == null) || (_DtmBase.ActiveXControlMap == null))
            {
                return;
            }
            // Only controls that implement IDTMHFVMActiveXControl are notified. Other entries in
            // the map are skipped.
            foreach (ActiveXInformation activeXInfo in _DtmBase.ActiveXControlMap)
            {
                if ((activeXInfo != null) && (activeXInfo.ActiveX != null))
                {
                    IDTMHFVMActiveXControl hfvmActiveX = activeXInfo.ActiveX as IDTMHFVMActiveXControl;
                    if (hfvmActiveX != null)
                    {
                        hfvmActiveX.OnOnlineStateChanged(state);
                    }
                }
            }
        }
        #endregion

        #region On Language Change
        /// <summary>
        /// Notifies ActiveX control to support IDtmActiveXControl functionalities
        /// This is an activeX control callback
        /// </summary>
        protected override void OnLanguageChanged(int languageID)
        {
            if ((_DtmBase == null) || (_DtmBase.ActiveXControlMap == null))
            {
                return;
            }
            // Unlike the online-state loop, this loop does not check ActiveX for null first. The
            // "as" cast gives null in that case, and the entry is skipped.
            foreach (ActiveXInformation activeXInfo in _DtmBase.ActiveXControlMap)
            {
                if (activeXInfo != null)
                {
                    IDTMHFVMActiveXControl hfvmActiveX = activeXInfo.ActiveX as IDTMHFVMActiveXControl;
                    if (hfvmActiveX != null)
                    {
                        hfvmActiveX.OnLanguageChanged(languageID);
                    }
                }
            }
        }
        #endregion

        #region On Upload Finished
        /// <summary>
        /// To notify active x control on upload finshed
        /// </summary>
        public override void OnUploadFinished()
        {
            if ((_DtmBase == null) || (_DtmBase.ActiveXControlMap == null))
            {
                return;
            }
            foreach (ActiveXInformation activeXInfo in _DtmBase.ActiveXControlMap)
            {
                if (activeXInfo != null)
                {
                    IDTMHFVMActiveXControl hfvmActiveX = activeXInfo.ActiveX as IDTMHFVMActiveXControl;
                    if (hfvmActiveX != null)
                    {
                        hfvmActiveX.OnUploadFinished();
                    }
                }
            }
        }

        #endregion

        #region Initialize
        /// <summary>
        /// Initialize
        /// </summary>
        protected override void Initialize()
        {
            bool success = false;
            IDPIDTMApplication solrelioApplication = null;
            try
            {
                AssemblyPackageInformation packageInfo = GetPackageAssemblyInfo();
                // The application has to initialize before the DTM base is built, because the base
                // takes it as a dependency.
                solrelioApplication = new HFVMHartDTMApplication(_Log, packageInfo);
                // Step 1 - Initialize the SOLRELIOApplication object first
                success = solrelioApplication.Initialize();
                if (success)
                {
                    // Step 2 - Initialize the DeviceBO object
                    string dtmGuid = typeof(GeneratedDeviceDTM).GUID.ToString();
                    // ProgId of DTMHFVMActiveXControl. It must match that class's ProgId
                    // attribute.
                    string activeXCodeBase = "SOLRELIO.DTMOrionHFVM.DTMHFVMActiveXControl";
                    _DtmBase = new OrionHARTDeviceDTMBase(_Log, solrelioApplication, dtmGuid, activeXCodeBase);
                    success = _DtmBase.Initialize(this);
                    if (!success)
                    {
                        _Log.Debug("GeneratedDeviceDTM::Initialize: Failed to Initialize.");
                    }
                    else
                    {
                        _Log.Debug("GeneratedDeviceDTM::Initialize: Initialization is successfull.");
                    }
                }
            }
            finally
            {
                // On any failure, including an exception, partial objects are disposed. Then a new
                // exception replaces whatever was thrown, so the frame always sees an
                // initialization error.
                if (!success)
                {
                    if (_DtmBase != null)
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }
                    if (solrelioApplication != null)
                    {
                        solrelioApplication.Dispose();
                        solrelioApplication = null;
                    }
                    // Let the UI show the DTMs initializating problem.
                    throw new Exception("Orion HFVM DTM initialization Failed.");
                }
            }
        }
        #endregion
    }

}
