using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "AlertActions" of an alert: its AlertActionDefinitions.
    /// </summary>
    [Serializable]
    public class AlertActionsDefinition : ElementDefinition
    {
    }
}
