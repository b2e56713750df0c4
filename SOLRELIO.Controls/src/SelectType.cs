namespace SOLRELIO.Controls
{
    /// <summary>
    /// The control types (TypeOf keys of the control templates) that controls build for their own
    /// child controls.
    /// </summary>
    public enum SelectType
    {
        LineSelect,
        WaveTextControl
    }
}
