// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Second-version DTM interface (GenericDeviceDTM2).
    /// </summary>
    public interface IDtm2
    {
        bool Environment2(string systemTag, IFdtContainer container, string frameInfo);
        bool SetSystemGuiLabel(string systemGuiLabel);
    }
}
