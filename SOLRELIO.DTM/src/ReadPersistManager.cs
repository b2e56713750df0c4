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
    /// Reads the DTM's persisted values by name from the frame's property bag
    /// (IPersistPropertyBag.Load) or from a COM stream written by WritePersistManager
    /// (IPersistStreamInit.Load, IDtmImportExport.Import).
    /// </summary>
    public class ReadPersistManager
    {
        private readonly UCOMIPropertyBag _PropertyBag;
        private readonly UCOMIErrorLog _ErrorLog;
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();
        private readonly ILogger _Log;

        public ReadPersistManager(UCOMIPropertyBag propertyBag, UCOMIErrorLog errorLog, ILogger logger)
        {
            _PropertyBag = propertyBag;
            _ErrorLog = errorLog;
            _Log = logger;
        }

        /// <summary>
        /// Reads the whole document from the stream at once; a stream without one leaves no values.
        /// </summary>
        public ReadPersistManager(UCOMIStream stream, ILogger logger)
        {
            _Log = logger;
            byte[] length = new byte[4];
            stream.Read(length, 4, IntPtr.Zero);
            int count = BitConverter.ToInt32(length, 0);
            if (count <= 0)
            {
                return;
            }

            byte[] data = new byte[count];
            stream.Read(data, count, IntPtr.Zero);
            foreach (XElement value in XElement.Parse(Encoding.UTF8.GetString(data)).Elements("Value"))
            {
                _Values[(string)value.Attribute("name")] = value.Value;
            }
        }

        /// <summary>
        /// Sets value to the text stored under the name; false when nothing is stored under it.
        /// </summary>
        public bool Read(string name, ref object value)
        {
            if (_PropertyBag == null)
            {
                string text;
                if (!_Values.TryGetValue(name, out text))
                {
                    return false;
                }
                value = text;
                return true;
            }

            try
            {
                object variant;
                _PropertyBag.Read(name, out variant, _ErrorLog);
                if (variant == null)
                {
                    return false;
                }
                value = variant;
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("ReadPersistManager::Read: the property bag holds no " + name + ": " + ex.Message);
                return false;
            }
        }
    }
}
