/*
 * A control definition whose constructor sets TypeOf to "IpAddressBox"; it adds nothing else.
 */
using System;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class IpBoxDefinition : ControlDefinition
    {
        #region Constructor

        public IpBoxDefinition()
        {
            TypeOf = "IpAddressBox";
        }

        #endregion Constructor

    }
}
