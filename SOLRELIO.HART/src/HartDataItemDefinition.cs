/*
 * Extends a variable definition with HART-specific settings: plain strings, an int priority and a
 * flag, each tagged with a configuration field name. HartCommandDefinition derives from it, so
 * commands carry these settings too.
 */
namespace SOLRELIO.HART
{
    using System;

    using SOLRELIO.Configuration;
    using SOLRELIO.Common;

    /// <summary>
    /// This is the class that holds the HART data item tag attributes.
    /// </summary>
    public class HartDataItemDefinition : VariableDefinition
    {
        #region Private Variables

        /// <summary>
        /// Unlike the other fields, this one has no configuration field attribute, and because it
        /// is an object, any value type stored in it is boxed.
        /// </summary>
        private object _WriteValue;

        private string _Group;
        /// <summary>
        /// Group, Index, Length and Number are kept as raw strings with no parsing here, so any
        /// numeric use needs a conversion by the caller.
        /// </summary>
        private string _Index;
        private string _UseExtention;
        /// <summary>
        /// HartConfiguration.GetFrameType maps text like this to a frame type: exactly "Long" gives
        /// Long, and any other non-empty text gives Short.
        /// </summary>
        private string _FrameType;
        private string _Length;
        private string _Number;
        private int _Priority;

        #endregion Private Variables

        #region Public Accessors

        public object WriteValue
        {
            get { return _WriteValue; }
            set { _WriteValue = value; }
        }

        [ConfigXMLFieldAttribute("group")]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        [ConfigXMLFieldAttribute("index")]
        public string Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        [ConfigXMLFieldAttribute("useExtention")]
        public string UseExtention
        {
            get { return _UseExtention; }
            set { _UseExtention = value; }
        }

        [ConfigXMLFieldAttribute("frameType")]
        public string FrameType
        {
            get { return _FrameType; }
            set { _FrameType = value; }
        }

        [ConfigXMLFieldAttribute("length")]
        public string Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        [ConfigXMLFieldAttribute("number")]
        public string Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        [ConfigXMLFieldAttribute("priority")]
        public int Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        [ConfigXMLFieldAttribute("useModbusOverHart")]
        public bool UseModbusOverHart
        {
            get { return _UseModbusOverHart; }
            set { _UseModbusOverHart = value; }
        }
        private bool _UseModbusOverHart = false;
        #endregion Public Accessors
    }
}
