using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrionHFVM
{
    /// <summary>
    /// Adapter to bridge between DtmLogger of DTMHartBase and the ILogger interface in Core
    /// </summary>
	public class DTMHFVMLogger : ILogger
    {
		/// <summary>
		/// Every log call is forwarded to this DTM. It must not be null, because no method checks
		/// it.
		/// </summary>
		private IHFVMDeviceDtm _DtmBO;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dtmBO">DeviceDTM business object</param>
		public DTMHFVMLogger(IHFVMDeviceDtm dtmBO)
		{
			_DtmBO = dtmBO;
		}

		/// <summary>
		/// ILogger method  
		/// Pass Debug message to the Logger
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void Debug(string message)
		{
			_DtmBO.Log("Debug", message);
		}

		/// <summary>
		/// ILogger method  
		/// Pass Info message to the Logger
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void Info(string message)
		{
			_DtmBO.Log("Info", message);
		}

		/// <summary>
		/// ILogger method  
		/// Pass Warning message to the Logger
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void Warning(string message)
		{
			_DtmBO.Log("Warning", message);
		}

		/// <summary>
		/// ILogger method  
		/// Pass Error message to the Logger
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void Error(string message)
		{
			_DtmBO.Log("Error", message);
		}

		/// <summary>
		/// ILogger method  
		/// Pass Fatal message to the Logger
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void Fatal(string message)
		{
			_DtmBO.Log("Fatal", message);
		}

		/// <summary>
		/// ILogger method  
		/// Log Exception
		/// </summary>
		/// <param name="message">message to be logged</param>
		/// <param name="ex">exception</param>
		public void Exception(string message, Exception ex)
		{
			// Exceptions are logged at Error level, with the exception's string form appended
			// directly to the message.
			_DtmBO.Log("Error", message + ex);
		}

		/// <summary>
		/// ILogger method  
		/// Entering block message
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void EnterBlockMessage(string message)
		{
			// Block enter and leave messages are passed on with their own level names, so the DTM
			// decides how to record them.
			_DtmBO.Log("EnterBlock", message);
		}

		/// <summary>
		/// ILogger method  
		/// Leaving block message
		/// </summary>
		/// <param name="message">message to be logged</param>
		public void LeaveBlockMessage(string message)
		{
			_DtmBO.Log("LeaveBlock", message);
		}
    }
}
