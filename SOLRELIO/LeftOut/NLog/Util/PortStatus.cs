/*
 * Two plain data holders with get/set properties and no validation. PortInfo keeps a name,
 * description and numeric type. PortStatus keeps a name, port type, status code, description and
 * friendly name, and is the element type that PortStatusList serializes to and from XML.
 */
using System;

namespace SOLRELIO.Util
{
    public class PortInfo
    {
        private string _Name;
        private string _Description;
        private int _Type;
        /// <summary>
        /// Starts with empty strings and type 0, unlike PortStatus, whose fields stay null and 0
        /// until they are set.
        /// </summary>
        public PortInfo()
        {
            _Name = "";
            _Description = "";
            _Type = 0;

        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
    }
    public class PortStatus
    {
        #region Static members
        /// <summary>
        /// Status codes 0, 1 and 2 for the Status property; Status is a plain int, so nothing
        /// limits it to these three.
        /// </summary>
        public static readonly int Available = 0;
        public static readonly int InUseByServer = 1;
        public static readonly int InUse = 2;
        #endregion
        #region fields
        private string _Name;
        private int _PortType;
        private int _Status;
        private string _Description;
        //Name shown in Modbus Instance.
        private string _FriendlyName;
        #endregion
        #region Accessors
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int PortType
        {
            get { return _PortType; }
            set { _PortType = value; }
        }
        public int Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        public string FriendlyName
        {
            get { return _FriendlyName; }
            set { _FriendlyName = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        #endregion
    }
}
