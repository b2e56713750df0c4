namespace SOLRELIO.Controls
{
    #region ControlStyle
    /// <summary>
    /// Defines the style for controls displayed in user control method pages.
    /// </summary>
    public enum ControlStyle
    {
        /// <summary>
        /// Selects how a bound control presents its value.
        /// </summary>
        Wave,
        Line,
        TextUnit,
        Plain,
        TextOnly,
        Standard
    }
    #endregion
}
