using System;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Raised by a widget that asks its host to close it.
    /// </summary>
    public delegate void RequestCloseWidgetDelegate(object source, EventArgs ev);
}
