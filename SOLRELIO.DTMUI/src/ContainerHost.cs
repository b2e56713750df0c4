using System;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The WPF content of a DTM's ActiveX control (hosted in its SOLRELIOElementHost): it holds the
    /// templates of the controls (SOLRELIO.Controls' ControlTemplates and "Widget", the DTMWidget of a
    /// use case, found through the device's DtmDeviceControlFactory, since an ActiveX has no WPF
    /// application to hold them) and the view of the function the control was opened for, a
    /// ParameterizeView on the UI application's device.
    /// </summary>
    public class ContainerHost : UserControl, IContainerHost, IDisposable
    {
        /// <summary>
        /// The control templates of SOLRELIO.Controls (DataTemplates keyed by the definitions' TypeOf).
        /// </summary>
        public const string ControlTemplatesUri = "/SOLRELIO.Controls;component/src/ControlTemplates.xaml";

        protected IDTMUIApplication _Application;
        protected ILogger _Log;

        public ContainerHost(IDTMUIApplication application, ILogger logger)
        {
            _Application = application;
            _Log = logger;
        }

        public ContainerHost(IDTMUIApplication application, NLog.Logger logger)
            : this(application, new Logger(logger))
        {
        }

        public object ContentView { get; protected set; }

        /// <summary>
        /// Loads the control templates and shows the view; its reads and writes go to the function
        /// (the device for the online function, else the DTM's data set).
        /// </summary>
        public virtual void Initialize(int functionID)
        {
            try
            {
                ResourceDictionary templates = Application.LoadComponent(new Uri(ControlTemplatesUri, UriKind.Relative)) as ResourceDictionary;
                if (templates != null)
                {
                    Resources.MergedDictionaries.Add(templates);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("ContainerHost::Initialize: cannot load the control templates", ex);
            }
            Resources["Widget"] = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(DTMWidget)) };

            if (_Application == null || _Application.Device == null)
            {
                _Log.Error("ContainerHost::Initialize: the UI application has no device");
                return;
            }
            _Application.FunctionID = functionID;
            ParameterizeView view = new ParameterizeView(_Application.Device, _Application.Container, _Log);
            ContentView = view;
            Content = view;
            view.Initialize();
        }

        /// <summary>
        /// Coming online, the widget on screen reads the device.
        /// </summary>
        public virtual void OnOnlineStateChanged(bool state)
        {
            ParameterizeView view = ContentView as ParameterizeView;
            if (!state || view == null)
            {
                return;
            }
            if (Dispatcher.CheckAccess())
            {
                view.RefreshActiveWidget();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(view.RefreshActiveWidget));
            }
        }

        /// <summary>
        /// False while the view is to stay open (changes kept by the user).
        /// </summary>
        public virtual bool PrepareToClose()
        {
            ParameterizeView view = ContentView as ParameterizeView;
            return view == null || view.PrepareToClose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDisposable view = ContentView as IDisposable;
                Content = null;
                ContentView = null;
                if (view != null)
                {
                    view.Dispose();
                }
                _Application = null;
            }
        }
    }
}
