namespace SOLRELIO.UI
{
    /// <summary>
    /// The state of a SOLRELIOTask.
    /// </summary>
    public enum SOLRELIOTaskStatus
    {
        Unknown,
        NotExist,
        Pending,
        InProgress,
        Paused,
        Stoped,
        Aborted
    }
}
