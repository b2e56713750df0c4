using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A chart or one data series of a chart: its colour (hex RGB). In a GraphControlDefinition, a child
    /// ChartItemDefinition groups the DataPointDefinitions of one series.
    /// </summary>
    [Serializable]
    public class ChartItemDefinition : ControlDefinition
    {
        [ConfigXMLField("backColor")]
        public string BackColor { get; set; }
    }
}
