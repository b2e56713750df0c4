// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
using System;

namespace Jigfdt.COMInterop
{
    public interface UCOMIPersist
    {
        void GetClassID(out Guid pClassID);
    }
}
