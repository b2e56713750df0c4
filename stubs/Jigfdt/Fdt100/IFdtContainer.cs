// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame's container, handed to the DTM in IDtm.Environment/IDtm2.Environment2 and passed on
    /// by the DTMs (GetFrameContainer). No file of the tree calls a member of it.
    /// </summary>
    public interface IFdtContainer
    {
    }
}
