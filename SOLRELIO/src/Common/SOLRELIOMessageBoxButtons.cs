namespace SOLRELIO.Common
{
    /// <summary>
    /// The buttons a SOLRELIO message box shows. Ok and OKOnly are other spellings of OK, and
    /// OkCancel of OKCancel, used by callers.
    /// </summary>
    public enum SOLRELIOMessageBoxButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        Generic,
        NO_BUTTON,
        Ok = OK,
        OKOnly = OK,
        OkCancel = OKCancel
    }
}
