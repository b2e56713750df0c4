using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "Mediators" element of a widget or a method page.
    /// </summary>
    [Serializable]
    public class WidgetMediatorsDefinition : ElementDefinition
    {
    }
}
