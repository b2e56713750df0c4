using System;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Runs a method (wizard) over the DTM's view: the method widget of the use case is built by the
    /// device's control factory and started on its path; it ends when the user finishes it or a page
    /// asks to close it (Finished). While it runs the frame may not release the DTM's control.
    /// </summary>
    public class MethodOverlayWidget : ContentControl, IWidgetLauncher
    {
        private readonly ILogger _Log;
        private MethodWidget _MethodWidget;

        public MethodOverlayWidget(IDevice device, IDPIContainer container, ILogger logger)
        {
            Device = device;
            Container = container;
            _Log = logger;
        }

        public event EventHandler Finished;

        public IDPIContainer Container { get; set; }

        public IDevice Device { get; set; }

        public void Launch(string widgetName)
        {
            RemoveAll();
            _MethodWidget = CreateMethodWidget(Device, Container, widgetName, _Log);
            if (_MethodWidget == null)
            {
                OnFinished();
                return;
            }
            _MethodWidget.FinishMethodClicked += MethodWidgetFinished;
            _MethodWidget.RequestCloseWidget += MethodWidgetRequestClose;
            Content = _MethodWidget;
            _MethodWidget.ChooseOrLoadMethodPath(result => { });
            _MethodWidget.ActivateWidget();
        }

        /// <summary>
        /// The method widget of that name, built by the device's control factory (a
        /// MethodWidgetDefinition shown through the "MethodWidget" template); null when the UI
        /// configuration has none.
        /// </summary>
        public static MethodWidget CreateMethodWidget(IDevice device, IDPIContainer container, string methodName, ILogger logger)
        {
            if (device == null || device.DeviceConfiguration == null || device.ControlFactory == null)
            {
                logger.Error("MethodOverlayWidget::CreateMethodWidget: no device to run " + methodName + " on");
                return null;
            }
            MethodWidgetDefinition definition = device.DeviceConfiguration.GetWidgetDefinition(methodName) as MethodWidgetDefinition;
            if (definition == null)
            {
                logger.Error("MethodOverlayWidget::CreateMethodWidget: the UI configuration has no method " + methodName);
                return null;
            }
            MethodWidget methodWidget = device.ControlFactory.CreateWidget(container, device, null, definition) as MethodWidget;
            if (methodWidget == null)
            {
                logger.Error("MethodOverlayWidget::CreateMethodWidget: cannot build the method widget " + methodName);
                return null;
            }
            methodWidget.EnableCloseWidget = true;
            return methodWidget;
        }

        private void MethodWidgetFinished(object sender, IMethodPage currentPage)
        {
            RemoveAll();
        }

        private void MethodWidgetRequestClose(object source, EventArgs eventArgs)
        {
            RemoveAll();
        }

        public void Remove(string widgetName)
        {
            if (_MethodWidget != null && _MethodWidget.WidgetName == widgetName)
            {
                RemoveAll();
            }
        }

        /// <summary>
        /// Closes the running method and tells the view.
        /// </summary>
        public void RemoveAll()
        {
            if (_MethodWidget == null)
            {
                return;
            }
            MethodWidget methodWidget = _MethodWidget;
            _MethodWidget = null;
            methodWidget.FinishMethodClicked -= MethodWidgetFinished;
            methodWidget.RequestCloseWidget -= MethodWidgetRequestClose;
            Content = null;
            methodWidget.WidgetClosing();
            methodWidget.Close();
            methodWidget.Dispose();
            OnFinished();
        }

        private void OnFinished()
        {
            EventHandler handler = Finished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Finished = null;
            RemoveAll();
        }
    }
}
