using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A label control built in code over a variable (its name), e.g. the unit picker of a special viscosity
    /// unit, which writes the selection at once when AutoWrite is set.
    /// </summary>
    [Serializable]
    public class LabelDefinition : ControlDefinition
    {
    }
}
