namespace SOLRELIO.Common
{
    /// <summary>
    /// Whether items are grouped by their read or their write command.
    /// </summary>
    public enum CommandType
    {
        Read,
        Write
    }
}
