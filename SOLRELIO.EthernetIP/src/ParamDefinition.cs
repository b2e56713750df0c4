/*
 * Configuration definitions for parameters. ParamDefinition carries a length, an index, a position
 * and a group name parsed from XML. BitParamDefinition adds a separate bitPosition field, and
 * AlertSeverityParamDefinition adds a mask value and an ignore-item name.
 */
using System;

using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class ParamDefinition : ElementDefinition
    {
        /// <summary>
        /// Length is 1 when configuration omits it.
        /// </summary>
        int _Length = 1;
        int _Index;
        /// <summary>
        /// Stays -1 when configuration omits it, which lies outside the bit range 0 to 31.
        /// </summary>
        private int _Position = -1;
        string _Group;

        #region Parsed Values

        [ConfigXMLField("length")]
        public int Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        [ConfigXMLField("index")]
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        [ConfigXMLField("position")]
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        /// <summary>
        /// Names another parameter; the bit-index commands look up a group word by this kind of
        /// name.
        /// </summary>
        [ConfigXMLField("group")]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        #endregion Parsed Values

        #region Public Methods

        #endregion Public Methods
    }


    [Serializable]
    public class BitParamDefinition : ParamDefinition
    {
        /// <summary>
        /// Separate from the inherited Position, so both can be set independently.
        /// </summary>
        int _bitPosition;

        #region Parsed Values

        [ConfigXMLField("bitPosition")]
        public int BitPosition
        {
            get { return _bitPosition; }
            set { _bitPosition = value; }
        }

        #endregion Parsed Values
    }

    [Serializable]
    public class AlertSeverityParamDefinition : ParamDefinition
    {
        int _maskValue;

        #region Parsed Values

        [ConfigXMLField("maskValue")]
        public int MaskValue
        {
            get { return _maskValue; }
            set { _maskValue = value; }
        }

        /// <summary>
        /// Empty rather than null when configuration omits it.
        /// </summary>
        string _ignoreItem = String.Empty;

        [ConfigXMLField("ignoreItem")]
        public string IgnoreItem
        {
            get { return _ignoreItem; }
            set { _ignoreItem = value; }
        }
        #endregion Parsed Values
    }
}
