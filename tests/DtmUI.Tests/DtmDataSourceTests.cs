using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// DTMDataSource when the DTM's answer is not the values asked for.
    /// </summary>
    public class DtmDataSourceTests
    {
        private static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("DtmUI.Tests"));

        [Fact]
        public void AnAnswerOfTheDtmThatCannotBeReadIsBad()
        {
            using (DTMDataSource dataSource = new DTMDataSource(new UnexpectedAnswerApplication(), Log))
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
        /// A UI application whose DTM answers a read with a good status and XML of another kind.
        /// </summary>
        private class UnexpectedAnswerApplication : TestUIApplication
        {
            public UnexpectedAnswerApplication()
                : base(null, Log)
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
