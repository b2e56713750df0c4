using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A date picker of a date data item, value only.
    /// </summary>
    [Serializable]
    public class DateDefinition : ControlDefinition
    {
    }
}
