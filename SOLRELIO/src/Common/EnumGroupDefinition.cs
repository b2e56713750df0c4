using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A group of enumeration items used while the named condition holds.
    /// </summary>
    [Serializable]
    public class EnumGroupDefinition : ElementDefinition
    {
        #region Constructor

        public EnumGroupDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Name of the condition (conditionSection).
        /// </summary>
        [ConfigXMLField("condition")]
        public string Condition { get; set; }

        #endregion
    }
}
