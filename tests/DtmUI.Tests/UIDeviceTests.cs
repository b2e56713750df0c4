using System.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// The UI device as a DTM's ActiveX control gets it (DTMActiveXHelper.Init: the function of the
    /// frame's call, the UI application's BuildDevice, the control registered with the DTM), reading
    /// and writing through its DTMDataSource, the 5700 DTM and the HART device stand-in, and
    /// launching use cases.
    /// </summary>
    public class UIDeviceTests
    {
        private static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("DtmUI.Tests"));

        private const string OnlineFunctionCall = "<FDT><FunctionCall functionId=\"1231\" /></FDT>";

        [Fact]
        public void TheUIDeviceOfTheControlWritesAndReadsTheDeviceThroughTheDtm()
        {
            using (Dtm5700Frame frame = new Dtm5700Frame())
            {
                Assert.True(frame.StartOnline());
                using (TestUIApplication application = new TestUIApplication(frame.Dtm, Log))
                {
                    object control = new object();
                    Assert.True(new DTMActiveXHelper("invoke-1", application, Log).Init(OnlineFunctionCall, control));
                    Assert.Contains(frame.Dtm.DtmBase.ActiveXControlMap, activeX => activeX.ActiveX == control);
                    IDevice device = application.Device;
                    Assert.IsType<DTMUIDevice>(device);

                    // A widget's write (WidgetController.WriteHotItems).
                    ItemValueCollection values = new ItemValueCollection();
                    values.Add(new ItemValue("DampingValue", 3.5f));
                    ItemResultCollection results;
                    DiagnosticInfoCollection diagnosticInfos;
                    Assert.True(StatusCode.IsGood(device.Write(new OperationContext(), values, out results, out diagnosticInfos)));
                    Assert.Equal(3.5f, frame.Session.Device.GetVariable("DampingValue"));

                    // A widget's read (AsyncIO.ReadAsync), queued by the data source.
                    ReadResponse response = null;
                    ManualResetEvent answered = new ManualResetEvent(false);
                    ItemCollection items = new ItemCollection();
                    items.Add(new Item("DampingValue"));
                    device.ReadAsync(new OperationContext(), items, readResponse => { response = readResponse; answered.Set(); });
                    Assert.True(answered.WaitOne(10000));
                    Assert.True(StatusCode.IsGood(response.Status));
                    Assert.Equal(3.5f, response.ResultCollection["DampingValue"].Value);
                }
            }
        }

        [Fact]
        public void WithoutPrivateDialogsAUseCaseIsShownInTheDtmsViewAndAnUnknownOneIsRefused()
        {
            using (Dtm5700Frame frame = new Dtm5700Frame())
            {
                Assert.True(frame.StartOnline());
                using (TestUIApplication application = new TestUIApplication(frame.Dtm, Log))
                {
                    Assert.True(new DTMActiveXHelper("invoke-1", application, Log).Init(OnlineFunctionCall, new object()));
                    DTMUIDevice device = (DTMUIDevice)application.Device;
                    RecordingView view = new RecordingView();
                    device.ViewLauncher = view;

                    // The frame has not enabled the DTM's private dialogs: the modal use case goes to the view.
                    Assert.True(device.LaunchUseCase("ViewDampingWidgetSet", PopupType.Modal));
                    Assert.Equal(new[] { "ViewDampingWidgetSet" }, view.Launched.ToArray());

                    Assert.False(device.LaunchUseCase("NoSuchWidgetSet", PopupType.None));
                    Assert.Single(view.Launched);
                }
            }
        }
    }
}
