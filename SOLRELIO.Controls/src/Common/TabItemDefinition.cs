using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A tab: a "Header" and a "Body" element, each holding one control.
    /// </summary>
    [Serializable]
    public class TabItemDefinition : ControlDefinition
    {
    }
}
