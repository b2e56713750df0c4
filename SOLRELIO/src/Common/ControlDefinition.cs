using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A control of a screen: its data item, label, layout and the conditions it is enabled, shown or
    /// included under. Also the snippets of snippetsSection.
    /// </summary>
    [Serializable]
    public class ControlDefinition : ElementDefinition
    {
        #region Constructor

        public ControlDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("description")]
        public string Description { get; set; }

        [ConfigXMLField("enabled")]
        public bool Enabled { get; set; } = true;

        [ConfigXMLField("visible")]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Feature set expression the control is enabled under.
        /// </summary>
        [ConfigXMLField("enableIf")]
        public string EnableIf { get; set; }

        /// <summary>
        /// Feature set expression the control is shown under.
        /// </summary>
        [ConfigXMLField("visibleIf")]
        public string VisibleIf { get; set; }

        /// <summary>
        /// Feature set expression the control is included under.
        /// </summary>
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        /// <summary>
        /// Four comma-separated numbers: left, top, right, bottom.
        /// </summary>
        [ConfigXMLField("margin")]
        public string Margin { get; set; }

        /// <summary>
        /// -1 keeps the size of the control.
        /// </summary>
        [ConfigXMLField("width")]
        public int Width { get; set; } = -1;

        [ConfigXMLField("height")]
        public int Height { get; set; } = -1;

        [ConfigXMLField("minWidth")]
        public int MinWidth { get; set; } = -1;

        [ConfigXMLField("maxWidth")]
        public int MaxWidth { get; set; } = -1;

        [ConfigXMLField("maxLength")]
        public int MaxLength { get; set; }

        [ConfigXMLField("background")]
        public string Background { get; set; }

        [ConfigXMLField("textAlignment")]
        public string TextAlignment { get; set; }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment { get; set; }

        [ConfigXMLField("dock")]
        public string Dock { get; set; }

        /// <summary>
        /// Name of the variable the control shows.
        /// </summary>
        [ConfigXMLField("dataItem")]
        public string DataItem { get; set; }

        [ConfigXMLField("unitItem")]
        public string UnitItem { get; set; }

        [ConfigXMLField("labelItem")]
        public string LabelItem { get; set; }

        [ConfigXMLField("isDefault")]
        public bool IsDefault { get; set; }

        [ConfigXMLField("isDynamic")]
        public bool IsDynamic { get; set; }

        [ConfigXMLField("showUnit")]
        public bool ShowUnit { get; set; }

        [ConfigXMLField("autoWrite")]
        public bool AutoWrite { get; set; }

        [ConfigXMLField("lazyLoad")]
        public bool LazyLoad { get; set; }

        [ConfigXMLField("isImageRadioButton")]
        public bool IsImageRadioButton { get; set; }

        /// <summary>
        /// Closes the row of a grid layout.
        /// </summary>
        [ConfigXMLField("isLast")]
        public bool IsLast { get; set; }

        [ConfigXMLField("tabIndent")]
        public int TabIndent { get; set; }

        /// <summary>
        /// Empty grid cells before the control.
        /// </summary>
        [ConfigXMLField("prepend")]
        public int Prepend { get; set; }

        /// <summary>
        /// Grid cells the control spans.
        /// </summary>
        [ConfigXMLField("span")]
        public int Span { get; set; } = 1;

        /// <summary>
        /// Empty grid cells after the control.
        /// </summary>
        [ConfigXMLField("append")]
        public int Append { get; set; }

        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel { get; set; }

        [ConfigXMLField("delimiter")]
        public string Delimiter { get; set; }

        [ConfigXMLField("formatter")]
        public string Formatter { get; set; }

        [ConfigXMLField("formatString")]
        public string FormatString { get; set; }

        #endregion
    }
}
