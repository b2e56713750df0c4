// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.COMInterop
{
    /// <summary>
    /// The frame's error log, passed to UCOMIPersistPropertyBag.Load and on to the DTM core; no file of
    /// the tree calls a member of it.
    /// </summary>
    public interface UCOMIErrorLog
    {
    }
}
