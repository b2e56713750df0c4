/*
 * Configuration of a widget: whether it opens as a modal dialog, plus two further flags, all read
 * from its XML attributes.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A widget (widgetSection): a screen or dialog made of controls.
    /// </summary>
    [Serializable]
    public class WidgetDefinition : ControlDefinition
    {
        #region Constructor

        public WidgetDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Each flag is filled from the attribute named in its ConfigXMLField.
        /// </summary>
        [ConfigXMLField("isModalDialog")]
        public bool IsModalDialog { get; set; }

        [ConfigXMLField("loadAckAll")]
        public bool LoadAckAll { get; set; }

        [ConfigXMLField("canApplyEnable")]
        public bool CanApplyEnable { get; set; }

        #endregion
    }
}
