namespace SOLRELIO.Common
{
    /// <summary>
    /// A part of a composite string: Length bytes of the register item named by Register, from
    /// its lower byte (Index 0) or its upper byte.
    /// </summary>
    public class ByteItemDefinition : BitItemDefinition
    {
    }
}
