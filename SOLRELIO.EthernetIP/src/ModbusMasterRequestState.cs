namespace SOLRELIO.EthernetIP
{

    /// <summary>
    /// Describes state of a Modbus Master Command
    /// </summary>
    public enum ModbusMasterRequestState
    {
        /// <summary>
        /// No request
        /// </summary>
        None = 0,

        /// <summary>
        /// Ready to process
        /// </summary>
        Ready,

        /// <summary>
        /// In process
        /// </summary>
        Send,

        /// <summary>
        /// Receive
        /// </summary>
        Receive,

        /// <summary>
        /// Completed
        /// </summary>
        Completed,

        /// <summary>
        /// Retry
        /// </summary>
        Retry
    }
}
