namespace SOLRELIO.DataAccess
{
    /// <summary>
    /// One entry of a channel's traffic log: the request sent and the response received.
    /// </summary>
    public class IOBuffer
    {
        public IOBuffer()
        {
            RequestData = new IOBufferData();
            ResponseData = new IOBufferData();
        }

        public IOBufferData RequestData { get; private set; }

        public IOBufferData ResponseData { get; private set; }
    }
}
