using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A feature (featureSection): its Name, the Type of the feature class and its Value.
    /// </summary>
    [Serializable]
    public class FeatureDefinition : ElementDefinition
    {
        #region Constructor

        public FeatureDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// "Singleton" shares one instance of the feature class.
        /// </summary>
        [ConfigXMLField("instanceType")]
        public string InstanceType { get; set; }

        /// <summary>
        /// 0 for every device; above 0 only for device software versions above 17.
        /// </summary>
        [ConfigXMLField("version")]
        public int Version { get; set; }

        #endregion
    }
}
