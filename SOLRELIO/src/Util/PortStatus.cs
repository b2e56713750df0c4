/*
 * Data holder for a port's name, type, status, description and friendly name, with the status
 * codes as static fields. Status is a plain int, so any value can be stored, not only the three
 * codes.
 */
namespace SOLRELIO.Util
{
    public class PortStatus
    {
        /// <summary>
        /// These are static readonly rather than const, so they cannot be used as case labels in a
        /// switch.
        /// </summary>
        public static readonly int Available = 0;

        public static readonly int InUseByServer = 1;

        public static readonly int InUse = 2;

        private string _Name;

        private int _PortType;

        private int _Status;

        private string _Description;

        private string _FriendlyName;

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        public int PortType
        {
            get
            {
                return this._PortType;
            }
            set
            {
                this._PortType = value;
            }
        }

        public int Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }

        public string FriendlyName
        {
            get
            {
                return this._FriendlyName;
            }
            set
            {
                this._FriendlyName = value;
            }
        }

        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
            }
        }

        /// <summary>
        /// XmlSerializer, used by PortStatusList, needs this public parameterless constructor. The
        /// strings start null, and PortType and Status start at 0, which equals Available.
        /// </summary>
        public PortStatus()
        {
        }
    }
}
