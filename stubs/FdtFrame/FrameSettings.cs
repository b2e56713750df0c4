// Stands in for the settings an FDT frame keeps for a DTM instance and its device (project topology, device
// address, the stored DTM data): here given on the command line as key=value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace StandIns.FdtFrame
{
    /// <summary>
    /// Settings of a frame run (key=value, keys without case):
    ///   tag, deviceType, language              system tag, device type given to IDtm.InitNew, language id;
    ///   bag                                    file of the DTM's property bag: loaded when it exists, saved at the end;
    ///   commands                               HART command configuration the device stand-in follows;
    ///   manufacturer, deviceTypeCode, deviceId, softwareRevision, address
    ///                                          identity and polling address of the HART device stand-in;
    ///   var.NAME=VALUE                         a variable the device holds at the start;
    ///   protocol                               HART or EtherNetIP (else the DTM's first supported protocol);
    ///   vendorId, cipDeviceType, productCode, majorRevision, minorRevision, register.N=VALUE
    ///                                          identity and holding registers (N one-based) of the CIP device stand-in;
    ///   read=NAME,NAME                         items read through the DTM (all of its items when not given);
    ///   write.NAME=VALUE                       items written through the DTM.
    /// </summary>
    public sealed class FrameSettings
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, string>> _Ordered = new List<KeyValuePair<string, string>>();

        public static FrameSettings Parse(IEnumerable<string> arguments)
        {
            var settings = new FrameSettings();
            foreach (string argument in arguments)
            {
                int split = argument.IndexOf('=');
                if (split <= 0)
                    throw new ArgumentException("A setting is key=value: " + argument);
                settings.Set(argument.Substring(0, split), argument.Substring(split + 1));
            }
            return settings;
        }

        public void Set(string key, string value)
        {
            _Values[key] = value;
            _Ordered.RemoveAll(v => string.Equals(v.Key, key, StringComparison.OrdinalIgnoreCase));
            _Ordered.Add(new KeyValuePair<string, string>(key, value));
        }

        public string Get(string key, string defaultValue)
        {
            string value;
            return _Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// A number, decimal or with 0x hexadecimal.
        /// </summary>
        public int GetNumber(string key, int defaultValue)
        {
            string value = Get(key, null);
            if (value == null)
                return defaultValue;
            return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.Parse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The settings key.NAME=VALUE of a prefix, as NAME/VALUE pairs in their order.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> WithPrefix(string prefix)
        {
            return _Ordered.Where(v => v.Key.StartsWith(prefix + ".", StringComparison.OrdinalIgnoreCase))
                           .Select(v => new KeyValuePair<string, string>(v.Key.Substring(prefix.Length + 1), v.Value));
        }
    }
}
