using System;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Localization
{
    /// <summary>
    /// The common base for value formatters. Device and Definition must be set before use, and
    /// Dispose disposes Definition.
    /// </summary>
    public class FormatterBase
    {
        protected ILogger _Log;

        public IDevice Device { get; set; }
        public FormatterDefinition Definition { get; set; }

        public FormatterBase(ILogger logger)
        {
            _Log = logger;
        }

        public virtual void Initialize()
        {

        }

        #region IDisposable Members

        public void Dispose()
        {
            // Call the necessary clean-up method.
            this.Dispose(true);
            // Take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose of the retained resource, if there is one.
            if (disposing)
            {
                if (Definition != null)
                {
                    this.Definition.Dispose();
                }
            }
        }
        #endregion
    }
}
