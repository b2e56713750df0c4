using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Outcome of a write: the overall status, the result of each item written and the
    /// diagnostics.
    /// </summary>
    public class WriteResponse
    {
        public WriteResponse(StatusCode status, ItemResultCollection resultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Status = status;
            ResultCollection = resultCollection;
            DiagnosticInfoColleciton = diagnosticInfoCollection;
        }

        public StatusCode Status { get; private set; }

        public ItemResultCollection ResultCollection { get; private set; }

        public DiagnosticInfoCollection DiagnosticInfoColleciton { get; private set; }
    }
}
