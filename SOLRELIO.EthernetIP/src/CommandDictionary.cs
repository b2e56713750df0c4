using System.Collections.Generic;
using SOLRELIO.Core;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Parameter lists of the configured commands, keyed by command name, in configuration order.
    /// </summary>
    public class CommandDictionary : Dictionary<string, List<IParameter>>
    {
    }
}
