using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A chart of the smart meter verification results (MVChartControl): how many runs wide its view is, and as
    /// children the ChartItemDefinitions of its series.
    /// </summary>
    [Serializable]
    public class GraphControlDefinition : ControlDefinition
    {
        [ConfigXMLField("minutesToShow")]
        public int MinutesToShow { get; set; }
    }
}
