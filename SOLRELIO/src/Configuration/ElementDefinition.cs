using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Base of the definitions a section creates from its XML nodes. The attributes every kind of
    /// definition shares are mapped here; subclasses add their own through ConfigXMLField.
    /// </summary>
    [Serializable]
    public class ElementDefinition : ConfigurationElement
    {
        #region Private Variables

        private string _TypeOf;
        private string _Type;
        private string _Value;
        private string _DataType;
        private string _Label;
        private string _Access;

        #endregion

        #region Constructor

        public ElementDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Name of the element type in configurationElementTypeSection: the typeof attribute of an
        /// add/refine node, or the tag name of any other node.
        /// </summary>
        [ConfigXMLField("typeof")]
        public string TypeOf
        {
            get { return _TypeOf; }
            set
            {
                _TypeOf = value;
                OnNameChanged();
            }
        }

        /// <summary>
        /// A type name, "Namespace.Class, Assembly", loaded through the type loader.
        /// </summary>
        [ConfigXMLField("type")]
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        [ConfigXMLField("value")]
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        [ConfigXMLField("dataType")]
        public virtual string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        /// <summary>
        /// Resource key of the text shown for the element.
        /// </summary>
        [ConfigXMLField("label")]
        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

        /// <summary>
        /// "Read", "Write" or "ReadWrite".
        /// </summary>
        [ConfigXMLField("access")]
        public string Access
        {
            get { return _Access; }
            set { _Access = value; }
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// A definition read without a name attribute is known by its type name, so a child such
        /// as &lt;Unit value="..."/&gt; is found as "Unit".
        /// </summary>
        protected override string DefaultName
        {
            get { return _TypeOf; }
        }

        #endregion
    }
}
