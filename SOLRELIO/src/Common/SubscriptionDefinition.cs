using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A subscription of a widget page: its children name the items subscribed, refreshed every
    /// UpdateRate when one is given.
    /// </summary>
    [Serializable]
    public class SubscriptionDefinition : ElementDefinition
    {
        #region Constructor

        public SubscriptionDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Publishing interval of the subscription; 0 keeps the default.
        /// </summary>
        [ConfigXMLField("updateRate")]
        public int UpdateRate { get; set; }

        #endregion
    }
}
