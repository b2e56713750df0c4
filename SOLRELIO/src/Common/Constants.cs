using System;
namespace SOLRELIO.Common
{
    /// <summary>
    /// Defines constants corresponding to bus variable names and values to be shared among multiple components.
    /// </summary>
    public class Constants
    {
        #region Preference Constants
        public const string PreferenceFileName = "PreferenceSetting.xml";

        /// <summary>
        /// The software revision above which the V1 configurations are loaded.
        /// </summary>
        public const int SoftwareRevision17 = 17;
        /// <summary>
        /// COM Port name.
        /// </summary>
        public const string PORT = "PORT";

        /// <summary>
        /// Connection String type.
        /// </summary>
        public const string TYPE = "TYPE";

        /// <summary>
        /// Number of stop bits - 0,1 or 2.
        /// </summary>
        public const string STOP_BITS = "STOP_BITS";

        /// <summary>
        /// Parity - 0, 1, 2, 3 or 4.
        /// </summary>
        public const string PARITY = "PARITY";

        /// <summary>
        /// Baud rate - 9600, 57600, etc.
        /// </summary>
        public const string BAUD_RATE = "BAUDRATE";

        /// <summary>
        /// Address.
        /// </summary>
        public const string ADDRESS = "ADDRESS";

        /// <summary>
        /// IP Address.
        /// </summary>
        public const string IPADDRESS = "IPADDRESS";

        /// <summary>
        /// Start IP Address.
        /// </summary>
        public const string START_IPADDRESS = "START_IPADDRESS";

        /// <summary>
        /// End IP Address.
        /// </summary>
        public const string END_IPADDRESS = "END_IPADDRESS";

        /// <summary>
        /// TCP port.
        /// </summary>
        public const string TCP_PORT = "PORT";

        /// <summary>
        /// Address set.
        /// </summary>
        public const string ADDRESS_SET = "ADDRESS_SET";

        /// <summary>
        /// Toggles RTS.
        /// </summary>
        public const string TOGGLES_RTS = "TOGGLES_RTS";

        /// <summary>
        /// Master Type - Primary or Secondary.
        /// </summary>
        public const string MASTER_TYPE = "MASTER_TYPE";

        /// <summary>
        /// Connection Type - Serial, TCP/IP.
        /// </summary>
        public const string CONNECTION_TYPE = "CONNECTION_TYPE";

        /// <summary>
        /// HOST.
        /// </summary>
        public const string HOST = "HOST";

        /// <summary>
        /// DEVICE_TAG.
        /// </summary>
        public const string DEVICE_TAG = "DEVICE_TAG";

        /// <summary>
        /// VENDOR_CODE.
        /// </summary>
        public const string VENDOR_CODE = "VENDOR";

        /// <summary>
        /// VERSION.
        /// </summary>
        public const string VERSION = "VERSION";

        /// <summary>
        /// MAJORVERSION.
        /// </summary>
        public const string MAJORVERSION = "MAJORVERSION";

        /// <summary>
        /// MINORVERSION.
        /// </summary>
        public const string MINORVERSION = "MINORVERSION";

        /// <summary>
        /// DEVICE_TYPE_CODE.
        /// </summary>
        public const string DEVICE_TYPE_CODE = "DEVICE_TYPE_CODE";

        /// <summary>
        /// MAX_TIMEOUT.
        /// </summary>
        public const string MAX_TIMEOUT = "MAX_TIMEOUT";
        /// <summary>
        /// ESTIMATED_TIME
        /// </summary>
        public const string ESTIMATED_TIME = "ESTIMATED_TIME";
        /// <summary>
        /// DEVICE_ID
        /// </summary>
        public const string DEVICE_ID = "DeviceID";
        /// <summary>
        /// DEVICE_NAME
        /// </summary>
        public const string DEVICE_NAME = "DEVICE_NAME";

        /// <summary>
        /// VENDOR_NAME
        /// </summary>
        public const string VENDOR_NAME = "VENDOR_NAME";
        /// <summary>
        /// VERSION_TEXT
        /// </summary>
        public const string VERSION_TEXT = "VERSION_TEXT";

        /// <summary>
        /// FEATURE_KEY
        /// </summary>
        public const string FEATURE_KEY = "FEATURE_KEY";

        /// <summary>
        /// NAME
        /// </summary>
        public const string NAME = "NAME";

        /// <summary>
        /// MODE
        /// </summary>
        public const string MODE = "MODE";

        /// <summary>
        /// BT DEVICE NAME
        /// </summary>
        public const string BTDeviceName = "BT_DEVICE_NAME";

        /// <summary>
        /// BT DEVICE ADDRESS
        /// </summary>
        public const string BTDeviceAddress = "BT_DEVICE_ADDRESS";

        /// <summary>
        /// DELAY
        /// </summary>
        public const string DELAY = "DELAY";

        public const string ISSUPPORTED = "ISSUPPORTED";
        /// <summary>
        /// LANGUAGE
        /// </summary>
        public const string LANGUAGE = "Language";

        /// <summary>
        /// INDICATORTYPE
        /// </summary>
        public const string INDICATORTYPE = "IndicatorType";

        /// <summary>
        /// NETWORKTREESTATE
        /// </summary>
        public const string NETWORKTREESTATE = "NetworkTreeState";

        /// <summary>
        /// SHOWONLYVENDORSUPPORTEDDEVICES
        /// </summary>
        public const string SHOWONLYVENDERSUPPORTEDDEVICES = "ShowOnlyVendorSupportedDevices";

        /// <summary>
        /// ISSERVICERUNNING
        /// </summary>
        public const string ISSERVICERUNNING = "IsServiceRunning";

        /// <summary>
        /// PREFERENCESETTING
        /// </summary>
        public const string PREFERENCESETTING = "PreferenceSetting";

        /// <summary>
        /// PLACEHOLDERICON
        /// </summary>
        public const string PLACEHOLDERICON = "PlaceHolderIcon";

        /// <summary>
        /// Numeric language identifier for English; the preference setting stores it as a number
        /// rather than a name.
        /// </summary>
        public const int ENGLISH = 1033;
        #endregion

        #region MessageConstants

        public const string INVALID_DATA = "Character does not match input mask.";

        #endregion
    }
    // End of file Constants.cs
}
