namespace SOLRELIO.OrionGDMBL 
{
    /// <summary>
    /// Menu button ids; each value must stay unique and match the id the menu sends for that
    /// button.
    /// </summary>
    class DTMFunctionConstants
    {
        /// <summary>
        /// About menu button id
        /// </summary>
        public const int ABOUT = 1;
        /// <summary>
        /// Orion Paametrize menu button id
        /// </summary>
        public const int ONLINE_PARAMETERIZE = 2;
        /// <summary>
        /// Offline Orion parameterize menu button id
        /// </summary>
        public const int OFFLINE_PARAMETERIZE = 3;
    }

    public enum CalStatus
    {
        /// <summary>
        /// Values are fixed from 0 upward by declaration order, so inserting a member shifts every
        /// value after it.
        /// </summary>
        ReadytoRun = 0,
        Starting,
        InProgress,
        Success,
        Failure,
        NotStarted,
        NoFactoryCal,
    }

    /// <summary>
    /// Receives the outcome of an operation as true or false.
    /// </summary>
    public delegate void ResultCallback(bool response);
}
