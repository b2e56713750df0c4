using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A device response code: its Code, its Classification ("Info" counts as success) and the resource
    /// key of its message.
    /// </summary>
    [Serializable]
    public class ErrorDefinition : ElementDefinition
    {
        #region Constructor

        public ErrorDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("code")]
        public int Code { get; set; }

        [ConfigXMLField("classification")]
        public string Classification { get; set; }

        [ConfigXMLField("messageID")]
        public string MessageID { get; set; }

        #endregion
    }
}
