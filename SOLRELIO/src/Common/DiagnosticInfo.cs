using System;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Miscellaneous diagnostic information associated with a result code.
    /// </summary>
    public class DiagnosticInfo : IFormattable
    {
        #region Private Fields
        /// <summary>
        /// Plain backing field for Data; no validation is applied on set.
        /// </summary>
        private object _Data;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public DiagnosticInfo()
        {
            // Every instance gets a fresh GUID, so two instances with the same fields never share
            // a UID.
            UID = Guid.NewGuid();
            this.StatusCode = Common.StatusCode.Good;
        }

        /// <summary>
        /// Constructor which takes NameSpace Uri and SymbolicId of the Application Specific StatusCode to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="nameSpaceUri"></param>
        /// <param name="symbolicId"></param>
        public DiagnosticInfo(StatusCode statusCode, int nameSpaceUri, int symbolicId)
        {
            this.StatusCode = statusCode;
            this.NamespaceUri = nameSpaceUri;
            this.SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor which takes NameSpace Uri ,SymbolicId and AdditionSpecifiedInfo of the Application Specific StatusCode to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="nameSpaceUri"></param>
        /// <param name="symbolicId"></param>
        /// <param name="addtionalInfo"></param>
        public DiagnosticInfo(StatusCode statusCode, int nameSpaceUri, int symbolicId, string addtionalInfo)
        {
            this.AdditionalInfo = addtionalInfo;
            this.StatusCode = statusCode;
            this.NamespaceUri = nameSpaceUri;
            this.SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor which takes NameSpace Uri and SymbolicId of the Application Specific StatusCode to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="nameSpaceUri"></param>
        /// <param name="symbolicId"></param>
        public DiagnosticInfo(int statusCode, int nameSpaceUri, int symbolicId)
        {
            this.StatusCode = new StatusCode(statusCode);
            this.NamespaceUri = nameSpaceUri;
            this.SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor which takes NameSpace Uri ,SymbolicId and AdditionSpecifiedInfo of the Application Specific StatusCode to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="nameSpaceUri"></param>
        /// <param name="symbolicId"></param>
        /// <param name="addtionalInfo"></param>
        public DiagnosticInfo(int statusCode, int nameSpaceUri, int symbolicId, string addtionalInfo)
        {
            this.StatusCode = new StatusCode(statusCode);
            this.NamespaceUri = nameSpaceUri;
            this.SymbolicId = symbolicId;
            this.AdditionalInfo = addtionalInfo;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor Which takes a StatusCode to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        public DiagnosticInfo(StatusCode statusCode)
        {
            this.StatusCode = statusCode;
            // Only error codes get a generated description; non-error codes leave AdditionalInfo
            // null. The parts are joined with no separators between labels and values.
            if (Common.StatusCode.IsError(statusCode))
            {
                AdditionalInfo = "AppErrorCode : " + statusCode.Code.ToString() + "Classification : " + statusCode.Classification +
                                 "Message" + statusCode.Message + "SpecErrorCode" + statusCode.SpecErrorCode.ToString();
            }
            UID = Guid.NewGuid();
        }


        /// <summary>
        /// Constructor which takes a integer representing the StatusCode to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        public DiagnosticInfo(int statusCode)
        {
            this.StatusCode = new StatusCode(statusCode);
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor which takes a statusCode and AdditionalInfo  to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="additionalInfo"></param>
        public DiagnosticInfo(StatusCode statusCode, string additionalInfo)
        {
            this.StatusCode = statusCode;
            this.AdditionalInfo = additionalInfo;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor which takes a integer and additionalInfo  to create an instance
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="additionalInfo"></param>
        public DiagnosticInfo(int statusCode, string additionalInfo)
        {
            this.StatusCode = new StatusCode(statusCode);
            this.AdditionalInfo = additionalInfo;
            UID = Guid.NewGuid();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds the unique Id of the instance
        /// </summary>
        Guid UID
        {
            get;
            set;
        }
        /// <summary>
        /// A qualified name string that is passed to an Asset Management DIS serviceto obtain the
        /// Property value for the component.
        /// </summary>
        public string PropertyString { get; set; }

        /// <summary>
        /// Descriptive information that applies to a known StatusCode.
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// The requested diagnostic information that could not be returned due to the limits on the size of the DiagnosticInfo structure.
        /// </summary>
        public DiagnosticInfo InnerDiagnosticInfo { get; set; }
        /// <summary>
        /// <see cref="SOLRELIO.Common.StatusCode">StatusCode</see> to be represented by this Diagnostic info instance
        /// </summary>
        public StatusCode StatusCode
        {
            get;
            set ;
        }
        /// <summary>
        /// A qualified name for a namespace string  that is passed to an Asset Management service to
        /// obtain the Namespace portion of a qualified name string. The NamespaceUri must be in the
        /// Server's NamespaceUri table.
        /// </summary>
        public int NamespaceUri { get; set; }

        /// <summary>
        /// The SymbolicId is a qualified name string  that is passed to an Asset Management service
        /// to obtain the symbolic string portion of a qualified name string.
        /// </summary>
        public int SymbolicId { get; set; }

        /// <summary>
        /// An index into the string table that identifies the human readable text for the
        /// localized text. This value cannot have a null string value. A localized text
        /// of “Bad” should only return an error code of BadStatusCode and a
        /// SymbolicID of StatusCode/StatusCode/Bad.
        /// </summary>
        public int LocalizedText { get; set; }

        /// <summary>
        /// returns the diagnostic data associated with the StatusCode
        /// </summary>
        public Object Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }

        /// <summary>
        /// Set the error description property for error details
        /// </summary>
        public string ErrorInfo
        {
            get ;
            set ;
        }
        #endregion 

        #region IFormatProvider Members
        /// <summary>
        /// Return a formatted string that represents this diagnostic info instance
        /// </summary>
        /// <param name="format"></param>
        /// <param name="formatProvider"></param>
        /// <returns></returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            Guard.StringNotNullOrEmpty(format, "format");

            // Formats as "info:inner", where the inner part is formatted with the same format.
            return string.Format("{0}:{1}", AdditionalInfo, InnerDiagnosticInfo?.ToString(format, formatProvider));
        }

        #endregion
    }

}
