using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "AlertConditions" of an alert variable.
    /// </summary>
    [Serializable]
    public class AlertConditionsDefinition : ElementDefinition
    {
    }
}
