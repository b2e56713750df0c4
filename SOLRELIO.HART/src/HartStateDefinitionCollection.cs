using System.Collections.Generic;

namespace SOLRELIO.HART
{
    /// <summary>
    /// The states of a HART state information element (HartStateInfoDefinition).
    /// </summary>
    public class HartStateDefinitionCollection : List<HartStateDefinition>
    {
    }
}
