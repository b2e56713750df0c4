using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A trend chart of a data item (ChartControl): how many minutes it shows and its y-axis limits (or the item
    /// that gives them); its colour is the ChartItemDefinition's.
    /// </summary>
    [Serializable]
    public class ChartControlDefinition : ChartItemDefinition
    {
        [ConfigXMLField("minutesToShow")]
        public int MinutesToShow { get; set; }

        [ConfigXMLField("chartLimit")]
        public string ChartLimit { get; set; }

        [ConfigXMLField("lowerLimit")]
        public string LowerLimit { get; set; }

        [ConfigXMLField("upperLimit")]
        public string UpperLimit { get; set; }
    }
}
