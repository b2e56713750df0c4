namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Raised by a formatter once it has read what it needs from the device.
    /// </summary>
    public delegate void FormatterInitializedDelegate();
}
