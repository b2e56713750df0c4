/*
 * Adapts the DTM data-source base to the UI application. Each synchronous read, write and
 * dispatcher read is forwarded to the IDTMUIApplication given at construction, and its integer
 * result is cast to StatusCode. When that reference is null, as it is after Dispose, each call
 * logs an error and returns Bad with empty response and diagnostic strings.
 */
using SOLRELIO.DTM; 
using Util = SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTMOrionELVABEX
{
    public class DTMSGMDataSource : DTMDataSource, SOLRELIO.Network.IDataSource
    {
        /// <summary>
        /// Kept apart from the base because the overrides call ReadSync, WriteSync and
        /// ReadDispatcherSync on it; Dispose clears it.
        /// </summary>
        protected IDTMUIApplication _SOLRELIOApplication;

        #region Constructor & destructor
        public DTMSGMDataSource(IDTMUIApplication application, Util.ILogger logger) : base(application, logger)
        {
            _SOLRELIOApplication = application;
        }
        #endregion
        #region Dispose Pattern

        protected override void Dispose(bool disposing)
        {
            // If disposing equals true, dispose all managed and unmanaged resources.
            if (disposing)
            {
                // Dispose managed resources.

                if (_SOLRELIOApplication != null)
                {
                    // Only the reference is dropped; the application itself is not disposed here,
                    // so whoever created it keeps ownership.
                    _SOLRELIOApplication = null;
                }
            }

            // Call Dispose of the parent class
            base.Dispose(disposing);
        }

        #endregion

        #region Overriden members
        protected override StatusCode ReadSync(string context, string request, out string response, out string diagInfo)
        {
            // These defaults hold when the application is missing: Bad and empty strings, since
            // out parameters must be assigned on every path.
            StatusCode result = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;
            if (_SOLRELIOApplication != null)
                result = (StatusCode)_SOLRELIOApplication.ReadSync(context, request, out response, out diagInfo);
            else
                _Log.Error("DTMSGMDataSource::ReadSync: SOLRELIOApplication pointer is NULL.");
            return result;
        }

        protected override StatusCode WriteSync(string context, string request, out string response, out string diagInfo)
        {
            StatusCode result = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;
            if (_SOLRELIOApplication != null)
            {
                result = (StatusCode)_SOLRELIOApplication.WriteSync(context, request, out response, out diagInfo);
            }
            else
                _Log.Error("DTMSGMDataSource::WriteSync: SOLRELIOApplication pointer is NULL.");
            return result;
        }

        /// <summary>
        /// Same forwarding pattern as ReadSync, routed to the application's dispatcher read.
        /// </summary>
        protected override StatusCode ReadDispatcherSync(string context, string request, out string response, out string diagInfo)
        {
            StatusCode result = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;
            if (_SOLRELIOApplication != null)
            {
                result = (StatusCode)_SOLRELIOApplication.ReadDispatcherSync(context, request, out response, out diagInfo);
            }
            else
                _Log.Error("DTMSGMDataSource::ReadDispatcherSync: SOLRELIOApplication pointer is NULL.");
            return result;
        }

        #endregion
    }
}
