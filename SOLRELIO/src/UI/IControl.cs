using System;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A control built from a control definition and shown in a widget. Enabled and Visible are
    /// set from the definition's EnableIf, VisibleIf and IncludeIf rules.
    /// </summary>
    public interface IControl : IDisposable
    {
        ControlDefinition Definition { get; set; }

        IWidgetController Controller { get; set; }

        IDevice Device { get; set; }

        bool Enabled { get; set; }

        bool Visible { get; set; }

        void Initialize();

        void Close();
    }
}
