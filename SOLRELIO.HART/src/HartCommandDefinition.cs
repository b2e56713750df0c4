/*
 * Holds one configured HART command's parameter layouts and status codes.
 * HartConfiguration.AddCommandTag fills the four parameter lists from the Request,
 * ExtensionRequest, Reply and ExtensionReply child elements, and fills CommandStatus from the
 * CommandStatus element.
 */
namespace SOLRELIO.HART
{
    using System.Collections.Generic;
    using System.Linq;

    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Util;

    /// <summary>
    /// Class holds all the attributes of the HART command. It is the defintion that holds
    /// all attributes of HART command from Configuration file.
    /// </summary>
    public class HartCommandDefinition : HartDataItemDefinition
    {
        #region Private Variables

        /// <summary>
        /// Each list starts empty and is replaced only when the matching child element exists, so a
        /// command without that element keeps an empty list rather than null.
        /// </summary>
        private HartParameterTagCollection _Request = new HartParameterTagCollection();
        private HartParameterTagCollection _Reply = new HartParameterTagCollection();
        private HartParameterTagCollection _ExtendedRequest = new HartParameterTagCollection();
        private HartParameterTagCollection _ExtendedReply = new HartParameterTagCollection();
        /// <summary>
        /// Keyed by the error definition's Code. A repeated code makes Add throw, which the loader
        /// catches and logs, so the first definition for a code is kept.
        /// </summary>
        private Dictionary<int, SOLRELIO.Common.ErrorDefinition> _CommandStatus = new Dictionary<int, SOLRELIO.Common.ErrorDefinition>();
        #endregion Private Variables

        #region Public Accessors

        public HartParameterTagCollection Request
        {
            get { return _Request; }
            set { _Request = value; }
        }

        /// <summary>
        /// ParameterGroup children are flattened in first, so grouped parameters come before
        /// ungrouped ones here. Reply parameters enter the read lookup only when the command's
        /// Access is anything other than exactly "ReadWrite".
        /// </summary>
        public HartParameterTagCollection Reply
        {
            get { return _Reply; }
            set { _Reply = value; }
        }

        public HartParameterTagCollection ExtendedRequest
        {
            get { return _ExtendedRequest; }
            set { _ExtendedRequest = value; }
        }

        public HartParameterTagCollection ExtendedReply
        {
            get { return _ExtendedReply; }
            set { _ExtendedReply = value; }
        }

        public Dictionary<int, SOLRELIO.Common.ErrorDefinition> CommandStatus
        {
            get { return _CommandStatus; }
            set { _CommandStatus = value; }
        }

        #endregion Public Accessors
    }
}
