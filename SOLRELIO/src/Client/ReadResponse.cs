using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Outcome of a read: the overall status, the value of each item read and the diagnostics.
    /// </summary>
    public class ReadResponse
    {
        public ReadResponse(StatusCode status, ItemValueResultCollection resultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Status = status;
            ResultCollection = resultCollection;
            DiagnosticInfoColleciton = diagnosticInfoCollection;
        }

        public StatusCode Status { get; private set; }

        public ItemValueResultCollection ResultCollection { get; private set; }

        public DiagnosticInfoCollection DiagnosticInfoColleciton { get; private set; }
    }
}
