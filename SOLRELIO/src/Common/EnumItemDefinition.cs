using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// One item of an enumeration: its Value, the resource key of its Label and the conditions it is
    /// shown under.
    /// </summary>
    [Serializable]
    public class EnumItemDefinition : ElementDefinition
    {
        #region Constructor

        public EnumItemDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Resource key of text shown before the label, separated by Delimiter.
        /// </summary>
        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel { get; set; }

        [ConfigXMLField("delimiter")]
        public string Delimiter { get; set; }

        /// <summary>
        /// Feature set expression; the item is left out when it does not match.
        /// </summary>
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        /// <summary>
        /// Another value the device may send for this item.
        /// </summary>
        [ConfigXMLField("alternateValue")]
        public string AlternateValue { get; set; }

        [ConfigXMLField("alternateName")]
        public string AlternateName { get; set; }

        /// <summary>
        /// Name of the variable that holds this item's special text.
        /// </summary>
        [ConfigXMLField("specialEnumName")]
        public string SpecialEnumName { get; set; }

        /// <summary>
        /// Name of the variable whose unit labels this item.
        /// </summary>
        [ConfigXMLField("dynamicLabel")]
        public string DynamicLabel { get; set; }

        [ConfigXMLField("configSeverity")]
        public string ConfigSeverity { get; set; }

        [ConfigXMLField("visible")]
        public bool Visible { get; set; } = true;

        #endregion
    }
}
