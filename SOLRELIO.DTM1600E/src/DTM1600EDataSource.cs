using System;
using SOLRELIO.DTM;
using NLog;
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.DTM1600E
{
    /// <summary>
    /// DTM1600EDataSoure class is a basic implementation of ISource, intializes 1600E specific DataSource
    /// </summary>
    public class DTM1600EDataSource : DTMDataSource, IDataSource, IDisposable
    {
        protected IDTMUIApplication _SOLRELIOApplication;
        public DTM1600EDataSource(IDTMUIApplication application, Logger logger)
            : base(application, logger)
        {
            _SOLRELIOApplication = application;
        }

        /// <summary>
        /// Override dispose method for 1600E specific cleanup on DataSource.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Cleanup here

                if (null != _SOLRELIOApplication)
                {
                    // Only the reference is cleared; the application is not disposed here because
                    // the control disposes it.
                    _SOLRELIOApplication = null;
                }

            }

            // Call the Dispose method of base class.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Override method to perform synchornous read on 1600E specific DataSource.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="diagInfo"></param>
        /// <returns></returns>
        protected override StatusCode ReadSync(string context, string request, out string response, out string diagInfo)
        {
            // Bad is the default, so a disposed source fails closed while the out values are still
            // assigned.
            StatusCode status = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (null != _SOLRELIOApplication)
            {
                status = _SOLRELIOApplication.ReadSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTM1600DataSource :: ReadSync : Result is Null");
            }
            return status;
        }
        /// <summary>
        /// Override method to perform sychronous Write on 1600E specific DataSource.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="diagInfo"></param>
        /// <returns></returns>
        protected override StatusCode WriteSync(string context, string request, out string response, out string diagInfo)
        {
            StatusCode status = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;


            if (null != _SOLRELIOApplication)
            {
                status = _SOLRELIOApplication.WriteSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTM1600DataSource :: WriteSync : Result is Null");
            }
            return status;
        }
        /// <summary>
        /// Override method to perform synchornous read for dispatcher table items on 1600E specific DataSource.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="diagInfo"></param>
        /// <returns></returns>
        protected override StatusCode ReadDispatcherSync(string context, string request, out string response, out string diagInfo)
        {
            StatusCode status = StatusCode.Bad;
            response = string.Empty;
            diagInfo = string.Empty;

            if (null != _SOLRELIOApplication)
            {
                status = _SOLRELIOApplication.ReadDispatcherSync(context, request, out response, out diagInfo);
            }
            else
            {
                _Log.Error("DTM1600DataSource :: ReadDispatcherSync : Result is Null");
            }

            return status;
        }
    }
}
