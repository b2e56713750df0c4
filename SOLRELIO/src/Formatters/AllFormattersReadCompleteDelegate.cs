namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Raised by the formatter manager once every formatter is initialized.
    /// </summary>
    public delegate void AllFormattersReadCompleteDelegate();
}
