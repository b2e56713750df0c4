using System.Collections.Generic;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Ordered list of diagnostic infos, one per item of a read or write, in the order of the items.
    /// </summary>
    public class DiagnosticInfoCollection : List<DiagnosticInfo>
    {
        public DiagnosticInfoCollection()
            : base()
        {
        }

        public DiagnosticInfoCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
