namespace SOLRELIO.UI
{
    /// <summary>
    /// Called by a method page when the cancel may go on.
    /// </summary>
    public delegate void LoadCancelCallback();
}
