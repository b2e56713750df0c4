using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.Network;
using SOLRELIO.UI;

namespace DtmUI.Tests
{
    /// <summary>
    /// The DTM's view (ParameterizeView, a WPF control) in the test: it keeps the names of the use cases
    /// launched into it.
    /// </summary>
    internal class RecordingView : IWidgetLauncher
    {
        public readonly List<string> Launched = new List<string>();

        public IDPIContainer Container { get; set; }

        public IDevice Device { get; set; }

        public void Launch(string widgetName)
        {
            Launched.Add(widgetName);
        }

        public void Remove(string widgetName)
        {
        }

        public void RemoveAll()
        {
        }

        public void Dispose()
        {
        }
    }
}
