namespace SOLRELIO.Client
{
    /// <summary>
    /// Gets the response of an asynchronous read.
    /// </summary>
    public delegate void DeviceReadCallback(ReadResponse readResponse);
}
