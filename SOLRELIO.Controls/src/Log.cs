using System;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Log of the controls part: the controls write their errors here through NLog, under the
    /// logger name of this assembly, so the host's NLog configuration decides where they go.
    /// </summary>
    internal static class Log
    {
        private static readonly NLog.Logger _Logger = NLog.LogManager.GetLogger("SOLRELIO.Controls");

        /// <summary>
        /// The NLog logger behind this log, handed to the wizard pages that take one.
        /// </summary>
        internal static NLog.Logger Logger
        {
            get { return _Logger; }
        }

        public static void Debug(string message)
        {
            _Logger.Debug(message);
        }

        public static void Error(string message)
        {
            _Logger.Error(message);
        }

        public static void Error(string message, Exception exception)
        {
            _Logger.Error(exception, message);
        }

        public static void ErrorException(string message, Exception exception)
        {
            _Logger.Error(exception, message);
        }
    }
}
