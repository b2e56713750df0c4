namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Command frame processing status
    /// </summary>
    public enum FrameProcessStatus
    {
        None = 0,
        /// <summary>
        /// The frame is not finished yet and more data is expected.
        /// </summary>
        More = 1,
        NotEnoughData = 2,
        Error = 3,
        Completed = 4,
        Failed = 5
    }
}
