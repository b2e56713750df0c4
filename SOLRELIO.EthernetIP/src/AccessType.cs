namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Access named in configuration: "Read", "Write" or "ReadWrite".
    /// </summary>
    public enum AccessType
    {
        Read,
        Write,
        ReadWrite
    }
}
