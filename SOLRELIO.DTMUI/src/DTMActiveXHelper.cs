using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// What every DTM's ActiveX control does on Init and PrepareToRelease: the UI application learns
    /// the function the frame opened the control for (functionId of the function call XML), builds
    /// its device and registers the control with the DTM, which then tells it of online state
    /// changes and finished uploads; on release the view is asked to close and the control
    /// unregistered.
    /// </summary>
    public class DTMActiveXHelper : IDisposable
    {
        private readonly string _InvokeID;
        private readonly ILogger _Log;
        private IDTMUIApplication _Application;

        public DTMActiveXHelper(string invokeId, IDTMUIApplication application, ILogger logger)
        {
            _InvokeID = invokeId;
            _Application = application;
            _Log = logger;
        }

        public DTMActiveXHelper(string invokeId, IDTMUIApplication application, NLog.Logger logger)
            : this(invokeId, application, new Logger(logger))
        {
        }

        /// <summary>
        /// False when the function call names no function or the device can't be built.
        /// </summary>
        public bool Init(string functionCall, object activeXControl)
        {
            if (_Application == null)
            {
                _Log.Error("DTMActiveXHelper::Init: no UI application");
                return false;
            }

            int functionId;
            if (!TryGetFunctionId(functionCall, out functionId))
            {
                _Log.Error("DTMActiveXHelper::Init: the function call names no function: " + functionCall);
                return false;
            }
            _Application.FunctionID = functionId;

            if (!_Application.BuildDevice() || _Application.Device == null)
            {
                _Log.Error("DTMActiveXHelper::Init: the UI device of " + _InvokeID + " could not be built");
                return false;
            }
            _Application.RegisterActiveX(activeXControl);
            return true;
        }

        /// <summary>
        /// The functionId attribute of the frame's function call XML.
        /// </summary>
        public static bool TryGetFunctionId(string functionCall, out int functionId)
        {
            functionId = 0;
            if (string.IsNullOrEmpty(functionCall))
            {
                return false;
            }
            try
            {
                XAttribute attribute = XDocument.Parse(functionCall).Root.DescendantsAndSelf().Attributes()
                    .FirstOrDefault(a => a.Name.LocalName == "functionId");
                return attribute != null && int.TryParse(attribute.Value, out functionId);
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the control may go: the view (when there is one) lets its widgets close, and
        /// the control is unregistered from the DTM.
        /// </summary>
        public bool PrepareToRelease(IContainerHost containerHost)
        {
            ContainerHost host = containerHost as ContainerHost;
            if (host != null)
            {
                bool mayClose = host.Dispatcher.CheckAccess() ? host.PrepareToClose() : (bool)host.Dispatcher.Invoke(new Func<bool>(host.PrepareToClose));
                if (!mayClose)
                {
                    return false;
                }
            }
            if (_Application != null)
            {
                _Application.UnRegisterActiveX();
            }
            return true;
        }

        public void Dispose()
        {
            _Application = null;
        }
    }
}
