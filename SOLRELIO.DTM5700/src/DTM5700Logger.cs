namespace SOLRELIO.DTM5700
{
    using System;
    using SOLRELIO.Util;

    /// <summary>
    /// Represents the Logger implementation for the 5700 DTM.
    /// </summary>
    public class DTM5700Logger : ILogger
    {
        /// <summary>
        /// Holds the reference to the DTM.
        /// </summary>
        private I5700DeviceDtm _DtmBO;

        /// <summary>
        /// Initializes a new instance of the <see cref="DTM5700Logger"/> class.
        /// </summary>
        /// <param name="dtmBO">DTM instance.</param>
        public DTM5700Logger(I5700DeviceDtm dtmBO)
        {
            // The DTM must not be null; every log call goes straight to it without a check.
            this._DtmBO = dtmBO;       
        }

        #region ILogger Members

        /// <summary>
        /// Debugs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Debug(string message)
        {
            _DtmBO.Log("Debug", message);
        }

        /// <summary>
        /// Logs in Info.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Info(string message)
        {
            _DtmBO.Log("Info", message);
        }

        /// <summary>
        /// Logs In warning.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Warning(string message)
        {
            _DtmBO.Log("Warning", message);
        }

        /// <summary>
        /// Logs in Error.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Error(string message)
        {
            _DtmBO.Log("Error", message);
        }

        /// <summary>
        /// Logs In Fatal.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Fatal(string message)
        {
            _DtmBO.Log("Fatal", message);
        }

        /// <summary>
        /// Logs In Exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception.</param>
        public void Exception(string message, Exception ex)
        {
            // Exceptions are logged at level "Error", with the exception's ToString appended
            // directly to the message.
            _DtmBO.Log("Error", message + ex);
        }

        /// <summary>
        /// Enter into Block.
        /// </summary>
        /// <param name="message">The message.</param>
        public void EnterBlockMessage(string message)
        {
            _DtmBO.Log("EnterBlock", message);
        }

        /// <summary>
        /// Leaving the Block.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LeaveBlockMessage(string message)
        {
            _DtmBO.Log("LeaveBlock", message);
        }

        #endregion
    }
}
