using System;

using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// A command read from the command section: its name, the command class its value names, and
    /// its child elements (Request, Reply, params).
    /// </summary>
    [Serializable]
    public class CommandDefinition : ElementDefinition
    {
    }
}
