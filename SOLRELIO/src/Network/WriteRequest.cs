using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.Network
{
    /// <summary>
    /// A queued write: the item values to write and the callback that gets the response.
    /// </summary>
    public class WriteRequest : Request
    {
        public ItemValueCollection ItemsToWrite { get; set; }

        public DeviceWriteCallback Callback { get; set; }
    }
}
