/*
 * Holds one value read for a named item: the value object, a timestamp, flags for whether quality
 * and timestamp were supplied, and display unit and label strings. The identity fields come from
 * ItemIdentifier. Constructors start from a name, optionally with a value, or copy from an
 * existing identifier or value, and Clone gives a shallow copy.
 */
using System;

using SOLRELIO.Common;

namespace SOLRELIO.Data
{
    public class ItemValue : ItemIdentifier
    {
        /// <summary>
        /// Starts at DateTime.MinValue and is not tied to TimestampSpecified, which callers set
        /// separately.
        /// </summary>
        private DateTime m_Timestamp = DateTime.MinValue;
        private Object m_Value;

        /// <summary>
        /// Unit and label default to empty strings rather than null.
        /// </summary>
        private string _unit=string.Empty;
        private string _label=string.Empty;

        private bool m_QualitySpecified;
        private bool m_TimestampSpecified;

        public object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        public bool QualitySpecified
        {
            get
            {
                return m_QualitySpecified;
            }
            set
            {
                m_QualitySpecified = value;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return m_Timestamp;
            }
            set
            {
                m_Timestamp = value;
            }
        }

        public bool TimestampSpecified
        {
            get
            {
                return m_TimestampSpecified;
            }
            set
            {
                m_TimestampSpecified = value;
            }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public ItemValue() : base()
        {
        }

        /// <summary>
        /// Copies the name, path and both handles one by one; a null item leaves the identity as
        /// the parameterless base constructor sets it.
        /// </summary>
        public ItemValue(ItemIdentifier item)
        {
            if (item != null)
            {
                this.Name = item.Name;
                this.ItemPath = item.ItemPath;
                this.ClientHandle = item.ClientHandle;
                this.ServerHandle = item.ServerHandle;
            }
        }

        public ItemValue(string itemName) : base(itemName)
        {
        }

        public ItemValue(string itemName, Object value) : base(itemName)
        {
            this.Value = value;
        }

        /// <summary>
        /// The base constructor handles the identifier part, and this copies the value, quality
        /// flag, timestamp and timestamp flag; the Value reference is shared, not copied.
        /// </summary>
        public ItemValue(ItemValue item) : base((ItemIdentifier)item)
        {
            if (item != null)
            {
                this.Value = item.Value;
                this.QualitySpecified = item.QualitySpecified;
                this.Timestamp = item.Timestamp;
                this.TimestampSpecified = item.TimestampSpecified;
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone refers to the same Value object as this
        /// instance.
        /// </summary>
        override public object Clone()
        {
            var reVal = (ItemValue)this.MemberwiseClone();
            reVal.Value = Value;
            return reVal;
        }

        /// <summary>
        /// Joins the name and value with no separator, so name Temp with value 5 yields Temp5; a
        /// null value prints as Null.
        /// </summary>
        override public string ToString()
        {
            return this.Name + (this.Value == null ? "Null" : this.Value.ToString());
        }
    }
}
