using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM5700;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// The 5700's data source (DTMDataSource) when the DTM's answer is not the values asked for.
    /// </summary>
    public class DtmDataSourceTests
    {
        [Fact]
        public void AnAnswerOfTheDtmThatCannotBeReadIsBad()
        {
            using (DTM5700DataSource dataSource = new DTM5700DataSource(new UnexpectedAnswerApplication(), UIDeviceTests.Log))
            {
                ItemCollection items = new ItemCollection();
                items.Add(new Item("DampingValue"));
                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnosticInfos;
                Assert.False(StatusCode.IsGood(dataSource.Read(new OperationContext(), items, out values, out diagnosticInfos)));
                Assert.Empty(values);
            }
        }

        /// <summary>
        /// The 5700's UI application whose DTM answers a read with a good status and XML of another kind.
        /// </summary>
        private class UnexpectedAnswerApplication : DTM5700UIApplication
        {
            public UnexpectedAnswerApplication()
                : base(null, UIDeviceTests.Log, "invoke-1", new AssemblyPackageInformation("SOLRELIO.DTM5700Package", "1.0.0.0", string.Empty, System.AppDomain.CurrentDomain.BaseDirectory))
            {
            }

            public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
            {
                result = "<Unexpected />";
                diagInfo = string.Empty;
                return StatusCode.Good.Code;
            }
        }
    }
}
