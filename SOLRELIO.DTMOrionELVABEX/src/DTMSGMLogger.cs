/*
 * Implements ILogger by routing every message to the ISGMDeviceDtm passed in, tagging each message
 * with a level string such as Debug, Warning or EnterBlock.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrionELVABEX
{
    /// <summary>
    /// Internal logger implementation for the DTM standalone use.
    /// </summary>
    public class DTMSGMLogger : ILogger
    {
        private ISGMDeviceDtm _DtmBO = null;

        #region Constructor and destructors

        /// <summary>
        /// dtmBO is stored without a null check, so every logging call needs it to be set.
        /// </summary>
        public DTMSGMLogger(ISGMDeviceDtm dtmBO)
        {
            _DtmBO = dtmBO;
        }

        #endregion

        #region Overridden methods
        public void Debug(string message)
        {
            _DtmBO.Log("Debug", message);
        }

        public void Info(string message)
        {
            _DtmBO.Log("Info", message);
        }

        public void Warning(string message)
        {
            _DtmBO.Log("Warning", message);
        }

        public void Error(string message)
        {
            _DtmBO.Log("Error", message);
        }

        public void Fatal(string message)
        {
            _DtmBO.Log("Fatal", message);
        }

        public void Exception(string message, Exception ex)
        {
            // Exceptions share the Error tag; string concatenation appends ex's ToString text, or
            // nothing when ex is null.
            _DtmBO.Log("Error", message + ex);
        }

        public void EnterBlockMessage(string message)
        {
            _DtmBO.Log("EnterBlock", message);
        }

        public void LeaveBlockMessage(string message)
        {
            _DtmBO.Log("LeaveBlock", message);
        }
        #endregion
    }
}
