// Stands in for the property bag an FDT frame gives a DTM to load and save its data (the frame stores it in
// its project); here kept in a file as XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Jigfdt.COMInterop;

namespace StandIns.FdtFrame
{
    public sealed class PropertyBag : UCOMIPropertyBag
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public int Count
        {
            get { return _Values.Count; }
        }

        /// <summary>
        /// Throws, as a frame's bag answers E_INVALIDARG, when nothing is stored under the name.
        /// </summary>
        public void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog)
        {
            string value;
            if (!_Values.TryGetValue(pszPropName, out value))
                throw new ArgumentException("The property bag holds no " + pszPropName, "pszPropName");
            pVar = value;
        }

        public void Write(string pszPropName, ref object pVar)
        {
            _Values[pszPropName] = Convert.ToString(pVar, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static PropertyBag Load(string file)
        {
            var bag = new PropertyBag();
            foreach (XElement property in XElement.Load(file).Elements("Property"))
                bag._Values[(string)property.Attribute("name")] = property.Value;
            return bag;
        }

        public override string ToString()
        {
            return "property bag: " + string.Join(", ", _Values.Keys);
        }

        public void Save(string file)
        {
            var root = new XElement("PropertyBag");
            foreach (var value in _Values)
                root.Add(new XElement("Property", new XAttribute("name", value.Key), value.Value));
            root.Save(file);
        }
    }
}
