using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.Network
{
    /// <summary>
    /// A queued read: the items to read and the callback that gets the response.
    /// </summary>
    public class ReadRequest : Request
    {
        public ItemCollection ItemsToRead { get; set; }

        public DeviceReadCallback Callback { get; set; }
    }
}
