using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A text box of a data item, value only.
    /// </summary>
    [Serializable]
    public class TextDefinition : ControlDefinition
    {
    }
}
