/*
 * Definitions for individual data items. EthernetIPParameterTag is a plain holder of name, source,
 * data type, length, index, group, value and a cacheable flag. EthernetIPDataItemDefinition adds
 * item settings parsed from XML, mostly kept as strings, a priority, and a write value that is set
 * at run time. Two subclasses without members tell extension reply items from extension request
 * items by type alone. EthernetIPDataItemTagCollection stores definitions keyed by Name.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using System.Collections.ObjectModel;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Each property only stores its value; nothing is validated, and Value can hold any type.
    /// </summary>
    public class EthernetIPParameterTag
    {
        string _Name;
        string _Source;
        string _DataType;
        int _Length;
        object _Value;
        string _Group;
        int _Index;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public string Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
            }
        }

        public string DataType
        {
            get
            {
                return _DataType;
            }
            set
            {
                _DataType = value;
            }
        }

        public int Length
        {
            get
            {
                return _Length;
            }
            set
            {
                _Length = value;
            }
        }

        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        public string Group
        {
            get
            {
                return _Group;
            }
            set
            {
                _Group = value;
            }
        }

        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        /// <summary>
        /// Defaults to false until set.
        /// </summary>
        public bool IsCacheable { get; set; }
    }

    public class EthernetIPDataItemDefinition : VariableDefinition
    {
        #region Protected Variables

        object _WriteValue;
        string _Group;
        /// <summary>
        /// Index and Length are kept as the raw configuration strings, unlike the int members of
        /// ParamDefinition.
        /// </summary>
        string _Index;
        string _UseExtention;
        string _FrameType;
        string _Length;
        string _Number;
        int _Priority;

        #endregion Protected Variables

        #region Public Properties

        /// <summary>
        /// Outside the parsed region and without a ConfigXMLField attribute, so it holds a value
        /// set at run time.
        /// </summary>
        public object WriteValue
        { 
            get { return _WriteValue; } 
            set { _WriteValue = value; } 
        }
        #region Parsed Values

        [ConfigXMLField("group")]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        [ConfigXMLField("index")]
        public string Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        [ConfigXMLField("useExtention")]
        public string UseExtention
        {
            get { return _UseExtention; }
            set { _UseExtention = value; }
        }

        [ConfigXMLField("frameType")]
        public string FrameType
        {
            get { return _FrameType; }
            set { _FrameType = value; }
        }

        [ConfigXMLField("length")]
        public string Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        [ConfigXMLField("number")]
        public string Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        [ConfigXMLField("priority")]
        public int Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        #endregion Parsed Values

        #endregion Public Properties
    }

    /// <summary>
    /// Has no members; only its type marks it as a reply extension.
    /// </summary>
    public class ExtensionReplyDefinition : EthernetIPDataItemDefinition
    {
    }

    /// <summary>
    /// Has no members; only its type marks it as a request extension.
    /// </summary>
    public class ExtensionRequestDefinition : EthernetIPDataItemDefinition
    {
    }

    public class EthernetIPDataItemTagCollection : KeyedCollection<string, EthernetIPDataItemDefinition>
    {
        /// <summary>
        /// Adding a second item with the same Name throws ArgumentException, and an item with a
        /// null Name is stored but cannot be looked up by key.
        /// </summary>
        protected override string GetKeyForItem(EthernetIPDataItemDefinition item)
        {
            Guard.ArgumentNotNull(item, "item");
            return item.Name;
        }
    }
}
