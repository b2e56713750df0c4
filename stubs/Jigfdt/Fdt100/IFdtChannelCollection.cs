// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Returned by IDtmChannel.GetChannels; no file of the tree calls a member of it.
    /// </summary>
    public interface IFdtChannelCollection
    {
    }
}
