using SOLRELIO.Common;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Operation context passed to the DTM core (and serialized as XML between the DTM's user
    /// interface and GenericDeviceDTM.ReadSync/WriteSync). Function is the id of the DTM function the
    /// operation belongs to: the online function reads and writes the device, any other function
    /// the DTM's offline data set.
    /// </summary>
    public class DTMOperationContext : OperationContext
    {
        public int Function { get; set; }
    }
}
