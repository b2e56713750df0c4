using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A condition of an alert: the item that says the condition is present.
    /// </summary>
    [Serializable]
    public class AlertConditionDefinition : AlertDefinition
    {
    }
}
