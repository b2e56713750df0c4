using System.Collections.Generic;
using SOLRELIO.Core;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Parameters a command unpacks from its reply, in configuration order.
    /// </summary>
    public class ResponseParameterCollection : List<IParameter>
    {
    }
}
