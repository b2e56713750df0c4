using SOLRELIO.Util;

namespace SOLRELIO.DTMOrionGDM
{
    /// <summary>
    /// Facilitates the logging to DTM Engine, Application specific for GDM.
    /// </summary>
    public class DTMGDMLogger : ILogger
    {
        /// <summary>
        /// Reference variable to the Product Dtm Object
        /// </summary>        
        private IGDMDeviceDtm _DtmBO;

        /// <summary>
        /// Initialize logger object by referring with DtmBO object.
        /// </summary>
        /// <param name="dtmBO">Reference of IGDMDtmBO object</param>
        public DTMGDMLogger(IGDMDeviceDtm dtmBO)
        {
            // Every method dereferences _DtmBO without a check, so a null DTM object makes each
            // log call throw.
            this._DtmBO = dtmBO;
        }

        #region ILogger Members

        /// <summary>
        /// File logger.
        /// </summary>
        /// <param name="message">Message</param>
        public void Debug(string message)
        {
            this._DtmBO.Log("Debug", message);
        }

        /// <summary>
        /// File logger.
        /// </summary>
        /// <param name="message">Message</param>
        public void Info(string message)
        {
            this._DtmBO.Log("Info", message);
        }

        /// <summary>
        /// File logger.
        /// </summary>
        /// <param name="message">Message</param>
        public void Warning(string message)
        {
            this._DtmBO.Log("Warning", message);
        }

        /// <summary>
        /// File logger.
        /// </summary>
        /// <param name="message">Message</param>
        public void Error(string message)
        {
            this._DtmBO.Log("Error", message);
        }

        /// <summary>
        /// File logger.
        /// </summary>
        /// <param name="message">Message</param>
        public void Fatal(string message)
        {
            this._DtmBO.Log("Fatal", message);
        }

        /// <summary>
        /// File logger.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public void Exception(string message, System.Exception ex)
        {
            // The exception is appended through its ToString, with no separator after the message
            // text.
            this._DtmBO.Log("Error", message + ex);
        }

        /// <summary>
        /// The embedded Enter Block message.
        /// </summary>
        /// <param name="message">Message</param>
        public void EnterBlockMessage(string message)
        {
            // Block markers go out as their own log levels, "EnterBlock" and "LeaveBlock", so the
            // frame can pair entry and exit messages.
            this._DtmBO.Log("EnterBlock", message);
        }

        /// <summary>
        /// The embedded Leave Block message.
        /// </summary>
        /// <param name="message">Message</param>
        public void LeaveBlockMessage(string message)
        {
            this._DtmBO.Log("LeaveBlock", message);
        }
        #endregion ILogger Members
    }
}
