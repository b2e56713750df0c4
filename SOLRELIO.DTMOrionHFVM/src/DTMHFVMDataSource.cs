using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrionHFVM
{
    /// <summary>
    /// DataSource is an internal class to support parameter Read/Write/Dispatercher
    /// </summary>
    public class DTMHFVMDataSource : DTMDataSource, IDataSource
    {
        #region Private Data Members
        /// <summary>
        /// SOLRELIO Application Object
        /// </summary>
        protected IDTMUIApplication _SOLRELIOApplication;
        #endregion // Private Data Members

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DTMHFVMDataSource"/> class.
        /// </summary>
        /// <param name="application">The solrelio application object.</param>
        /// <param name="logger">The logger.</param>
        public DTMHFVMDataSource(IDTMUIApplication application, ILogger logger)
            : base(application, logger)
        {
            // Kept separately so the sync calls can delegate without depending on how the base
            // stores the application.
            _SOLRELIOApplication = application;
        }

        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Performs synchronous read operation to read the parameters from the device
        /// </summary>
        /// <param name="context">Context of the request, this will be the SOLRELIOPaarameter id</param>
        /// <param name="request">Request object of type Request</param>
        /// <param name="response">The response recieved, this contains response/ exception code or error based on the result of the request sent</param>
        /// <param name="diagInfo">The diagnostic information that can be shown to the user</param>
        /// <returns>Returns StatusCode.SUCCESS on success, on any communication failure returns StatusCode.BAD, for any device errors returns StatusCode.UNCERTAIN</returns>
        protected override StatusCode ReadSync(string context, string request, out string response, out string diagInfo)
        {
            // Defaults to Bad with empty outputs. When no application is attached the caller gets
            // Bad instead of an exception, and the out values are always set.
            StatusCode result = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (_SOLRELIOApplication != null)
            {
                // Delegate this function to the HartDeviceDTMApplication
                result = (StatusCode)_SOLRELIOApplication.ReadSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTMHFVMDataSource::ReadSync: SOLRELIOApplication pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Performs synchronous write operation to write the parameters to the device
        /// </summary>
        /// <param name="context">Context of the request, this will be the SOLRELIOPaarameter id</param>
        /// <param name="request">Request object of type Request</param>
        /// <param name="response">The response recieved, this contains response/ exception code or error based on the result of the request sent</param>
        /// <param name="diagInfo">The diagnostic information that can be shown to the user</param>
        /// <returns>Returns StatusCode.SUCCESS on success, on any communication failure returns StatusCode.BAD, for any device errors returns StatusCode.UNCERTAIN</returns>
        protected override StatusCode WriteSync(string context, string request, out string response, out string diagInfo)
        {
            // Same contract as ReadSync: Bad and empty outputs when no application is attached.
            StatusCode result = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;
            if (_SOLRELIOApplication != null)
            {
                // Delegate this function to the HartDeviceDTMApplication
                result = (StatusCode)_SOLRELIOApplication.WriteSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTMHFVMDataSource::WriteSync: SOLRELIOApplication pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Performs synchronous read operation to read the parameters from the device irrespective of the IsDownEnabled  flag
        /// </summary>
        /// <param name="context">Context of the request, this will be the SOLRELIOPaarameter id</param>
        /// <param name="request">Request object of type Request</param>
        /// <param name="response">The response recieved, this contains response/ exception code or error based on the result of the request sent</param>
        /// <param name="diagInfo">The diagnostic information that can be shown to the user</param>
        /// <returns>Returns StatusCode.SUCCESS on success, on any communication failure returns StatusCode.BAD, for any device errors returns StatusCode.UNCERTAIN</returns>
        protected override StatusCode ReadDispatcherSync(string context, string request, out string response, out string diagInfo)
        {
            // Same contract as ReadSync: Bad and empty outputs when no application is attached.
            StatusCode result = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (_SOLRELIOApplication != null)
            {
                // Delegate this function to the HartDeviceDTMApplication
                result = (StatusCode)_SOLRELIOApplication.ReadDispatcherSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTMHFVMDataSource::ReadDispatcherSync: SOLRELIOApplication pointer is NULL.");
            }
            return result;
        }

        /// <summary>
        /// Performs dispose
        /// </summary>
        /// <param name="disposing">disposing flag</param>
        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped here. The application is owned and disposed elsewhere,
            // by the ActiveX control.
            if (disposing)
            {
                //Dispose managed resources
                if (_SOLRELIOApplication != null)
                {
                    _SOLRELIOApplication = null;
                }
            }
            //Dispose base data source
            base.Dispose(disposing);
        }
        #endregion // Protected Methods
    }
}
