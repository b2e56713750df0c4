using System;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A mediator attached to a widget; mediators are kept by name.
    /// </summary>
    public interface IWidgetMediator : IDisposable
    {
        string Name { get; }
    }
}
