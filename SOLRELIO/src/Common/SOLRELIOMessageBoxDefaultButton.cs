namespace SOLRELIO.Common
{
    /// <summary>
    /// The button of a SOLRELIO message box that has the focus when it opens: by position
    /// (Button1 is the first button) or by name. The other spellings callers use are aliases.
    /// </summary>
    public enum SOLRELIOMessageBoxDefaultButton
    {
        Default,
        Button1,
        Button2,
        Button3,
        Button4,
        Button_Enterkey,
        OK,
        Yes,
        No,
        SOLRELIOMessageBox_Button1 = Button1,
        Button_2 = Button2,
        Second = Button2,
        DefaultButton3 = Button3,
        DEFAULT_BUTTON3 = Button3
    }
}
