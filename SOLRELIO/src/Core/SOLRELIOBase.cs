using System;
using System.ComponentModel;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// Common base for devices, data items and view models: it holds the logger, raises
    /// PropertyChanged for data binding and provides the dispose pattern.
    /// </summary>
    public abstract class SOLRELIOBase : INotifyPropertyChanged, IDisposable
    {
        protected ILogger _Logger;

        protected PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        protected ILogger Logger
        {
            get { return _Logger; }
            set { _Logger = value; }
        }

        protected SOLRELIOBase()
        {
        }

        protected SOLRELIOBase(ILogger logger)
        {
            _Logger = logger;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the PropertyChanged subscribers, so a disposed object no longer holds its
        /// bindings alive.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _PropertyChanged = null;
            }
        }

        #endregion
    }
}
