using System;
using System.Linq;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The view of a DTM's ActiveX control: it shows the UI configuration's first widget (the DTM's
    /// main screen) and the use cases launched into the view over it, a method (wizard) over
    /// everything (MethodOverlayWidget, the view model's SelectedPopupLanucher while it runs). It is
    /// the UI device's ViewLauncher while it is shown.
    /// </summary>
    public class ParameterizeView : UserControl, IWidgetLauncher
    {
        private const string WidgetSectionName = "widgetSection";

        private readonly ILogger _Log;
        private readonly Grid _Layout = new Grid();
        private readonly WidgetPlaceHolderContentControl _WidgetArea = new WidgetPlaceHolderContentControl();

        public ParameterizeView(IDevice device, IDPIContainer container, ILogger logger)
        {
            _Log = logger;
            Device = device;
            Container = container;
            ViewModel = new ParameterizeViewModel();
            _WidgetArea.Device = device;
            _WidgetArea.Container = container;
            // The main screen scrolls when it is taller or wider than the view.
            _Layout.Children.Add(new ScrollViewer { Content = _WidgetArea, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = _Layout;
        }

        public ParameterizeViewModel ViewModel { get; private set; }

        public IDPIContainer Container { get; set; }

        public IDevice Device { get; set; }

        /// <summary>
        /// Becomes the device's view and shows the main screen.
        /// </summary>
        public void Initialize()
        {
            DTMUIDevice uiDevice = Device as DTMUIDevice;
            if (uiDevice != null)
            {
                uiDevice.ViewLauncher = this;
            }

            Section widgets = Device != null && Device.DeviceConfiguration != null ? Device.DeviceConfiguration.GetSection(WidgetSectionName) : null;
            WidgetDefinition mainWidget = widgets == null ? null
                : widgets.Children.OfType<WidgetDefinition>().FirstOrDefault(widget => !(widget is MethodWidgetDefinition));
            if (mainWidget == null)
            {
                _Log.Error("ParameterizeView::Initialize: the UI configuration has no widget to show");
                return;
            }
            Launch(mainWidget.Name);
        }

        /// <summary>
        /// A method runs over the view (one at a time); any other widget is shown in the view.
        /// </summary>
        public void Launch(string widgetName)
        {
            if (Device == null || Device.DeviceConfiguration == null)
            {
                return;
            }
            if (Device.DeviceConfiguration.GetWidgetDefinition(widgetName) is MethodWidgetDefinition)
            {
                if (ViewModel.SelectedPopupLanucher != null)
                {
                    _Log.Error("ParameterizeView::Launch: a method runs already, " + widgetName + " is not started");
                    return;
                }
                MethodOverlayWidget overlay = new MethodOverlayWidget(Device, Container, _Log);
                overlay.Finished += OverlayFinished;
                ViewModel.SelectedPopupLanucher = overlay;
                _WidgetArea.IsEnabled = false;
                _Layout.Children.Add(overlay);
                overlay.Launch(widgetName);
                return;
            }
            _WidgetArea.Launch(widgetName);
        }

        private void OverlayFinished(object sender, EventArgs eventArgs)
        {
            MethodOverlayWidget overlay = sender as MethodOverlayWidget;
            if (overlay != null)
            {
                overlay.Finished -= OverlayFinished;
                _Layout.Children.Remove(overlay);
            }
            ViewModel.SelectedPopupLanucher = null;
            _WidgetArea.IsEnabled = true;
            RefreshActiveWidget();
        }

        /// <summary>
        /// The widget on screen reads its items again (e.g. after an upload).
        /// </summary>
        public void RefreshActiveWidget()
        {
            IControl widget = _WidgetArea.Peek() as IControl;
            if (widget != null && widget.Controller != null)
            {
                widget.Controller.RefreshAsync();
            }
        }

        /// <summary>
        /// False while the widget on screen keeps the view open (the user kept changes not written).
        /// </summary>
        public bool PrepareToClose()
        {
            IWidget widget = _WidgetArea.Peek();
            return widget == null || widget.PrepareToClose();
        }

        public void Remove(string widgetName)
        {
            _WidgetArea.Remove(widgetName);
        }

        public void RemoveAll()
        {
            if (ViewModel.SelectedPopupLanucher != null)
            {
                ViewModel.SelectedPopupLanucher.RemoveAll();
            }
            _WidgetArea.RemoveAll();
        }

        public void Dispose()
        {
            DTMUIDevice uiDevice = Device as DTMUIDevice;
            if (uiDevice != null && uiDevice.ViewLauncher == this)
            {
                uiDevice.ViewLauncher = null;
            }
            RemoveAll();
            IWidget widget;
            while ((widget = _WidgetArea.Pop()) != null)
            {
                IControl control = widget as IControl;
                if (control != null)
                {
                    control.Close();
                }
                widget.Dispose();
            }
            _WidgetArea.Dispose();
        }
    }
}
