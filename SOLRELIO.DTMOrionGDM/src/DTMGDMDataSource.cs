namespace SOLRELIO.DTMOrionGDM
{
    using SOLRELIO.Common;
    using SOLRELIO.DTM;

    /// <summary>
    /// Implementation of IDataSource to provide communication to the devices.
    /// </summary>
    public class DTMGDMDataSource : DTMDataSource
    {
        /// <summary>
        /// DTM UI Application
        /// </summary>
        protected IDTMUIApplication _SOLRELIOApplication;

        /// <summary>
        /// Constructor to initialize the DataSource Implementation.
        /// </summary>
        /// <param name="application">IDTMUIApplication object</param>
        /// <param name="logger">ILogger object</param>
        public DTMGDMDataSource(IDTMUIApplication application, SOLRELIO.Util.ILogger logger)
            : base(application, logger)
        {
            // A separate reference is kept so Dispose can drop it. After disposal every call
            // returns StatusCode.Bad.
            _SOLRELIOApplication = application;
        }

        /// <summary>
        /// Release all the objects.
        /// </summary>
        /// <param name="disposing">A Disposing flag</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_SOLRELIOApplication != null)
                {
                    // Only the reference is dropped here. The application itself is owned and
                    // disposed by the ActiveX control.
                    _SOLRELIOApplication = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the data from the Gateway.
        /// </summary>
        /// <param name="context">Context being requested</param>
        /// <param name="request">Request(s)</param>
        /// <param name="response">Response(s)</param>
        /// <param name="diagInfo">Diagnostic info for the response</param>
        /// <returns>Status code</returns>
        protected override StatusCode ReadSync(string context, string request, out string response, out string diagInfo)
        {
            // Defaults to Bad with empty outputs when there is no application, so callers always
            // receive non-null strings.
            StatusCode status = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (_SOLRELIOApplication != null)
            {
                // Call native code
                status = (StatusCode)_SOLRELIOApplication.ReadSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTMGDMDataSource::ReadSync: SOLRELIOApplication pointer is NULL.");
            }
            return status;
        }

        /// <summary>
        /// This member overrides the base method, to write the data to specific device(s).
        /// </summary>
        /// <param name="context">Context being requested</param>
        /// <param name="request">Request(s)</param>
        /// <param name="response">Response(s)</param>
        /// <param name="diagInfo">Diagnostic info for the response</param>
        /// <returns>Status code</returns>
        protected override StatusCode WriteSync(string context, string request, out string response, out string diagInfo)
        {
            // Same contract as ReadSync: Bad and empty outputs when the application reference has
            // been cleared.
            StatusCode status = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (_SOLRELIOApplication != null)
            {
                // Call native code
                status = (StatusCode)_SOLRELIOApplication.WriteSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTMGDMDataSource::WriteSync: SOLRELIOApplication pointer is NULL.");
            }

            return status;
        }


        /// <summary>
        /// Reads the data from the Gateway.
        /// </summary>
        /// <param name="context">Context being requested</param>
        /// <param name="request">Request(s)</param>
        /// <param name="response">Response(s)</param>
        /// <param name="diagInfo">Diagnostic info for the response</param>
        /// <returns>Status code</returns>
        protected override StatusCode ReadDispatcherSync(string context, string request, out string response, out string diagInfo)
        {
            // The dispatcher variant of the read, with the same Bad default when no application is
            // present.
            StatusCode status = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (_SOLRELIOApplication != null)
            {
                // Call native code
                status = (StatusCode)_SOLRELIOApplication.ReadDispatcherSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTMGDMDataSource::ReadDispatcherSync: SOLRELIOApplication pointer is NULL.");
            }
            return status;
        }
    }
}
