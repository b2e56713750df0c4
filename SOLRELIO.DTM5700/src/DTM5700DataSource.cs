namespace SOLRELIO.DTM5700
{
    using SOLRELIO.Common;
    using SOLRELIO.DTM;
    using SOLRELIO.Util;

    /// <summary>
    /// Represents a HARTDataSource instance.
    /// </summary>
    public class DTM5700DataSource : DTMDataSource
    {
        /// <summary>
        /// Member variable for IApplication.
        /// </summary>
        protected IDTMUIApplication _SOLRELIOApplication;

        /// <summary>
        /// Initializes a new instance of the <see cref="DTM5700DataSource"/> class.        
        /// </summary>
        /// <param name="application">IApplication instance.</param>
        /// <param name="logger">ILogger instance.</param>
        public DTM5700DataSource(IDTMUIApplication application, ILogger logger)
            : base(application, logger)
        {
            // Reads and writes are forwarded to this application; after Dispose it is null and
            // every call returns Bad.
            _SOLRELIOApplication = application;
            _Log = logger;
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped; the application is owned and disposed elsewhere.
            if (disposing && _SOLRELIOApplication != null)
            {
                _SOLRELIOApplication = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Performs a synchronous read of one or more data items.
        /// </summary>
        /// <param name="context">Context of the operation</param>
        /// <param name="request">Request data into the datasource.</param>
        /// <param name="response">response after performing read operation.</param>
        /// <param name="diagInfo">On returning contains diagnostic info if the operation fails.</param>
        /// <returns></returns>
        protected override StatusCode ReadSync(string context, string request, out string response, out string diagInfo)
        {
            // Bad is the default, so a missing application yields Bad with empty response and
            // diagnostics.
            StatusCode returnValue = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;


            if (_SOLRELIOApplication != null)
            {
                // The application returns a numeric code, which is cast directly to StatusCode.
                returnValue = (StatusCode)_SOLRELIOApplication.ReadSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTM5700DataSource :: ReadSync : Result is Null");
            }

            return returnValue;
        }

        /// <summary>
        /// Performs a synchronous write of one or more data items.
        /// </summary>
        /// <param name="context">Context of the operation</param>
        /// <param name="request">Request data into the datasource.</param>
        /// <param name="response">response after performing write operation.</param>
        /// <param name="diagInfo">On returning contains diagnostic info if the operation fails.</param>
        /// <returns></returns>
        protected override StatusCode WriteSync(string context, string request, out string response, out string diagInfo)
        {
            StatusCode returnValue = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (_SOLRELIOApplication != null)
            {
                // Same forwarding and Bad default as ReadSync, applied to writes.
                returnValue = (StatusCode)_SOLRELIOApplication.WriteSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTM5700DataSource :: WriteSync : Result is Null");
            }

            return returnValue;
        }

        /// <summary>
        /// Performs the read dispatcher sync.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="diagInfo">The diag info.</param>
        /// <returns>Status code of Read Dispatcher Sync.</returns>
        protected override StatusCode ReadDispatcherSync(string context, string request, out string response, out string diagInfo)
        {
            // Dispatcher reads follow the same rule: Bad with empty outputs when no application
            // exists.
            StatusCode returnValue = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;
            if (_SOLRELIOApplication != null)
            {
                returnValue = (StatusCode)_SOLRELIOApplication.ReadDispatcherSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTM5700DataSource :: ReadDispatcherSync : Result is Null");
            }

            return returnValue;
        }
    }
}
