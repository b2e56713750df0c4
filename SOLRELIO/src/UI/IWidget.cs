using System;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A widget shown by a widget host. The host activates and deactivates it, asks it before
    /// closing and is asked by it to close.
    /// </summary>
    public interface IWidget : IDisposable
    {
        event RequestCloseWidgetDelegate RequestCloseWidget;

        event EventHandler WidgetClosed;

        string WidgetName { get; set; }

        bool EnableCloseWidget { get; set; }

        bool IsDirty { get; }

        void ActivateWidget();

        void DeactivateWidget();

        bool PrepareToClose();

        void Save();

        void CancelChanges();

        void Close();

        void OnRequestCloseDeviceWidget();
    }
}
