namespace SOLRELIO.DTM5700
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using SOLRELIO.Core;
    using SOLRELIO.DTM;
    using SOLRELIO.HARTDTM;
    using SOLRELIO.Util;
    using Jigfdt.Fdt100;
    using Microsoft.Win32;

    /// <summary>
    /// Represents the HART 5700 DTM.
    /// A Device DTM class must be used for Configuration and a Browser DTM for topology.
    /// A Device DTM class will be used when DTM is lauched through CAC / UAC Config. “Offline Configuration” and
    /// “Online Configuration” for a device.
    /// While loading the DTM class this device DTM base class creates an instance of ActiveX class
    /// DTM5700AActiveXControl which returns the User Interfaces for Device configuration.
    /// </summary>
    [Guid("D608FBD2-07D1-44C6-BF03-E824274590D1"), ClassInterface(ClassInterfaceType.None), ProgId("SOLRELIO.DTM5700.Device5700ConfigDTM")]
    [ComVisible(true)]
    public class Device5700ConfigDTM : GenericDeviceDTM2, I5700DeviceDtm
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="Device5700ConfigDTM"/> class.
        /// </summary>
        public Device5700ConfigDTM()
        {
            ////Set the DTM base path
            _DTMPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Location is a plain file system path (the CodeBase URI kept a "file:" prefix, which
            // under Mono is not "file:\"); a "file:\" prefix would still be removed.
            if (_DTMPath.Contains("file:\\"))
            {
                _DTMPath = _DTMPath.Replace("file:\\", "");
            }
        }

        /// <summary>
        /// Method to initialize the Logger.
        /// </summary>
        protected override void InitializeLogger()
        {
            // The same "file:\" stripping as in the constructor, so logConfig.xml is resolved next
            // to the assembly.
            string configPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (configPath.Contains("file:\\"))
            {
                configPath = configPath.Replace("file:\\", "");
            }

            // Produces a log file under the user's local application data, e.g. "...\5700 HART
            // DTM\ApplicationLog.log".
            string dllPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine("5700 HART DTM", "ApplicationLog"));
            string appConfigPath = Path.Combine(configPath, "logConfig.xml");
            _Log = new Logger(dllPath + ".log", appConfigPath, LogType.FileLog);
        }

        #region DTM regitration methods.
        /// <summary>
        /// Registering the DTM
        /// </summary>
        /// <param name="key">registry key.</param>
        [ComRegisterFunction]
        public static void ComRegister(String key)
        {
            // The registration key arrives as a full HKEY_CLASSES_ROOT path; the prefix is removed
            // because OpenSubKey is relative to ClassesRoot.
            StringBuilder KeyBuilder = new StringBuilder(key);
            KeyBuilder.Replace(@"HKEY_CLASSES_ROOT\", "");
            // Opened writable, so that the categories below can be created under this class key.
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(KeyBuilder.ToString()
                + "\\" + "Implemented Categories", true);
            // Implemented Categories
            RegistryKey guidKey = rk.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}",
                RegistryKeyPermissionCheck.ReadWriteSubTree);
            guidKey.SetValue("", "FDT DTM");
            guidKey.Close();
            RegistryKey guidDeviceKey = rk.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}",
                RegistryKeyPermissionCheck.ReadWriteSubTree);
            guidDeviceKey.SetValue("", "FDT DTM Device");
            guidDeviceKey.Close();

            // Extra category / class
            Enum protocol = Protocol.Hart;
            // The category key name comes from the enum's description, and its default value is
            // the enum name.
            string protocolValue = EnumUtility.GetEnumDescription(protocol);
            RegistryKey hartDTm = rk.CreateSubKey(protocolValue, RegistryKeyPermissionCheck.ReadWriteSubTree);
            hartDTm.SetValue("", protocol.ToString());
            hartDTm.Close();
        }

        /// <summary>
        /// Unregister the DTM
        /// </summary>
        /// <param name="key">Registry key.</param>
        [ComUnregisterFunction]
        public static void ComUnregister(String key)
        {
            StringBuilder KeyBuilder = new StringBuilder(key);
            KeyBuilder.Replace(@"HKEY_CLASSES_ROOT\", "");
            // Deleting the whole class key tree also removes the categories written at
            // registration.
            Registry.ClassesRoot.OpenSubKey(KeyBuilder.ToString(), true);
            Registry.ClassesRoot.DeleteSubKeyTree(KeyBuilder.ToString());
        }
        #endregion
        
        /// <summary>
        /// Function Used to Notify the State of Connection.
        /// </summary>
        /// <param name="state">Connection State.</param>
        public override void NotifyActiveXOnOnlineStateChanged(bool state)
        {
            // Notifications are dropped silently until Initialize has created the DTM base.
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }

            // Every open 5700 control is notified; entries of other types are skipped by the cast.
            foreach (ActiveXInformation activeInfo in _DtmBase.ActiveXControlMap)
            {
                if (activeInfo != null && activeInfo.ActiveX != null)
                {
                    IDTM5700ActiveXControl control = activeInfo.ActiveX as IDTM5700ActiveXControl;
                    if (control != null)
                    {
                        control.OnOnlineStateChanged(state);
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when parameter set upload operation is completed in ActiveXHelper.
        /// </summary>
        public override void OnUploadFinished()
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }

            foreach (ActiveXInformation activeInfo in _DtmBase.ActiveXControlMap)
            {
                if (activeInfo != null && activeInfo.ActiveX != null)
                {
                    IDTM5700ActiveXControl control = activeInfo.ActiveX as IDTM5700ActiveXControl;
                    if (control != null)
                    {
                        control.OnUploadFinished();
                    }
                }
            }
        }

        #region Overriden base methods

        /// <summary>
        /// This method is overriden from GenericDeviceDTMBase class, invoked by DTM base when device 
        /// Language is changed and this will indicate to set changed Language through IDPIApplication instance.
        /// </summary>
        /// <param name="languageID">ID of Language.</param>
        protected override void OnLanguageChanged(int languageID)
        {
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }

            foreach (ActiveXInformation activeInfo in _DtmBase.ActiveXControlMap)
            {
                // Unlike the other notifications, ActiveX is not null-checked here; the as-cast
                // yields null and the entry is skipped.
                if (activeInfo != null)
                {
                    IDTM5700ActiveXControl control = activeInfo.ActiveX as IDTM5700ActiveXControl;
                    if (control != null)
                    {
                        control.OnLanguageChanged(languageID);
                    }
                }
            }
        }

        /// <summary>
        /// This method is overriden from GenericDeviceDTMBase class. DTMBase calls this method to create DTM Application
        /// instance and initialilze the DTMBase.
        /// </summary>
        protected override void Initialize()
        {
            bool result = false;
            IDPIDTMApplication dtmApp = null;
            // The finally block disposes partial objects and throws on failure, so no caller ever
            // gets a half-initialized DTM.
            try
            {
                AssemblyPackageInformation assemblyPackageInfo = GetPackageAssemblyInfo();

                dtmApp = new DTM5700Application(_Log, assemblyPackageInfo);
                result = dtmApp.Initialize();

                if (result)
                {
                    string dtmClassGUID = typeof(Device5700ConfigDTM).GUID.ToString();
                    string activeXClassName = "SOLRELIO.DTM5700.DTM5700AActiveXControl";
                    // The class name given here must match the ProgId of the control, since the
                    // base creates the UI from it.
                    _DtmBase = new DTM5700DeviceDTMBase(_Log, dtmApp, dtmClassGUID, activeXClassName);

                    result = (_DtmBase as DTM5700DeviceDTMBase).Initialize(this);
                }
            }
            finally
            {
                if (!result)
                {
                    if (_DtmBase != null)
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }

                    if (dtmApp != null)
                    {
                        dtmApp.Dispose();
                        dtmApp = null;
                    }

                    // Throwing inside finally replaces any exception already propagating from the
                    // try block.
                    throw new Exception("Device5700ConfigDTM initialization Failed.");
                }
            }
        }

        /// <summary>
        /// This method is overriden from GenericDeviceDTMBase class, invoked by the DTM Application/Base for getting
        /// Assembly Package Informations, to initialize SOLRELIO Application.
        /// </summary>
        /// <returns>AssemblyPackageInformation </returns>
        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Must match the package info that the control builds, so both sides use the same
            // package.
            return new AssemblyPackageInformation("SOLRELIO.DTM5700Package", "1.0.0.0", "bed4b168c8ac20be", _DTMPath);
        }

        #endregion
    }
}
