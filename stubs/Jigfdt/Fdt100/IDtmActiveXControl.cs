// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Implemented by every DTM user interface control; the frame calls Init after creating the
    /// control and PrepareToRelease before releasing it.
    /// </summary>
    public interface IDtmActiveXControl
    {
        bool Init(string invokeId, string functionCall, IDtm dtm);
        bool PrepareToRelease();
    }
}
