/*
 * An ElementDefinition subtype with no members of its own; it differs from ElementDefinition only
 * by type.
 */
using System;

using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class RequestDefinition : ElementDefinition
    {
        #region Public Methods


        #endregion Public Methods
    }
}
