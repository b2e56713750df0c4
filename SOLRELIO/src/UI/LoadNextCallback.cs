namespace SOLRELIO.UI
{
    /// <summary>
    /// Called by a method page when the move to the next page may go on.
    /// </summary>
    public delegate void LoadNextCallback();
}
