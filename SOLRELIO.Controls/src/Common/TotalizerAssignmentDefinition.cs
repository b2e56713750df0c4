using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A totalizer or inventory assignment (TotalizerAssignmentControl): the enumerated item that chooses which
    /// totalizer source is shown.
    /// </summary>
    [Serializable]
    public class TotalizerAssignmentDefinition : ControlDefinition
    {
    }
}
