namespace SOLRELIO.HART
{
    /// <summary>
    /// In Hart precache mechanism, HartParamInfo is used to define CommandName and Priority(the importance of the command needed to be cached).
    /// </summary>
    public class HartParamInfo
    {
        /// <summary>
        /// Plain holder: neither value is checked, so any name, including null, and any integer
        /// priority are accepted.
        /// </summary>
        private string _CommandName;
        private int _Priority;

        /// <summary>
        /// Command Name
        /// </summary>
        public string CommandName
        {
            get { return _CommandName; }
            set { _CommandName = value; }
        }
        /// <summary>
        /// The priority of the command
        /// </summary>
        public int Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }
    }
}
