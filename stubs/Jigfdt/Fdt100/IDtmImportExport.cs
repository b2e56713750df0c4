// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
using System.Runtime.InteropServices;

namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Export and import of the DTM's data set through a COM stream (GenericDeviceDTM).
    /// </summary>
    public interface IDtmImportExport
    {
        bool Export(UCOMIStream stream);
        bool Import(UCOMIStream stream);
    }
}
