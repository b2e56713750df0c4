using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// A read or write queued on a data source, with the caller's context and the result the
    /// caller holds.
    /// </summary>
    public abstract class Request
    {
        public OperationContext Context { get; set; }

        public DeviceReadWriteAsyncResult AsyncResult { get; set; }
    }
}
