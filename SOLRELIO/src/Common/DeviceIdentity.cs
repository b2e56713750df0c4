namespace SOLRELIO.Common
{
    using System;
    using System.Collections.Generic;
    using SOLRELIO.Util;
    using System.Text;

    /// <summary>
    /// Device basic information.
    /// </summary>
    [Serializable]
    public class DeviceIdentity : NamedProperties
    {
        #region --- Static Methods ---

        /// <summary>
        /// Split the connection string into each property item.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        public static DeviceIdentity Split(string connectionString)
        {
            // Null or empty input throws here, while text without any '=' yields an identity
            // holding only the host and UID set by the constructor.
            Guard.ArgumentNotNullOrEmptyString(connectionString, "connectionString");

            // Expected form is "KEY=value;KEY=value;", as produced by ToString(DeviceIdentity);
            // empty pieces and pieces without '=' are skipped.
            string[] splitted = connectionString.Split(new char[] { ';' });

            DeviceIdentity identity = new DeviceIdentity();

            foreach (string line in splitted)
            {
                // Only the text between the first and second '=' is kept, so a value that itself
                // contains '=' is cut off; "A=b=c" stores "b" under "A".
                string[] splittedLine = line.Split(new char[] { '=' });
                if (splittedLine != null && splittedLine.Length > 1)
                {
                    // A key repeated in the string overwrites the earlier value, and a key already
                    // set by the constructor, such as HOST or UID, is replaced.
                    identity[splittedLine[0]] = splittedLine[1];
                }
            }

            return identity;
        }

        #endregion

        #region --- Constructors ---

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceIdentity"/> class.
        /// </summary>
        public DeviceIdentity()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Every new identity gets the local host name and a fresh UID, except that an identity
            // built from a dictionary keeps any UID and host name values that the dictionary holds.
            if (!ContainsKey("HOST"))
                HostName = System.Net.Dns.GetHostName();
            if (!ContainsKey("UID"))
                UID = System.Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceIdentity"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        public DeviceIdentity(IDictionary<String, String> dictionary)
            : base(dictionary)
        {
            Initialize();
        }

        #endregion

        #region --- Properties ---

        /// <summary>
        /// Gets or sets the UID.
        /// </summary>
        /// <value>The UID.</value>
        public Guid UID
        {
            get { return GetValueAsGuid("UID"); }
            set { this["UID"] = value.ToString(); }
        }
        /// <summary>
        /// Gets or sets the id of the device.
        /// </summary>
        /// <value>The id of the device.</value>
        public string DeviceID
        {
            get { return GetFailSafeString("DeviceID"); }
            set { this["DeviceID"] = value; }
        }
        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public string Port
        {
            get { return GetFailSafeString("PORT"); }
            set { this["PORT"] = value; }
        }
        /// <summary>
        /// Gets or sets the name of the host.
        /// </summary>
        /// <value>The name of the host.</value>
        public string HostName
        {
            get { return GetValueAsString("HOST"); }
            set { this["HOST"] = value; }
        }
        /// <summary>
        /// Gets or sets the vendor code.
        /// </summary>
        /// <value>The vendor code.</value>
        public int VendorCode
        {
            get { return GetValueAsInteger("VENDOR"); }
            set { this["VENDOR"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get { return GetValueAsString("DisplayName"); }
            set { this["DisplayName"] = value; }
        }
        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName
        {
            get { return GetFailSafeString("DEVICE_NAME"); }
            set { this["DEVICE_NAME"] = value; }
        }
        /// <summary>
        /// Gets or sets the name of the vendor.
        /// </summary>
        /// <value>The name of the vendor.</value>
        public string VendorName
        {
            get { return GetValueAsString("VENDOR_NAME"); }
            set { this["VENDOR_NAME"] = value; }
        }
        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        public int DeviceTypeCode
        {
            get { return GetValueAsInteger("DEVICE_TYPE_CODE"); }
            set { this["DEVICE_TYPE_CODE"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the device tag.
        /// </summary>
        /// <value>The device tag.</value>
        public string DeviceTag
        {
            get { return GetFailSafeString("DEVICE_TAG"); }
            set { this["DEVICE_TAG"] = value; }
        }
        /// <summary>
        /// Gets or sets the software revision.
        /// </summary>
        /// <value>The software revision.</value>
        public int SoftwareRevision
        {
            get { return GetValueAsInteger("VERSION"); }
            set { this["VERSION"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the version of the major.
        /// </summary>
        /// <value>The version of the major.</value>
        public int MajorVersion
        {
            get { return GetValueAsInteger("MAJORVERSION"); }
            set { this["MAJORVERSION"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the version of the minor.
        /// </summary>
        /// <value>The version of the minor.</value>
        public int MinorVersion
        {
            get { return GetValueAsInteger("MINORVERSION"); }
            set { this["MINORVERSION"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the version text.
        /// </summary>
        /// <value>The version text.</value>
        public string VersionText
        {
            get { return GetFailSafeString("VERSION_TEXT"); }
            set { this["VERSION_TEXT"] = value; }
        }
        /// <summary>
        /// Gets or sets the type of the board.
        /// </summary>
        /// <value>The type of the board.</value>
        public int BoardType
        {
            get { return GetValueAsInteger("BoardType"); }
            set { this["BoardType"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public int Address
        {
            get { return GetValueAsInteger("ADDRESS"); }
            set { this["ADDRESS"] = Convert.ToString(value); }
        }
        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        /// <value>The type of the connection.</value>
        public string ConnectionType
        {
            get { return GetFailSafeString("CONNECTION_TYPE"); }
            set { this["CONNECTION_TYPE"] = value; }
        }

        public string DeviceModel
        {
            get { return GetFailSafeString("DeviceModel"); }
            set { this["DeviceModel"] = value; }
        }

        public string DeviceType
        {
            get { return GetFailSafeString("DeviceType"); }
            set { this["DeviceType"] = value; }
        }

        public string Text
        {
            get
            {
                string strRet = "";
                // -1 is treated as not set: address 7 with tag "T1", type code 12 and model "M"
                // gives "007: T1, 12 (M)"; with both set to -1 it gives "T1 (M)".
                strRet += (this.Address == -1) ? "" : this.Address.ToString("000");
                strRet += (this.Address == -1) ? "" : ": ";
                // DeviceTag must not be null here or ToString throws.
                strRet += this.DeviceTag.ToString();
                strRet += (this.DeviceTypeCode == -1) ? "" : ", ";
                strRet += (this.DeviceTypeCode == -1) ? "" : this.DeviceTypeCode.ToString();
                if (!string.IsNullOrEmpty(this.DeviceModel))
                    strRet += " (" + this.DeviceModel.ToString() + ")";
                return strRet;
            }
        }

        //Flag to check whether the device is supported by this Fieldbus or not.
        public bool IsSupported
        {
            get { return GetValueAsBoolean("ISSUPPORTED"); }
            set { this["ISSUPPORTED"] = Convert.ToString(value); }
        }

        #endregion

        #region --- Static Methods ---

        /// <summary>
        /// Serializes all the given properties to a singled formatted string.
        /// </summary>
        /// <param name="namedProperties">The named properties.</param>
        /// <returns></returns>
        public static string ToString(DeviceIdentity namedProperties)
        {
            // An empty identity throws here instead of returning an empty string.
            Guard.CollectionNotNullOrEmpty(namedProperties, "namedProperties");

            StringBuilder stringBuilder = new StringBuilder();
            // Output has a trailing ';' and follows the dictionary's enumeration order; Split
            // reads it back, though values containing ';' or '=' do not survive the round trip.
            foreach (KeyValuePair<string, string> keyValuePair in namedProperties)
            {
                stringBuilder.Append(keyValuePair.Key);
                stringBuilder.Append("=");
                stringBuilder.Append(keyValuePair.Value);
                stringBuilder.Append(";");
            }
            return stringBuilder.ToString();
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Gets the value as integer.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public int GetValueAsInteger(string key)
        {
            // Convert.ToInt32 of a null value returns 0, while non-numeric text throws
            // FormatException.
            return System.Convert.ToInt32(this[key]);
        }

        public float GetValueAsFloat(string key)
        {
            return System.Convert.ToSingle(this[key]); 
        }

        public bool GetValueAsBoolean(string key)
        {
            return System.Convert.ToBoolean(this[key]);
        }

        /// <summary>
        /// Gets the value as string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetValueAsString(string key)
        {
            return System.Convert.ToString(this[key]);
        }

        /// <summary>
        /// Gets the value as GUID.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public Guid GetValueAsGuid(string key)
        {
            Guid guid = Guid.Empty;
            string value;
            // Only values with the length of the default "D" format, 36 characters, are parsed; a
            // missing key, an empty value or another length, such as a braced GUID, gives
            // Guid.Empty.
            if (!string.IsNullOrEmpty(key) && TryGetValue(key, out value) && !string.IsNullOrEmpty(value) && guid.ToString().Length == value.Length)
            {
                // A 36-character value that fails to parse also leaves Guid.Empty.
                System.Guid.TryParse(value, out guid);
            }
            return guid;
        }

        #endregion
    }
}
