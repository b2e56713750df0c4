namespace SOLRELIO.Client
{
    /// <summary>
    /// Gets the response of an asynchronous write.
    /// </summary>
    public delegate void DeviceWriteCallback(WriteResponse writeResponse);
}
