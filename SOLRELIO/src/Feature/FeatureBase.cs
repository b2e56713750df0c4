/*
 * Base for a device feature: it keeps the feature's name, optional value, device and logger, and
 * raises FeatureChanged when a subclass reports a read or a change. InitializeFeature calls the
 * virtual Read, which does nothing here, and IsFeatureEnabled answers false unless overridden.
 * Close only drops the device; Dispose also clears and drops the current feature set.
 */
using System;
using SOLRELIO.Data;
using SOLRELIO.Network;
using System.Collections.Generic;
using SOLRELIO.Util;

namespace SOLRELIO.Feature
{
    public abstract class FeatureBase : IFeature
    {
        #region Members
        protected bool _IsInitialized;
        protected string _FeatureName = string.Empty;
        protected List<string> _CurrentFeatureSet = new List<string>();
        protected ILogger _Log;
        protected IDevice _Device;
        protected string _Value;
        /// <summary>
        /// Backing delegate for the FeatureChanged event, whose add and remove accessors combine
        /// handlers into it; it is null while no handler is attached.
        /// </summary>
        FeatureChangedDelegate _FeatureChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Reads the feature from the device; features that only override Read are initialized by it.
        /// </summary>
        public virtual void InitializeFeature()
        {
            Read();
        }

        public virtual void Read()
        {
        }

        public virtual bool IsFeatureEnabled(string name)
        {
            return false;
        }

        protected string _Name
        {
            get { return _FeatureName; }
            set { _FeatureName = value; }
        }

        /// <summary>
        /// Nothing here sets it, so it stays false until a subclass or caller does.
        /// </summary>
        public bool IsInitialized
        {
            get { return _IsInitialized; }
            set { _IsInitialized = value; }
        }
        #endregion

        public event FeatureChangedDelegate FeatureChanged
        {
            add
            {
                _FeatureChanged += value;
            }
            remove
            {
                _FeatureChanged -= value;
            }
        }


        #region Constructors
        public FeatureBase(string name, string value, IDevice device, ILogger logger)
        {
            _Log = logger;
            _Value = value;
            _Device = device;
            _FeatureName = name;
        }

        public FeatureBase(string name, IDevice device, ILogger logger)
            : this(name, null, device, logger)
        {
        }

        /// <summary>
        /// This has the same shape as the name-and-device constructor, but here the string becomes
        /// the value and the name stays null. The logger's type, ILogger or NLog.Logger, decides
        /// which constructor a call binds to.
        /// </summary>
        public FeatureBase(string value, IDevice device, NLog.Logger logger)
            : this(null, value, device, new Logger(logger))
        {
        }
        #endregion

        #region Public Methods
        public virtual void Close()
        {
            _Device = null;
        }
        #endregion


        #region Protected Methods
        /// <summary>
        /// A feature read from the device tells its listeners, as a change does.
        /// </summary>
        protected void OnFeatureInitialized(string featureName)
        {
            OnFeatureChanged(featureName);
        }

        protected void OnFeatureChanged(string featureName)
        {
            OnFeatureChanged(new FeatureChangedEventArgs(featureName));

        }
        protected void OnFeatureChanged(FeatureChangedEventArgs args)
        {
            // The null check skips raising when no handler is attached, so reporting a change with
            // no listeners does nothing.
            if (_FeatureChanged != null)
            {
                _FeatureChanged(this, args);
            }
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Afterwards _CurrentFeatureSet is null, so a subclass that touches it after Dispose
        /// throws NullReferenceException.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_Device != null)
                {
                    _Device = null;
                }

                if (_CurrentFeatureSet != null)
                {
                    _CurrentFeatureSet.Clear();
                    _CurrentFeatureSet = null;
                }
            }
        }
        #endregion
    }
}
