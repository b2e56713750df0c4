/*
 * Holds the identity of one console as string key/value pairs, with typed properties that read and
 * write fixed keys. Numbers and booleans are stored as their text and parsed back on read. Split
 * turns a "key=value;key=value" string into an instance, and the static ToString writes one back
 * in the same shape. Every constructor first fills in a host name and a fresh UID when those keys
 * are absent, so a parsed string that carries them replaces those defaults.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Generic;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Information about a specific console instance.
    /// </summary>
    [Serializable]
    public class DeviceIdentity : NamedProperties
    {
        /// <summary>
        /// Never fails on malformed pairs; it simply stores fewer keys. The identity is created
        /// before parsing, so its default HOST and UID are overwritten by any HOST or UID pair in
        /// the string.
        /// </summary>
        public static DeviceIdentity Split(string connectionString)
        {
            Guard.ArgumentNotNullOrEmptyString(connectionString, "connectionString");
            var keyPairs = connectionString.Split(new[] { ';' });
            var identity = new DeviceIdentity();
            foreach (var keyPair in keyPairs)
            {
                // Segments without '=' are skipped, so an empty piece after a trailing ';' is
                // harmless. Only the text between the first and second '=' is kept, so "A=x=y"
                // stores "x" under "A", and a later pair with the same key replaces an earlier
                // one.
                var pair = keyPair.Split(new[] { '=' });
                if ((pair != null) && (pair.Length > 1))
                    identity[pair[0]] = pair[1];
            }
            return identity;
        }

        /// <summary>
        /// Every constructor runs this; an identity built from a dictionary keeps any UID and host
        /// name values that the dictionary holds.
        /// </summary>
        private void Initialize()
        {
            if (!ContainsKey("HOST"))
                HostName = Dns.GetHostName();
            if (!ContainsKey("UID"))
                UID = Guid.NewGuid();
        }

        public DeviceIdentity()
        {
            Initialize();
        }

        public DeviceIdentity(IDictionary<string, string> dictionary)
            : base(dictionary)
        {
            Initialize();
        }

        public Guid UID
        {
            // Reads through GetValueAsGuid, so a missing or wrongly sized value yields Guid.Empty.
            // The setter stores the default 36-character hyphenated text, which that length check
            // accepts.
            get { return GetValueAsGuid("UID"); }
            set { base["UID"] = value.ToString(); }

        }

        public string DeviceID
        {
            get { return GetFailSafeString("DeviceID"); }
            set { base["DeviceID"] = value; }

        }

        public string Port
        {
            get { return GetFailSafeString("PORT"); }
            set { base["PORT"] = value; }

        }

        public string HostName
        {
            get { return GetValueAsString("HOST"); }
            set { base["HOST"] = value; }

        }

        /// <summary>
        /// Numbers are stored as decimal text, and the getter parses them back with
        /// Convert.ToInt32. Text set through the indexer that is not numeric therefore throws
        /// FormatException when read.
        /// </summary>
        public int VendorCode
        {
            get { return GetValueAsInteger("VENDOR"); }
            set { base["VENDOR"] = Convert.ToString(value); }
        }

        public string DisplayName
        {
            get { return GetValueAsString("DisplayName"); }
            set { base["DisplayName"] = value; }

        }

        public string DeviceName
        {
            get { return GetFailSafeString("DEVICE_NAME"); }
            set { base["DEVICE_NAME"] = value; }

        }

        public string VendorName
        {
            get { return GetValueAsString("VENDOR_NAME"); }
            set { base["VENDOR_NAME"] = value; }

        }

        public int DeviceTypeCode
        {
            get { return GetValueAsInteger("DEVICE_TYPE_CODE"); }
            set { base["DEVICE_TYPE_CODE"] = Convert.ToString(value); }

        }

        public string DeviceTag
        {
            get { return GetFailSafeString("DEVICE_TAG"); }
            set { base["DEVICE_TAG"] = value; }

        }

        public int SoftwareRevision
        {
            get { return GetValueAsInteger("VERSION"); }
            set { base["VERSION"] = Convert.ToString(value); }

        }

        public string VersionText
        {
            get { return GetFailSafeString("VERSION_TEXT"); }
            set { base["VERSION_TEXT"] = value; }
        }

        public int BoardType
        {
            get { return GetValueAsInteger("BoardType"); }
            set { base["BoardType"] = Convert.ToString(value); }
        }

        public int Address
        {
            get { return GetValueAsInteger("ADDRESS"); }
            set { base["ADDRESS"] = Convert.ToString(value); }
        }

        public string ConnectionType
        {
            get { return GetFailSafeString("CONNECTION_TYPE"); }
            set { base["CONNECTION_TYPE"] = value; }

        }


        public string DeviceModel
        {
            get { return GetFailSafeString("DeviceModel"); }
            set { base["DeviceModel"] = value; }
        }

        public string DeviceType
        {
            get { return GetFailSafeString("DeviceType"); }
            set { base["DeviceType"] = value; }
        }

        /// <summary>
        /// Builds a one-line label, hiding a part when Address or DeviceTypeCode is -1. For Address
        /// 7, DeviceTag "PT1", DeviceTypeCode 12 and DeviceModel "M2" the result is "007: PT1, 12
        /// (M2)"; with both numbers -1 and no model it is just "PT1".
        /// </summary>
        public string Text
        {
            get
            {
                string strText = "";
                strText += (Address == -1) ? "" : Address.ToString("000");
                strText += (Address == -1) ? "" : ": ";
                strText += DeviceTag.ToString();
                strText += (DeviceTypeCode == -1) ? "" : ", ";
                strText += (DeviceTypeCode == -1) ? "" : DeviceTypeCode.ToString();

                if (!string.IsNullOrEmpty(DeviceModel))
                {
                    strText += " (" + DeviceModel.ToString() + ")";
                }
                return strText;
            }
        }

        public bool IsSupported
        {
            get { return GetValueAsBoolean("ISSUPPORTED"); }
            // Stored as "True" or "False" by Convert.ToString, which Convert.ToBoolean in the
            // getter reads back regardless of case.
            set { base["ISSUPPORTED"] = Convert.ToString(value); }

        }

        /// <summary>
        /// Converts the Namedproperty Object into formatted string.
        /// </summary>
        /// <param name="namedProperties"></param>
        /// <returns></returns>
        public static string ToString(DeviceIdentity namedProperties)
        {
            // Writes every pair as "key=value;" in the dictionary's enumeration order, the shape
            // Split reads. A round trip keeps all pairs as long as no key or value contains ';' or
            // '='.
            Guard.CollectionNotNullOrEmpty(namedProperties, "namedProperties");

            StringBuilder strIdentity = new StringBuilder();

            Dictionary<string, string>.Enumerator enm = namedProperties.GetEnumerator();
            while (enm.MoveNext())
            {
                strIdentity.Append(enm.Current.Key);
                strIdentity.Append("=");
                strIdentity.Append(enm.Current.Value);
                strIdentity.Append(";");
            }

            return strIdentity.ToString();

        }
        #region Get Types


        public int GetValueAsInteger(string key)
        {
            // Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
            // text.
            return Convert.ToInt32(this[key]);
        }
        public bool GetValueAsBoolean(string key)
        {
            return Convert.ToBoolean(this[key]);
        }
        public string GetValueAsString(string key)
        {
            return Convert.ToString(this[key]);
        }
        /// <summary>
        /// Returns Guid.Empty for an empty key, an empty value, or a value whose length differs
        /// from the 36 characters of the hyphenated format. A 36-character value that is not a GUID
        /// makes the Guid constructor throw FormatException.
        /// </summary>
        public Guid GetValueAsGuid(string key)
        {
            var guid = System.Guid.Empty;
            var value = String.IsNullOrEmpty(key) ? null : GetValueAsString(key);
            if ((!String.IsNullOrEmpty(value)) && (guid.ToString().Length == value.Length))
                guid = new Guid(value);
            return guid;
        }
        #endregion
    }
}
