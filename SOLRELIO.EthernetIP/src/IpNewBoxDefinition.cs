/*
 * A control definition whose constructor sets TypeOf to "IpAddressNewBox"; that is all it adds to
 * ControlDefinition.
 */
using System;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class IpNewBoxDefinition : ControlDefinition
    {
        #region Constructor

        public IpNewBoxDefinition()
        {
            TypeOf = "IpAddressNewBox";
        }

        #endregion Constructor
    }
}
