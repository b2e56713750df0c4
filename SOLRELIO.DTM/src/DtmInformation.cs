/*
 * Edits the frame's template document in place and serialises it as the DTM information string.
 * LoadFromFile must run first: while no document is loaded, every update returns false and Build
 * returns an empty string. The two FDT version updates fill the FDTVersion and VersionInformation
 * children of DtmInfo, creating them when the template lacks them. AddDeviceDtmType appends one
 * DtmDeviceType per call under DtmDeviceTypes. Build returns the root element without the XML
 * declaration and without indentation.
 */
using System;
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM.Parsers
{
    /// <summary>
    /// Builds the DTM information the frame asks for (IDtmInformation.GetInformation) from the
    /// package's template (FDT with DtmInfo and DtmDeviceTypes): the FDT version the frame speaks,
    /// the DTM's version information and one DtmDeviceType per device the DTM supports. The frame's
    /// schema path is kept for frames whose documents name their schemas; the template names none.
    /// </summary>
    public class DtmInformation
    {
        /// <summary>
        /// Used only to choose the default classification in AddDeviceDtmType.
        /// </summary>
        private readonly int _FdtReleaseVersion;
        private readonly IDPIPackage _Package;
        private readonly ILogger _Log;
        private XDocument _Document;

        public DtmInformation(string frameSchemaPath, int fdtReleaseVersion, IDPIPackage package, ILogger logger)
        {
            _FdtReleaseVersion = fdtReleaseVersion;
            _Package = package;
            _Log = logger;
        }

        public bool LoadFromFile(string filePath)
        {
            try
            {
                _Document = XDocument.Load(filePath);
                // A well-formed file with no DtmInfo under its root counts as a failure, but the
                // document is kept, so AddDeviceDtmType and Build still work on it.
                return DtmInfo != null;
            }
            catch (Exception ex)
            {
                // Any load error, such as a missing file or bad XML, is logged and returned as
                // false; _Document keeps whatever it held before.
                _Log.Exception("DtmInformation::LoadFromFile: cannot read " + filePath, ex);
                return false;
            }
        }

        public bool UpdateFDTVersion(int major, int minor, int release, int build)
        {
            if (DtmInfo == null)
            {
                return false;
            }
            // Calling this again overwrites the four attributes on the same FDTVersion element
            // rather than adding a second one.
            XElement version = GetOrAdd(DtmInfo, "FDTVersion");
            version.SetAttributeValue("major", major);
            version.SetAttributeValue("minor", minor);
            version.SetAttributeValue("release", release);
            version.SetAttributeValue("build", build);
            return true;
        }

        public bool UpdateFDTVersionInformation(string name, string vendor, string version, string descriptor, string date)
        {
            if (DtmInfo == null)
            {
                return false;
            }
            SetVersionInformation(GetOrAdd(DtmInfo, "VersionInformation"), name, vendor, version, descriptor, date);
            return true;
        }

        /// <summary>
        /// Adds the device as a DtmDeviceType of the DTM; a frame of FDT release 0 gets the
        /// classification "dtmSpecific" for a device that names none.
        /// </summary>
        public bool AddDeviceDtmType(DTMDeviceDefinition deviceDefinition, string smallIconPath, string dtmDevTypeID)
        {
            if (_Document == null || deviceDefinition == null)
            {
                return false;
            }

            // With FDT release 0 and no ClassificationId, the attribute becomes dtmSpecific; with
            // release 1 and none, the attribute is left out.
            string classification = deviceDefinition.ClassificationId;
            if (string.IsNullOrEmpty(classification) && _FdtReleaseVersion == 0)
            {
                classification = "dtmSpecific";
            }

            // A null id becomes an empty attribute, so the element always carries an id.
            XElement deviceType = new XElement("DtmDeviceType", new XAttribute("id", dtmDevTypeID ?? string.Empty));
            if (!string.IsNullOrEmpty(classification))
            {
                deviceType.SetAttributeValue("classificationId", classification);
            }
            SetVersionInformation(GetOrAdd(deviceType, "VersionInformation"), deviceDefinition.Name, deviceDefinition.Vendor,
                deviceDefinition.Version, deviceDefinition.Descriptor, deviceDefinition.Date);
            // Carrying a min and a max revision lets one DtmDeviceType cover a range of device
            // revisions.
            deviceType.Add(new XElement("DeviceIdentification",
                new XAttribute("manufacturerId", deviceDefinition.VendorCode ?? string.Empty),
                new XAttribute("deviceTypeCode", deviceDefinition.DeviceTypeCode ?? string.Empty),
                new XAttribute("minRevision", deviceDefinition.MinVersion),
                new XAttribute("maxRevision", deviceDefinition.MaxVersion)));
            if (!string.IsNullOrEmpty(smallIconPath))
            {
                // The package turns the relative icon path into an absolute one before it goes
                // into the document.
                deviceType.Add(new XElement("Icon", new XAttribute("path", _Package.GetFileAbsoultePath(smallIconPath))));
            }

            // Every call appends a new entry, even one with an id that is already present.
            GetOrAdd(_Document.Root, "DtmDeviceTypes").Add(deviceType);
            return true;
        }

        public string Build()
        {
            return _Document == null ? string.Empty : _Document.Root.ToString(SaveOptions.DisableFormatting);
        }

        private XElement DtmInfo
        {
            get { return _Document == null || _Document.Root == null ? null : _Document.Root.Element("DtmInfo"); }
        }

        /// <summary>
        /// Reuses the first child with that name, so repeated updates edit one element.
        /// </summary>
        private static XElement GetOrAdd(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            if (element == null)
            {
                element = new XElement(name);
                parent.Add(element);
            }
            return element;
        }

        private static void SetVersionInformation(XElement element, string name, string vendor, string version, string descriptor, string date)
        {
            // SetAttributeValue replaces an existing attribute; mapping null to an empty string
            // keeps the attribute, where a null value would remove it.
            element.SetAttributeValue("name", name ?? string.Empty);
            element.SetAttributeValue("vendor", vendor ?? string.Empty);
            element.SetAttributeValue("version", version ?? string.Empty);
            element.SetAttributeValue("descriptor", descriptor ?? string.Empty);
            element.SetAttributeValue("date", date ?? string.Empty);
        }
    }
}
