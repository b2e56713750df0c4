using System;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Logging interface passed through the ILogger family of the library.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);

        void Info(string message);

        void Warning(string message);

        void Error(string message);

        void Fatal(string message);

        void Exception(string message, Exception ex);

        void EnterBlockMessage(string message);

        void LeaveBlockMessage(string message);
    }
}
