using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Definition of a device or application variable (variableSection, dataItemSection): its data
    /// type, unit and enumeration, formatting, caching and limits. The typeof or tag name of a variable
    /// names its data item class in configurationElementTypeSection.
    /// </summary>
    [Serializable]
    public class VariableDefinition : ElementDefinition
    {
        #region Constructor

        public VariableDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Resource key of the description text.
        /// </summary>
        [ConfigXMLField("description")]
        public string Description { get; set; }

        /// <summary>
        /// Whether the item is read again after it is written.
        /// </summary>
        [ConfigXMLField("updateOnWrite")]
        public bool UpdateOnWrite { get; set; }

        /// <summary>
        /// The variable holding the status of this one.
        /// </summary>
        [ConfigXMLField("status")]
        public string Status { get; set; }

        /// <summary>
        /// Name of the variable that holds this variable's unit.
        /// </summary>
        [ConfigXMLField("unit")]
        public string Unit { get; set; }

        /// <summary>
        /// Name of the variable that holds the text of a special unit.
        /// </summary>
        [ConfigXMLField("specialUnit")]
        public string SpecialUnit { get; set; }

        /// <summary>
        /// Name of the enumeration (enumerationSection) of the variable's values.
        /// </summary>
        [ConfigXMLField("enum")]
        public string Enum { get; set; }

        /// <summary>
        /// Name of the formatter (formatterSection) used to show the value.
        /// </summary>
        [ConfigXMLField("formatter")]
        public string Formatter { get; set; }

        [ConfigXMLField("formatString")]
        public string FormatString { get; set; }

        /// <summary>
        /// Name of the variable that holds the precision the value is shown with.
        /// </summary>
        [ConfigXMLField("dynamicPrecision")]
        public string DynamicPrecision { get; set; }

        /// <summary>
        /// Values read from the device are kept in the data source cache.
        /// </summary>
        [ConfigXMLField("isCacheable")]
        public bool IsCacheable { get; set; }

        [ConfigXMLField("isExpired")]
        public bool IsExpired { get; set; }

        /// <summary>
        /// "Device" (also when not given), "Application" or "Screen".
        /// </summary>
        [ConfigXMLField("source")]
        public string Source { get; set; }

        /// <summary>
        /// "Static" keeps the value outside the device.
        /// </summary>
        [ConfigXMLField("storageType")]
        public string StorageType { get; set; }

        /// <summary>
        /// Enumeration items are shown sorted by text.
        /// </summary>
        [ConfigXMLField("isSort")]
        public bool IsSort { get; set; }

        [ConfigXMLField("isAvoidNaN")]
        public bool IsAvoidNaN { get; set; }

        [ConfigXMLField("isEditable")]
        public bool IsEditable { get; set; }

        [ConfigXMLField("maxValue")]
        public int MaxValue { get; set; }

        /// <summary>
        /// Name of the variable that holds the upper limit.
        /// </summary>
        [ConfigXMLField("upperLimit")]
        public string UpperLimit { get; set; }

        /// <summary>
        /// Name of the variable that holds the lower limit.
        /// </summary>
        [ConfigXMLField("lowerLimit")]
        public string LowerLimit { get; set; }

        #endregion

        #region Public Functions

        /// <summary>
        /// Same as IsCacheable.
        /// </summary>
        public bool IsCached
        {
            get { return IsCacheable; }
        }

        #endregion
    }
}
