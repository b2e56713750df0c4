// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.COMInterop
{
    /// <summary>
    /// The frame's property bag, passed to UCOMIPersistPropertyBag.Load/Save; the DTM core reads and
    /// writes its persisted values by name through it (SOLRELIO.DTM ReadPersistManager/WritePersistManager).
    /// Read throws when the bag holds no value of that name, as a COM property bag answers E_INVALIDARG.
    /// </summary>
    public interface UCOMIPropertyBag
    {
        void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog);
        void Write(string pszPropName, ref object pVar);
    }
}
