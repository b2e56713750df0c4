/*
 * Contract for a report on an IDevice, with members to process, prepare output, output and clean
 * up.
 */
using SOLRELIO.Network;

namespace SOLRELIO.Controls
{
    public interface IDeviceReport
    {
        IDevice Device { get; set; }
        void Process();
        bool PrepareToOutput();
        void Output();
        void Cleanup();
    }
}
