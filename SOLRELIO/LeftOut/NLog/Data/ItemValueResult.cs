/*
 * Extends an item value with a status code and optional diagnostic information, so one object
 * carries both a read's value and its outcome. The constructors mirror ItemValue's, and some also
 * take a status as an int and a diagnostic object. IsSuccess defers to StatusCode.IsGood.
 */
using SOLRELIO.Common;

namespace SOLRELIO.Data
{
    public class ItemValueResult : ItemValue
    {
        /// <summary>
        /// Starts as a status built from 0, so an instance created without a status keeps that
        /// code.
        /// </summary>
        private StatusCode m_StatusCode = new StatusCode(0);
        private DiagnosticInfo m_DiagnosticInfo;

        public ItemValueResult(): base()
        {
            this.StatusCode = (StatusCode)0;
        }
        public ItemValueResult(ItemIdentifier item) : base(item)
        {
        }

        /// <summary>
        /// Wraps the name in a new ItemIdentifier, so it goes through ItemValue's
        /// identifier-copying constructor rather than the name constructor.
        /// </summary>
        public ItemValueResult(string name) : base(new ItemIdentifier(name))
        {
        }

        public ItemValueResult(ItemValue item) : base(item)
        {
        }

        /// <summary>
        /// Adds the status and diagnostic info to whatever the ItemValue copy constructor takes.
        /// </summary>
        public ItemValueResult(ItemValueResult item) : base((ItemValue)item)
        {
            if (item != null)
            {
                this.StatusCode = item.StatusCode;
                this.DiagnosticInfo = item.DiagnosticInfo;
            }
        }

        /// <summary>
        /// The int is turned into a StatusCode with an explicit cast.
        /// </summary>
        public ItemValueResult(string itemName, int statusCode) : base(itemName)
        {
            this.StatusCode = (StatusCode)statusCode;
        }

        public ItemValueResult(string itemName, int statusCode, DiagnosticInfo diagnosticInfo) : base(itemName)
        {
            this.StatusCode = (StatusCode)statusCode;
            this.m_DiagnosticInfo = diagnosticInfo;
        }

        public ItemValueResult(ItemIdentifier item, int statusCode) : base(item)
        {
            this.StatusCode = (StatusCode)statusCode;
        }

        public ItemValueResult(ItemIdentifier item, int statusCode, DiagnosticInfo diagnosticInfo) : base(item)
        {
            this.StatusCode = (StatusCode)statusCode;
            this.m_DiagnosticInfo = diagnosticInfo;
        }

        public StatusCode StatusCode
        {
            get { return m_StatusCode; }
            set { m_StatusCode = value; }
        }

        public DiagnosticInfo DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set { m_DiagnosticInfo = value; }
        }

        public bool IsSuccess()
        {
            if (Common.StatusCode.IsGood(this.StatusCode))
                return true;
            return false;
        }

        /// <summary>
        /// Unlike ItemValue.ToString, this puts " = " between the name and the value, for example
        /// Level = 12.
        /// </summary>
        override public string ToString()
        {
            return this.Name + " = " + (Value == null ? "Null" : Value.ToString());
        }
    }
}
