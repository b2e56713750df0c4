using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Jigfdt.COMInterop;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Writes the DTM's persisted values by name: straight into the frame's property bag
    /// (IPersistPropertyBag.Save), or collected and then written as one XML document into a COM
    /// stream (IPersistStreamInit.Save, IDtmImportExport.Export), preceded by its length.
    /// ReadPersistManager reads both forms back.
    /// </summary>
    public class WritePersistManager
    {
        private readonly UCOMIPropertyBag _PropertyBag;
        private readonly List<KeyValuePair<string, string>> _Values = new List<KeyValuePair<string, string>>();
        private readonly ILogger _Log;

        public WritePersistManager(UCOMIPropertyBag propertyBag, ILogger logger)
        {
            _PropertyBag = propertyBag;
            _Log = logger;
        }

        public WritePersistManager(ILogger logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Stores the value's text under the name; false when the bag refuses it.
        /// </summary>
        public bool Write(string name, object value)
        {
            string text = value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            if (_PropertyBag == null)
            {
                _Values.RemoveAll(v => v.Key == name);
                _Values.Add(new KeyValuePair<string, string>(name, text));
                return true;
            }

            try
            {
                object variant = text;
                _PropertyBag.Write(name, ref variant);
                return true;
            }
            catch (Exception ex)
            {
                _Log.Exception("WritePersistManager::Write: the property bag refused " + name, ex);
                return false;
            }
        }

        /// <summary>
        /// The collected values as the stream holds them (without the length prefix).
        /// </summary>
        public byte[] GetBytes()
        {
            XElement root = new XElement("PersistedData");
            foreach (KeyValuePair<string, string> value in _Values)
            {
                root.Add(new XElement("Value", new XAttribute("name", value.Key), value.Value));
            }
            return Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting));
        }

        public void Save(UCOMIStream stream)
        {
            byte[] data = GetBytes();
            stream.Write(BitConverter.GetBytes(data.Length), 4, IntPtr.Zero);
            stream.Write(data, data.Length, IntPtr.Zero);
        }
    }
}
