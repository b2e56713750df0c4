/*
 * Holds one parameter of a command's request or reply layout. HartConfiguration copies the name,
 * data type, value, group, length and index into it from a parameter definition, and for request
 * parameters it also copies the caching and Modbus-over-HART flags.
 */
namespace SOLRELIO.HART
{
    using System;

    using SOLRELIO.Configuration;
    using SOLRELIO.Util;
    using SOLRELIO.Common;

    /// <summary>
    /// This class defines HART parameter tag, it is used to hold
    /// definition information and value.
    /// </summary>
    public class HartParameterTag
    {
        #region Private Variables

        private string _Name;
        private string _Source;
        private string _DataType;
        /// <summary>
        /// Stays 0 unless the definition supplied a length, which the loader converts with
        /// Convert.ToInt32; Index follows the same rule.
        /// </summary>
        private int _Length;
        private object _Value;
        /// <summary>
        /// HartParameterTagCollection.FindAll selects tags by comparing this value with a group
        /// name.
        /// </summary>
        private string _Group;
        private int _Index;
        #endregion Private Variables

        #region Public Accessors

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }

        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        public int Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        /// <summary>
        /// Only request parameters set this; reply parameters leave it false.
        /// </summary>
        public bool IsCacheable { get; set; }

        public bool UseModbusOverHart { get; set; }

        #endregion Public Accessors
    }
}
