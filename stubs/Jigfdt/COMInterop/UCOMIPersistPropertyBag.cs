// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
using System;

namespace Jigfdt.COMInterop
{
    /// <summary>
    /// Persistence through a property bag (GenericDeviceDTM). GetClassID is declared here, not
    /// inherited from UCOMIPersist, because the DTM implements it explicitly for this interface.
    /// </summary>
    public interface UCOMIPersistPropertyBag
    {
        void GetClassID(out Guid pClassID);
        void InitNew();
        void Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog);
        void Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties);
    }
}
