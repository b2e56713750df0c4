using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A gauge showing a process variable (PVGuageControl, PVPDQControl): the optimal range drawn on its scale.
    /// </summary>
    [Serializable]
    public class GaugeControlDefinition : ControlDefinition
    {
        [ConfigXMLField("optimalRangeLow")]
        public string OptimalRangeLow { get; set; }

        [ConfigXMLField("optimalRangeHigh")]
        public string OptimalRangeHigh { get; set; }
    }
}
