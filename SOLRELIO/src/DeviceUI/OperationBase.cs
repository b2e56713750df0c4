/*
 * Holds what the device-UI operations here share: the widget controller they act on, a logger, and
 * the device, name and definitions that callers assign after construction. Strings come from the
 * device's resource provider, so Device must be set before ResourceProvider or GetString is used.
 * Dispose drops the held references, and a subclass that declares IDisposable gets this public
 * Dispose as its implementation.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.Localization;

namespace SOLRELIO.DeviceUI
{
    public class OperationBase
    {
        protected IWidgetController _DeviceWidget
        {
            get;
            set;
        }
        /// <summary>
        /// The logger the operation was made with: an ILogger, or the NLog.Logger of an NLog-family operation.
        /// </summary>
        protected dynamic _Log;

        public OperationBase(IWidgetController deviceDataConfiguration, ILogger logger)
        {
            _Log = logger;
            _DeviceWidget = deviceDataConfiguration;
        }

        /// <summary>
        /// Chains to the ILogger constructor with a wrapper, then overwrites _Log with the raw NLog
        /// logger, so _Log ends up holding the NLog.Logger itself.
        /// </summary>
        public OperationBase(IWidgetController deviceDataConfiguration, NLog.Logger logger)
            : this(deviceDataConfiguration, new Util.Logger(logger))
        {
            _Log = logger;
        }
        public IResourceProvider ResourceProvider
        {
            get
            {
                return Device.ResourceProvider;
            }
        }
        public string GetString(string ID)
        {
            return ResourceProvider.GetString(ID);
        }
        public IDevice Device
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public OperationDefinition OperationDefinition
        {
            get;
            set;
        }
        public ControlDefinition ControlDefinition
        {
            get;
            set;
        }
        public ILogger Logger
        {
            // An ILogger is returned as stored. An NLog.Logger is wrapped in a new Util.Logger on
            // every get, so two reads give two different wrapper objects. Null stays null.
            get { return _Log as ILogger ?? (_Log == null ? null : new Util.Logger((NLog.Logger)_Log)); }
            set { _Log = value; }
        }

        /// <summary>
        /// Runs the operation; an operation overrides this or declares its own Execute.
        /// </summary>
        public virtual bool Execute()
        {
            return false;
        }

        public virtual bool DeathByStupidity()
        {
            bool bDied = false;

            return (bDied);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only nulls references; it closes or disposes nothing it held. With the flag false, as
        /// from a finalizer, it does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Device != null)
                {
                    Device = null;
                }

                if (OperationDefinition != null)
                {
                    OperationDefinition = null;
                }

                if (_DeviceWidget != null)
                {
                    _DeviceWidget = null;
                }

                if (ControlDefinition != null)
                {
                    ControlDefinition = null;
                }

            }
        }

        #endregion
    }

}
