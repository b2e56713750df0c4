/*
 * Carries an operation status as an integer code plus an optional message, device-specific code
 * and classification. Static properties return new instances for common codes, operators compare a
 * StatusCode with a plain UInt32 by code, and an implicit conversion lets any int stand where a
 * StatusCode is expected. Equals stays reference-based, so code comparisons must go through the
 * operators or the Code property.
 */
using System;
using System.Net.Sockets;
using System.Xml.Serialization;


using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A code used to indicate the status of an operation.
    /// </summary>
    public class StatusCode
    {
        #region Private Fields
        
        private int _Code;
        private string _Message;
        /// <summary>
        /// Keeps the device's own error number when Code has been mapped to the general Good value.
        /// </summary>
        private int _SpecErrorCode;
        private string _Classification;
        #endregion
        #region Public Fields
        
        public int Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        /// <summary>
        /// Stores additional information about the error message.
        /// </summary>
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        /// <summary>
        /// Specific device error code (optional).
        /// </summary>
        public int SpecErrorCode
        {
            get { return _SpecErrorCode; }
            set { _SpecErrorCode = value; }
        }
        public string Classification
        {
            get { return _Classification; }
            set { _Classification = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public StatusCode()
        {
             
        }
        /// <summary>
        /// Initializes the object with a only the code.
        /// </summary>
        public StatusCode(int code)
        {
            _Code = code;

        }
        /// <summary>
        /// Initializes the object with the code and the  message.
        /// </summary>
        public StatusCode(int code, string message)
        {
            _Code = code;
            _Message = message;
        }

        /// <summary>
        /// An "Info" classification counts as success: Code becomes StatusCode.Good.Code while
        /// SpecErrorCode keeps the definition's code. For any other classification both fields hold
        /// the same code.
        /// </summary>
        public StatusCode(ErrorDefinition errDefn)
        {
            _Code = ((errDefn.Classification == "Info") ? StatusCode.Good.Code : errDefn.Code);
            _SpecErrorCode = errDefn.Code;
            this.Classification = errDefn.Classification;
            this.Message = errDefn.MessageID;
        }

        #endregion

        #region Overriden Methods
        /// <summary>
        /// Hash and Equals are the object's reference identity, so two instances with the same Code
        /// are not Equal and do not match as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Code and b are both widened to long, so a negative Code never equals any UInt32. A null
        /// StatusCode on the left throws NullReferenceException.
        /// </summary>
        public static bool operator !=(StatusCode a, UInt32 b)
        {
            return a.Code != b;
        }
        public static bool operator ==(StatusCode a, UInt32 b)
        {
            return a.Code == b;
        }
        /// <summary>
        /// Both operands must be non-null.
        /// </summary>
        public static bool operator <(StatusCode a,StatusCode b)
        {
            return (a._Code < b._Code);
        }
        public static bool operator >(StatusCode a, StatusCode b)
        {
            return ( a._Code > b._Code);
        }
        /// <summary>
        /// Null converts to 0. A negative Code wraps around in the default unchecked context, so -1
        /// becomes 4294967295.
        /// </summary>
        public static explicit operator UInt32(StatusCode code)
        {
           return ((object)code == null) ? 0u : (UInt32)code.Code;
        }
        /// <summary>
        /// Lets an int be returned or assigned where a StatusCode is expected, producing a new
        /// instance with only Code set.
        /// </summary>
        public static implicit operator StatusCode(int code)
        {
            StatusCode newCode =new StatusCode(code);
            return newCode;
        }
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        #endregion
        #region Static Methods
       
        /// <summary>
        /// Each call builds a new instance, so changing one result's Message does not affect
        /// another.
        /// </summary>
        public static StatusCode Good 
        {
            get
            {
                return   new StatusCode(StatusCodes.Good);
            }
        }
        public static StatusCode Bad
        {
            get
            {
                return new StatusCode(5100);
            }
            
        }
        public static StatusCode None
        {
            get { return new StatusCode(0); }
        }
        public static StatusCode BadNotSupported
        {
            get { return new StatusCode(5103); }
        }
        public static StatusCode BadUnexpectedError
        {
            get { return new StatusCode(5105); }
        }
        public static StatusCode Bad_NotReadable
        {
            get { return new StatusCode(5107); }
        }
        /// <summary>
        /// Throws NullReferenceException for a null code.
        /// </summary>
        public static bool IsGood(StatusCode code)
        {
            return (code.Code == StatusCodes.Good);
        }

        public static bool IsGood(UInt32 code)
        {
            return (code == StatusCodes.Good);
        }
        /// <summary>
        /// Any Code other than StatusCodes.Good counts as an error.
        /// </summary>
        public static bool IsError(StatusCode code)
        {
            return (code.Code != StatusCodes.Good);
        }

        #endregion
        /// <summary>
        /// Example: code 5100, no specific code and message "x" give "Status : 5100, 0, x " with a
        /// trailing space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Status : {0}, {1}, {2} ", _Code, _SpecErrorCode, _Message);
        }
    }
    
}
