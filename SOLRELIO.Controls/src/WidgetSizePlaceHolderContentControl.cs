/*
 * Hosts a single widget as the control's Content. Launch looks the name up in the Device's
 * configuration and passes the result to the Device's control factory unchecked; the widget that
 * comes back replaces any current content. Device and Container must be set first. RemoveAll drops
 * the reference, and only Dispose disposes the current widget.
 */
using SOLRELIO.Common;
using SOLRELIO.UI;
using System.Windows.Controls;

namespace SOLRELIO.Controls
{
    public class WidgetSizePlaceHolderContentControl : ContentControl, IWidgetLauncher
    {
        public SOLRELIO.Network.IDevice Device { get; set; }
        public SOLRELIO.UI.IDPIContainer Container { get; set; }

        public WidgetSizePlaceHolderContentControl()
        {
        }

        #region IWidgetLauncher Members

        public void Launch(string widgetName)
        {
            WidgetDefinition definition = Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            IWidget widget = Device.ControlFactory.CreateWidget(this.Container, this.Device, null, definition);
            // The previous content is replaced without being disposed.
            Content = widget;
        }

        public void Remove(string widgetName)
        {
            //Do Nothing
        }

        public void RemoveAll()
        {
            Content = null;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Content that is not an IWidget is left alone, and Content itself is not cleared
                // afterwards.
                IWidget group = Content as IWidget;
                if (group != null)
                {
                    group.Dispose();
                    group = null;
                }
            }
        }

        #endregion
    }
}
