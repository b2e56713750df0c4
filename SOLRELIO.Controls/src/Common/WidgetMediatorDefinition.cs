using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A mediator: Type names its class, created with its name, the controller, the widget definition and a
    /// logger.
    /// </summary>
    [Serializable]
    public class WidgetMediatorDefinition : ElementDefinition
    {
    }
}
