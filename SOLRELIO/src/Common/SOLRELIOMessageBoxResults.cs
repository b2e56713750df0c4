namespace SOLRELIO.Common
{
    /// <summary>
    /// The button the user closed a SOLRELIO message box with. MB_OK is another spelling of OK.
    /// </summary>
    public enum SOLRELIOMessageBoxResults
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        MB_OK = OK
    }
}
