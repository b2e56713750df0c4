// Stands in for an FDT frame driving one DTM instance: it creates the DTM by its ProgId, initializes or loads it,
// gives it its environment, allows its private dialogs, gives it its language and communication (to a device stand-in),
// asks it to go online, opens its user interface control, asks it to upload, read, write and download, for its parameters
// and the device status, releases it and saves it, as a frame does, and prints each step and what came back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using StandIns.Cip;
using StandIns.Hart;

namespace StandIns.FdtFrame
{
    public sealed class FrameSession : IDisposable
    {
        /// <summary>
        /// How long the frame waits for the end of an asynchronous request.
        /// </summary>
        public const int Timeout = 60000;

        private readonly FrameSettings _Settings;
        private readonly TextWriter _Output;
        private int _NextInvokeId;
        private bool _Released;
        private IDtmActiveXControl _Control;

        public FrameSession(FrameSettings settings, TextWriter output)
        {
            _Settings = settings;
            _Output = output;
            Container = new FrameContainer(output);
            SystemTag = settings.Get("tag", "TT-101");
        }

        public FrameContainer Container { get; private set; }

        /// <summary>
        /// The HART device stand-in of a HART DTM's run.
        /// </summary>
        public HartDevice Device { get; private set; }

        /// <summary>
        /// The EtherNet/IP (CIP) device stand-in of an EtherNet/IP DTM's run.
        /// </summary>
        public CipDevice CipDevice { get; private set; }

        public object Dtm { get; private set; }

        public string SystemTag { get; private set; }

        #region Creating and persisting

        /// <summary>
        /// The DTM class of the ProgId among the assemblies of the folder (those built against the FDT interfaces).
        /// </summary>
        public static Type FindDtmType(string progId, string folder)
        {
            return FindType(progId, folder, typeof(IDtm));
        }

        /// <summary>
        /// The class of the ProgId implementing the interface among the assemblies of the folder (those built
        /// against the FDT interfaces); null when there is none.
        /// </summary>
        public static Type FindType(string progId, string folder, Type fdtInterface)
        {
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    // Loaded by name, so the DTM's own code and the types its configurations name by
                    // assembly-qualified name are the same types.
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "Jigfdt"))
                        continue;
                }
                catch (BadImageFormatException)
                {
                    continue;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    var attribute = type.GetCustomAttributes(typeof(ProgIdAttribute), false).FirstOrDefault() as ProgIdAttribute;
                    if (attribute != null && attribute.Value == progId && fdtInterface.IsAssignableFrom(type))
                        return type;
                }
            }
            return null;
        }

        public object Create(string progId)
        {
            return Step("Create " + progId, () =>
            {
                Type type = FindDtmType(progId, AppDomain.CurrentDomain.BaseDirectory);
                if (type == null)
                    throw new InvalidOperationException("No DTM of ProgId " + progId + " beside the frame");
                Dtm = Activator.CreateInstance(type);
                return type.FullName;
            });
        }

        /// <summary>
        /// Loads the DTM from the property bag of the file when there is one, else initializes a new DTM.
        /// True when loaded.
        /// </summary>
        public bool InitNewOrLoad(string bagFile)
        {
            if (!string.IsNullOrEmpty(bagFile) && File.Exists(bagFile))
            {
                return Step("IPersistPropertyBag.Load " + bagFile, () =>
                {
                    ((UCOMIPersistPropertyBag)Dtm).Load(PropertyBag.Load(bagFile), null);
                    return true;
                });
            }
            Step("IPersistPropertyBag.InitNew", () =>
            {
                ((UCOMIPersistPropertyBag)Dtm).InitNew();
                return true;
            });
            return false;
        }

        public PropertyBag Save(string bagFile)
        {
            return Step("IPersistPropertyBag.Save" + (string.IsNullOrEmpty(bagFile) ? string.Empty : " " + bagFile), () =>
            {
                var bag = new PropertyBag();
                ((UCOMIPersistPropertyBag)Dtm).Save(bag, true, true);
                if (!string.IsNullOrEmpty(bagFile))
                    bag.Save(bagFile);
                _Output.WriteLine("   {0} properties", bag.Count);
                return bag;
            });
        }

        #endregion

        #region Environment and communication

        public bool Environment()
        {
            return Step("IDtm.Environment " + SystemTag, () => ((IDtm)Dtm).Environment(SystemTag, Container));
        }

        public bool InitNew()
        {
            string deviceType = _Settings.Get("deviceType", string.Empty);
            return Step("IDtm.InitNew " + deviceType, () => ((IDtm)Dtm).InitNew(deviceType));
        }

        /// <summary>
        /// Allows the DTM its private dialogs (windows of its own), as a frame does once the DTM is initialized.
        /// </summary>
        public bool PrivateDialogEnabled()
        {
            return Step("IDtm.PrivateDialogEnabled true", () => ((IDtm)Dtm).PrivateDialogEnabled(true));
        }

        public bool SetLanguage()
        {
            int language = _Settings.GetNumber("language", 0x0409);
            return Step("IDtm.SetLanguage " + language, () => ((IDtm)Dtm).SetLanguage(language));
        }

        public string GetInformation()
        {
            return Step("IDtmInformation.GetInformation", () => ((IDtmInformation)Dtm).GetInformation());
        }

        /// <summary>
        /// Starts the device stand-in of the DTM's protocol (the setting protocol, else the first protocol of the DTM's
        /// information) and hands the DTM the frame's communication to it.
        /// </summary>
        public bool SetCommunication()
        {
            string protocol = _Settings.Get("protocol", null);
            if (protocol == null)
            {
                string information = ((IDtmInformation)Dtm).GetInformation();
                XElement supported = string.IsNullOrEmpty(information) ? null : XElement.Parse(information).Descendants("Protocol").FirstOrDefault();
                protocol = supported == null ? "HART" : (string)supported.Attribute("name");
            }
            if (string.Equals(protocol, "EtherNetIP", StringComparison.OrdinalIgnoreCase))
                return SetCipCommunication();

            var deviceSettings = new HartDeviceSettings
            {
                PollingAddress = (byte)_Settings.GetNumber("address", 0),
                ManufacturerId = (byte)_Settings.GetNumber("manufacturer", 0x26),
                DeviceType = (byte)_Settings.GetNumber("deviceTypeCode", 0x01),
                DeviceId = _Settings.GetNumber("deviceId", 1),
                SoftwareRevision = (byte)_Settings.GetNumber("softwareRevision", 1),
                CommandConfigPath = FramePath(_Settings.Get("commands", null))
            };
            foreach (var variable in _Settings.WithPrefix("var"))
                deviceSettings.Variables[variable.Key] = variable.Value;
            Device = new HartDevice(deviceSettings);
            _Output.WriteLine("   HART device: manufacturer {0}, device type {1}, software revision {2}, address {3}",
                deviceSettings.ManufacturerId, deviceSettings.DeviceType, deviceSettings.SoftwareRevision, deviceSettings.PollingAddress);

            return Step("IDtm.SetCommunication", () => ((IDtm)Dtm).SetCommunication(new HartCommunication(Device)));
        }

        /// <summary>
        /// Starts the CIP device stand-in of the settings (identity, holding registers register.N=VALUE, N one-based)
        /// and hands the DTM the frame's EtherNet/IP communication to it.
        /// </summary>
        private bool SetCipCommunication()
        {
            var deviceSettings = new CipDeviceSettings
            {
                VendorId = (ushort)_Settings.GetNumber("vendorId", 57),
                DeviceType = (ushort)_Settings.GetNumber("cipDeviceType", 0),
                ProductCode = (ushort)_Settings.GetNumber("productCode", 78),
                MajorRevision = (byte)_Settings.GetNumber("majorRevision", 1),
                MinorRevision = (byte)_Settings.GetNumber("minorRevision", 0)
            };
            CipDevice = new CipDevice(deviceSettings);
            foreach (var register in _Settings.WithPrefix("register"))
                CipDevice.SetHoldingRegisters(int.Parse(register.Key) - 1, (ushort)int.Parse(register.Value));
            _Output.WriteLine("   EtherNet/IP device: vendor {0}, product code {1}, revision {2}.{3}",
                deviceSettings.VendorId, deviceSettings.ProductCode, deviceSettings.MajorRevision, deviceSettings.MinorRevision);

            return Step("IDtm.SetCommunication", () => ((IDtm)Dtm).SetCommunication(new CipCommunication(CipDevice)));
        }

        public string GetFunctions()
        {
            return Step("IDtm.GetFunctions", () => ((IDtm)Dtm).GetFunctions(string.Empty));
        }

        /// <summary>
        /// Invokes the DTM's function of the settings (the online function 1231 by default), which takes it online;
        /// true when it finished well.
        /// </summary>
        public bool Connect()
        {
            int function = _Settings.GetNumber("function", 1231);
            string invokeId = NewInvokeId();
            return Step("IDtm.InvokeFunctionRequest " + function, () =>
            {
                if (!((IDtm)Dtm).InvokeFunctionRequest(invokeId, "<FDT><FunctionCall functionId=\"" + function + "\"/></FDT>"))
                    return false;
                return Container.WaitFinished(invokeId, Timeout) == true;
            });
        }

        #endregion

        /// <summary>
        /// Opens the DTM's user interface of the function as a frame does: asks the DTM for the ProgId of its
        /// control, creates the control and Inits it with the DTM. False (and why) when the control cannot be created
        /// or refuses; under Mono, which has no WPF, its type does not load.
        /// </summary>
        public bool OpenUserInterface()
        {
            int function = _Settings.GetNumber("function", 1231);
            string functionCall = "<FDT><FunctionCall functionId=\"" + function + "\"/></FDT>";
            return Step("IDtmActiveXInformation.GetActiveXProgId " + function + ", IDtmActiveXControl.Init", () =>
            {
                string progId = ((IDtmActiveXInformation)Dtm).GetActiveXProgId(functionCall);
                _Output.WriteLine("   control {0}", progId);
                try
                {
                    Type type = FindType(progId, AppDomain.CurrentDomain.BaseDirectory, typeof(IDtmActiveXControl));
                    if (type == null)
                    {
                        _Output.WriteLine("   no control of that ProgId can be loaded here");
                        return false;
                    }
                    _Control = (IDtmActiveXControl)Activator.CreateInstance(type);
                    return _Control.Init(NewInvokeId(), functionCall, (IDtm)Dtm);
                }
                catch (Exception ex)
                {
                    _Output.WriteLine("   the control cannot be created here: " + (ex.InnerException ?? ex).Message);
                    return false;
                }
            });
        }

        #region Data exchange

        public bool Upload()
        {
            string invokeId = NewInvokeId();
            return Step("IDtmOnlineParameter.UploadRequest", () =>
                ((IDtmOnlineParameter)Dtm).UploadRequest(invokeId, string.Empty) && Container.WaitFinished(invokeId, Timeout) == true);
        }

        public bool Download()
        {
            string invokeId = NewInvokeId();
            return Step("IDtmOnlineParameter.DownloadRequest", () =>
                ((IDtmOnlineParameter)Dtm).DownloadRequest(invokeId, string.Empty) && Container.WaitFinished(invokeId, Timeout) == true);
        }

        public string GetItemList()
        {
            return Step("IDtmSingleInstanceDataAccess.GetItemList", () => ((IDtmSingleInstanceDataAccess)Dtm).GetItemList());
        }

        /// <summary>
        /// Reads the items (all of the DTM's items when none are named); name -> value of the good ones.
        /// </summary>
        public Dictionary<string, string> Read(params string[] names)
        {
            if (names.Length == 0)
                names = XElement.Parse(((IDtmSingleInstanceDataAccess)Dtm).GetItemList()).Elements("Item").Select(i => (string)i.Attribute("name")).ToArray();
            var selection = new XElement("ItemSelectionList", names.Select(n => new XElement("ItemSelection", new XAttribute("name", n))));
            string result = Step("IDtmSingleInstanceDataAccess.Read " + string.Join(",", names),
                () => ((IDtmSingleInstanceDataAccess)Dtm).Read(selection.ToString()));
            return GoodValues(result);
        }

        /// <summary>
        /// Writes the items; name -> status. Prints what the device holds afterwards.
        /// </summary>
        public Dictionary<string, string> Write(IEnumerable<KeyValuePair<string, string>> values)
        {
            var list = new XElement("ItemList", values.Select(v => new XElement("Item", new XAttribute("name", v.Key), new XAttribute("value", v.Value))));
            string result = Step("IDtmSingleInstanceDataAccess.Write", () => ((IDtmSingleInstanceDataAccess)Dtm).Write(list.ToString()));
            if (Device != null)
            {
                foreach (var value in values)
                    try { _Output.WriteLine("   device holds {0} = {1}", value.Key, Device.GetVariable(value.Key)); }
                    catch (ArgumentException ex) when (ex.ParamName == "name") { _Output.WriteLine("   device holds {0}: no numbered command carries it", value.Key); }
            }
            return XElement.Parse(result).Elements("Item").ToDictionary(i => (string)i.Attribute("name"), i => (string)i.Attribute("status"));
        }

        public string GetParameters()
        {
            return Step("IDtmParameter.GetParameters", () => ((IDtmParameter)Dtm).GetParameters(string.Empty));
        }

        public string GetDeviceStatus()
        {
            return Step("IDtmOnlineDiagnosis.GetDeviceStatus", () => ((IDtmOnlineDiagnosis)Dtm).GetDeviceStatus());
        }

        #endregion

        public bool Release()
        {
            var dtm = (IDtm)Dtm;
            _Released = true;
            if (_Control != null)
                Step("IDtmActiveXControl.PrepareToRelease", () => _Control.PrepareToRelease());
            return Step("IDtm.PrepareToReleaseCommunication", () => dtm.PrepareToReleaseCommunication())
                & Step("IDtm.ReleaseCommunication", () => dtm.ReleaseCommunication())
                & Step("IDtm.PrepareToRelease", () => dtm.PrepareToRelease());
        }

        /// <summary>
        /// The whole sequence of a frame with one DTM, as the program runs it.
        /// </summary>
        public void Run(string progId)
        {
            string bagFile = FramePath(_Settings.Get("bag", null));
            Create(progId);
            bool loaded = InitNewOrLoad(bagFile);
            Environment();
            if (!loaded)
                InitNew();
            PrivateDialogEnabled();
            SetLanguage();
            GetInformation();
            SetCommunication();
            GetFunctions();
            if (Connect())
            {
                OpenUserInterface();
                Download();
                Upload();
                GetItemList();
                Read(SplitNames(_Settings.Get("read", string.Empty)));
                var writes = _Settings.WithPrefix("write").ToList();
                if (writes.Count > 0)
                    Write(writes);
                GetParameters();
                GetDeviceStatus();
                Download();
            }
            Release();
            Save(bagFile);
        }

        /// <summary>
        /// Closes the frame: a DTM it has not released yet is released first.
        /// </summary>
        public void Dispose()
        {
            if (Dtm is IDtm && !_Released)
            {
                _Released = true;
                try
                {
                    ((IDtm)Dtm).PrepareToRelease();
                }
                catch (Exception ex)
                {
                    _Output.WriteLine("   releasing the DTM failed: " + ex.Message);
                }
            }
            if (Device != null)
                Device.Dispose();
        }

        private T Step<T>(string name, Func<T> action)
        {
            _Output.WriteLine("== {0}", name);
            T result = action();
            _Output.WriteLine("-> {0}", result);
            return result;
        }

        private string NewInvokeId()
        {
            return "frame-" + (++_NextInvokeId);
        }

        private static string FramePath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
                return path;
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        private static string[] SplitNames(string names)
        {
            return names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
        }

        private static Dictionary<string, string> GoodValues(string itemList)
        {
            if (string.IsNullOrEmpty(itemList))
                return new Dictionary<string, string>();
            return XElement.Parse(itemList).Elements("Item")
                           .Where(i => (string)i.Attribute("status") == "Good")
                           .ToDictionary(i => (string)i.Attribute("name"), i => (string)i.Attribute("value"));
        }
    }
}
