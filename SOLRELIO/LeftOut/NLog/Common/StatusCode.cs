namespace SOLRELIO.Common
{
    using System;

    /// <summary>
    /// OPC StatusCode Information
    /// </summary>
    public class StatusCode
    {
        #region --- Fields ---
        /// <summary>
        /// Represents the StatusCode as integer
        /// </summary>
        private int _Code;
        /// <summary>
        /// Display Property for the status code.
        /// </summary>
        private string _Message;
        /// <summary>
        /// Error specification for the status code in Terms Fieldbus Foundation.
        /// </summary>
        private int _SpecErrorCode;
        /// <summary>
        /// Sub Class information for the given code.
        /// </summary>
        private string _Classification;
        #endregion

        #region --- Properties ---
        /// <summary>
        /// Gets or sets the Status Code as Integer.
        /// </summary>
        /// <value>Status Code Integer</value>
        public int Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        /// <summary>
        /// Gets or sets the Status Message as String.
        /// </summary>
        /// <value>Status Code Message</value>
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        /// <summary>
        /// Gets or sets the Specification error code.
        /// </summary>
        /// <value>Specification Error Code from the Manual.</value>
        public int SpecErrorCode
        {
            get { return _SpecErrorCode; }
            set { _SpecErrorCode = value; }
        }
        /// <summary>
        /// Gets or sets the Status Code Classification.
        /// </summary>
        /// <value>Status Code Classification</value>
        public string Classification
        {
            get { return _Classification; }
            set { _Classification = value; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusCode"/> class.
        /// </summary>
        public StatusCode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusCode"/> class.
        /// </summary>
        public StatusCode(int code)
        {
            this._Code = code;
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="StatusCode"/> to <see cref="System.UInt32"/>.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator UInt32(StatusCode code)
        {
            // A null code maps to 0, and negative codes keep their bit pattern, so -1 becomes
            // 4294967295.
            return code == null ? 0u : unchecked((uint)code.Code);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.Int32"/> to <see cref="StatusCode"/>.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator StatusCode(int code)
        {
            // Lets plain integers be passed or returned where a StatusCode is expected; each
            // conversion allocates a new object.
            StatusCode statusCode = new StatusCode(code);
            return statusCode;
        }

        /// <summary>
        /// Good and Bad return a new instance on each access, so compare by Code or through IsGood
        /// and IsError, never by reference.
        /// </summary>
        public static StatusCode Good
        {
            get { return new StatusCode(0); }
        }

        public static StatusCode Bad
        {
            get { return new StatusCode(5100); }
        }

        /// <summary>
        /// Any nonzero code is an error, and a null argument throws NullReferenceException in both
        /// checks.
        /// </summary>
        public static bool IsGood(StatusCode code)
        {
            return code.Code == 0;
        }
        public static bool IsError(StatusCode code)
        {
            return code.Code != 0;
        }
    }
}
