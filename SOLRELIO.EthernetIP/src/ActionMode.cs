namespace SOLRELIO.EthernetIP
{

    /// <summary>
    /// Describes the action of a command
    /// </summary>
    public enum ActionMode
    {
        /// <summary>
        /// Passed to Pack to pick the frame layout for the action.
        /// </summary>
        Read,
        Write
    }
}
