using System;
using SOLRELIO.Network;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A disposable contract that launches and removes widgets by name, or removes them all, for a
    /// settable IDevice and IDPIContainer.
    /// </summary>
    public interface IWidgetLauncher : IDisposable
    {
        IDPIContainer Container { get; set; }
        IDevice Device { get; set; }
        void Launch(string widgetName);
        void Remove(string widgetName);
        void RemoveAll();
    }
}
