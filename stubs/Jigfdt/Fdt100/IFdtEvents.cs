// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    public interface IFdtEvents
    {
        void OnChildParameterChanged(string systemTag);
        void OnLockDataSet(string systemTag, string userName);
        void OnParameterChanged(string systemTag, string parameter);
        bool OnUnlockDataSet(string systemTag, string userName);
    }
}
