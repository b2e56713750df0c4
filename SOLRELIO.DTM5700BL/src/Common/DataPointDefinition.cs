using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// One data point of a chart series: the item that holds it (its Name).
    /// </summary>
    [Serializable]
    public class DataPointDefinition : ControlDefinition
    {
    }
}
