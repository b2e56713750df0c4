namespace SOLRELIO.Modbus
{
    using System;
    using SOLRELIO.Common;

    /// <summary>
    /// Exception class indicating configuration exception
    /// </summary>
    public class ConfigurationException : Exception
    {

        /// <summary>
        /// Diagnostic Info
        /// </summary>
        protected DiagnosticInfo _DiagnosticInfo;

        /// <summary>
        /// exposes the diagnostic information for the data source.
        /// </summary>
        public DiagnosticInfo DiagnosticInfo
        {
            get { return _DiagnosticInfo; }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ConfigurationException()
            : this(5100, "")
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="statusCode"></param>
        public ConfigurationException(StatusCode statusCode)
            : this(statusCode.Code, "")
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="message"></param>
        public ConfigurationException(String message)
            : this(5100, message)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="message"></param>
        public ConfigurationException(int statusCode, String message)
            : base(message)
        {
            _StatusCode = (StatusCode)statusCode;
            _DiagnosticInfo = new DiagnosticInfo(statusCode);
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public ConfigurationException(String message, Exception innerException)
            : this((StatusCode)5100, message, innerException)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public ConfigurationException(StatusCode statusCode, String message, Exception innerException)
            : base(message, innerException)
        {
            _StatusCode = statusCode;
            // The diagnostic info is always 5100 here, even when statusCode differs.
            _DiagnosticInfo = new DiagnosticInfo(5100);
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="info"></param>
        public ConfigurationException( int statusCode, DiagnosticInfo info)
            : this((StatusCode)statusCode, "", info)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="message"></param>
        /// <param name="info"></param>
        public ConfigurationException(StatusCode statusCode, String message, DiagnosticInfo info)
            : base(message)
        {
            _StatusCode = statusCode;
            _DiagnosticInfo = info;
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="info"></param>
        public ConfigurationException(DiagnosticInfo info)
        {
            _DiagnosticInfo = info;
            // info must not be null, or this constructor throws.
            _StatusCode = (StatusCode)_DiagnosticInfo.StatusCode.Code;
        }

        /// <summary>
        /// The 5100 default applies until a constructor assigns its own status.
        /// </summary>
        protected StatusCode _StatusCode = (StatusCode)5100;

        public StatusCode StatusCode
        {
            get { return _StatusCode; }
        }
        
    }
}
