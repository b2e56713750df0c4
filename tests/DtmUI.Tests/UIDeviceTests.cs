using System;
using System.Threading;
using System.Windows.Threading;
using Dtm5700.Tests;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.DTM5700;
using SOLRELIO.Util;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// The 5700's user interface as its ActiveX control opens it for the online function, on the DTM the frame took
    /// online: the UI device built from the 5700 package answers its licence features from the codes the device holds,
    /// and what it reads for a screen reaches the screen on the screen's dispatcher.
    /// </summary>
    public class UIDeviceTests
    {
        internal static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("DtmUI.Tests"));

        private const string OnlineFunctionCall = "<FDT><FunctionCall functionId=\"1231\" /></FDT>";

        /// <summary>
        /// DTM5700AActiveXControl.Init: the 5700's UI application with the control's package information, and the
        /// ActiveX helper, which takes the function and lets the application build its UI device. Under Mono the
        /// build stops after the device is built, where the device is given its WPF control factory
        /// (DtmDeviceControlFactory).
        /// </summary>
        internal static DTM5700UIApplication OpenUserInterface(Dtm5700Frame frame, string functionCall)
        {
            DTM5700UIApplication application = new DTM5700UIApplication((I5700DeviceDtm)frame.Session.Dtm, Log, "invoke-1",
                new AssemblyPackageInformation("SOLRELIO.DTM5700Package", "1.0.0.0", "bed4b168c8ac20be", AppDomain.CurrentDomain.BaseDirectory));
            Exception noWpf = Record.Exception(() => new DTMActiveXHelper("invoke-1", application, Log).Init(functionCall, new object()));
            // Mono has no PresentationFramework (the factory selects WPF DataTemplates); once that failed, the
            // factory's type is known not to load.
            Assert.Matches("PresentationFramework|DtmDeviceControlFactory", noWpf.Message);
            return application;
        }

        [Fact]
        public void TheUIDeviceAnswersTheLicencesFromTheCodesTheDeviceHolds()
        {
            using (Dtm5700Frame frame = new Dtm5700Frame("var.FeatureKeyCodePermanentLicense=65536"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                using (DTM5700UIApplication application = OpenUserInterface(frame, OnlineFunctionCall))
                {
                    Assert.Equal(1231, application.FunctionID);
                    DTM5700UIDevice device = Assert.IsType<DTM5700UIDevice>(application.Device);

                    // The DTM's features (built with its client device) have read the device's licence codes:
                    // 0x010000 licenses channel A only (006 InputsOutputsMethod then goes on to channel B's question).
                    Assert.True(SpinWait.SpinUntil(() => application.IsAllFeaturesInitialized(1231), 10000));
                    Assert.True(device.IsFeatureEnabled("IsChannelALicensed"));
                    Assert.False(device.IsFeatureEnabled("IsChannelBLicensed"));
                }
            }
        }

        [Fact]
        public void ASubscriptionOfTheUIDeviceReachesTheScreenOnTheScreensDispatcher()
        {
            using (Dtm5700Frame frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                using (DTM5700UIApplication application = OpenUserInterface(frame, OnlineFunctionCall))
                {
                    IDeviceDataSubscription subscription = application.Device.CreateSubscription("Damping", "session-1");
                    subscription.AddItem(new Item("DampingValue"));
                    int eventThread = 0;
                    object value = null;
                    ManualResetEvent delivered = new ManualResetEvent(false);

                    // A screen's thread subscribes as the DTMs' screens do (UIDispatcher, WidgetController).
                    Thread screen = new Thread(() =>
                    {
                        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                        new UIDispatcher(subscription).DeviceSubscriptionEvent += (sender, eventArgs) =>
                        {
                            eventThread = Thread.CurrentThread.ManagedThreadId;
                            value = eventArgs.Response.ResultCollection["DampingValue"].Value;
                            delivered.Set();
                            dispatcher.InvokeShutdown();
                        };
                        application.Device.AddSubscription(subscription);
                        subscription.Subscribe();
                        Dispatcher.Run();
                    });
                    screen.IsBackground = true;
                    screen.Start();

                    Assert.True(delivered.WaitOne(10000));
                    Assert.Equal(screen.ManagedThreadId, eventThread);
                    Assert.Equal(2.5f, value);
                    application.Device.RemoveSubscription(subscription);
                }
            }
        }
    }
}
