using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Maps an element type name to a class. In configurationElementTypeSection the name is the
    /// typeof or tag name used by the other sections and TargetType is the definition class built
    /// for such a node; ObjectType, when given, is the runtime class made from such a definition
    /// (for a variable, its data item class). Other sections list ElementTypeDefinitions to name
    /// handler classes.
    /// </summary>
    [Serializable]
    public class ElementTypeDefinition : ElementDefinition
    {
        #region Private Variables

        private string _ObjectTypeName;
        private System.Type _TargetType;
        private System.Type _ObjectType;

        #endregion

        #region Constructor

        public ElementTypeDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// The class named by the type attribute, loaded when the section is read.
        /// </summary>
        public System.Type TargetType
        {
            get { return _TargetType; }
            set { _TargetType = value; }
        }

        /// <summary>
        /// The objectType attribute, "Namespace.Class, Assembly".
        /// </summary>
        [ConfigXMLField("objectType")]
        public string ObjectTypeName
        {
            get { return _ObjectTypeName; }
            set { _ObjectTypeName = value; }
        }

        /// <summary>
        /// The class named by the objectType attribute, loaded when the section is read.
        /// </summary>
        public System.Type ObjectType
        {
            get { return _ObjectType; }
            set { _ObjectType = value; }
        }

        #endregion
    }
}
