/*
 * An ElementDefinition subtype with no members of its own; ExecuteCommand looks these up by device
 * status code and uses their Label as the message.
 */
using System;

using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class StatusCodeDefinition : ElementDefinition
    {
        #region Public Methods

        #endregion Public Methods
    }
}
