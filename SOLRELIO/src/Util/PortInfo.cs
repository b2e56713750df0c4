/*
 * Data holder for a port's name, description and numeric type. A new instance starts with empty
 * strings and type 0.
 */
namespace SOLRELIO.Util
{
    public class PortInfo
    {
        private string _Name;

        private string _Description;

        /// <summary>
        /// A bare integer with no range check; nothing in this class gives meaning to its values.
        /// </summary>
        private int _Type;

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

        public int Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }

        public PortInfo()
        {
            this._Name = "";
            this._Description = "";
            this._Type = 0;
        }
    }
}
