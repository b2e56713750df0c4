using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The value box of a process variable chosen in a PV assignment control.
    /// </summary>
    [Serializable]
    public class PVWaveTextDefinition : WaveTextDefinition
    {
    }
}
