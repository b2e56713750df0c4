// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
using System;
using System.Runtime.InteropServices;

namespace Jigfdt.COMInterop
{
    /// <summary>
    /// Persistence through a COM stream (GenericDeviceDTM). GetClassID is declared here for the
    /// same reason as in UCOMIPersistPropertyBag.
    /// </summary>
    public interface UCOMIPersistStreamInit
    {
        void GetClassID(out Guid pClassID);
        int IsDirty();
        void Load(UCOMIStream pStream);
        void Save(UCOMIStream pStream, bool fClearDirty);
        void GetSizeMax(out long pcbSize);
        void InitNew();
    }
}
