using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace Dtm5700.Tests
{
    /// <summary>
    /// Operations of the 5700 screens on the DTM's client device, online with the HART device stand-in: run by their
    /// widget's own controller (the SOLRELIO.Controls WidgetController) as a button of the screen runs them.
    /// </summary>
    public class ScreenOperationTests
    {
        static ScreenOperationTests()
        {
            Shared.WpfStandIns.Install();
        }

        /// <summary>
        /// Inventories: the stop button of inventory 1 triggers the device's separate stop item, Inventory1Stop.
        /// </summary>
        [Fact]
        public void StoppingAnInventoryTriggersItsStopItem()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                IDevice device = ((GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp.Device;
                DeviceConfiguration configuration = new DeviceConfiguration(device.TypeLoader, new Logger(NLog.LogManager.GetLogger("Dtm5700.Tests")));
                Assert.True(configuration.Load("SOLRELIO.DTM5700Package/UI5700.xml"));
                using (WidgetController controller = new WidgetController(device) { Definition = configuration.GetWidgetDefinition("Inventory1_7Widget") })
                {
                    Assert.True(controller.ExecuteOperation("StopInventory1Operation"));
                }

                Assert.Equal(true, frame.Session.Device.GetVariable("Inventory1Stop"));
            }
        }

        /// <summary>
        /// The DTM's client device, or a widget's controller over it, as an operation sees it, with the user answering
        /// each dialog (OK, or Yes to a Yes/No question; the texts shown are kept) and no WPF window around the widget.
        /// </summary>
        private class Answering : RealProxy
        {
            private readonly object _Target;
            private readonly List<string> _Dialogs;

            public Answering(Type proxied, object target, List<string> dialogs) : base(proxied)
            {
                _Target = target;
                _Dialogs = dialogs;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                object[] args = call.Args;
                if (call.MethodName == "ShowUserDialog")
                {
                    _Dialogs.Add((string)args[0]);
                    return new ReturnMessage((SOLRELIOMessageBoxButtons)args[2] == SOLRELIOMessageBoxButtons.YesNo ? SOLRELIOMessageBoxResults.Yes : SOLRELIOMessageBoxResults.OK, null, 0, call.LogicalCallContext, call);
                }
                if (call.MethodName == "get_ParentWindow")
                {
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                try
                {
                    object result = call.MethodBase.Invoke(_Target, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        /// <summary>
        /// Online with the HART device stand-in, runs operations of the 5700 screens as WidgetController.ExecuteOperation
        /// does: built by type name with (controller, logger), given the device, name and definition, then executed.
        /// </summary>
        private sealed class OnlineScreens : IDisposable
        {
            public readonly Dtm5700Frame Frame = new Dtm5700Frame();
            public readonly List<string> Dialogs = new List<string>();
            private readonly IDevice _Device;
            private readonly DeviceConfiguration _Configuration;

            public OnlineScreens()
            {
                Frame.Start();
                Assert.True(Frame.Session.Connect());
                _Device = (IDevice)new Answering(typeof(IDevice), ((GenericDeviceDTM)Frame.Session.Dtm).DtmBase.SOLRELIOApp.Device, Dialogs).GetTransparentProxy();
                _Configuration = new DeviceConfiguration(_Device.TypeLoader, new Logger(NLog.LogManager.GetLogger("Dtm5700.Tests")));
                Assert.True(_Configuration.Load("SOLRELIO.DTM5700Package/UI5700.xml"));
            }

            public bool Execute(string widget, string name)
            {
                using (WidgetController controller = new WidgetController(_Device) { Definition = _Configuration.GetWidgetDefinition(widget) })
                {
                    OperationDefinition definition = (OperationDefinition)((ElementDefinition)controller.Definition.GetElement("Operations")).GetElement(name);
                    Type type = _Device.TypeLoader.LoadType(definition.Type);
                    IWidgetController answering = (IWidgetController)new Answering(typeof(IWidgetController), controller, Dialogs).GetTransparentProxy();
                    OperationBase operation = (OperationBase)Activator.CreateInstance(type, answering, new Logger(NLog.LogManager.GetLogger(type.Name)));
                    operation.Device = _Device;
                    operation.Name = definition.Name;
                    operation.OperationDefinition = definition;
                    return (bool)type.GetMethod("Execute", Type.EmptyTypes).Invoke(operation, null);
                }
            }

            public void Dispose()
            {
                Frame.Dispose();
            }
        }

        /// <summary>
        /// Totals and inventories: start and stop all totals and the reset of inventory 1, each confirmed by the user,
        /// write their item and report the device's good answer.
        /// </summary>
        [Fact]
        public void ConfirmedTotalsAndInventoryCommandsReportTheGoodWrite()
        {
            using (OnlineScreens screens = new OnlineScreens())
            {
                foreach (string[] job in new[] { new[] { "Totalizer1_7Widget", "StartTotalsOperation", "StartTotalization" },
                    new[] { "Totalizer1_7Widget", "StopTotalsOperation", "StopTotalization" }, new[] { "Inventory1_7Widget", "ResetInventory1Operation", "ResetConfigInventory1" } })
                {
                    Assert.True(screens.Execute(job[0], job[1]), job[1]);
                    Assert.Equal(true, screens.Frame.Session.Device.GetVariable(job[2]));
                }
                Assert.Equal(3, screens.Dialogs.Count);
            }
        }

        /// <summary>
        /// Clear differential zero: the operation reports the device's answer, true when it takes the command and
        /// false, after telling the user, when it rejects it (write protected).
        /// </summary>
        [Fact]
        public void ClearingTheDifferentialZeroReportsARejection()
        {
            using (OnlineScreens screens = new OnlineScreens())
            {
                Assert.True(screens.Execute("FuelEndisWidgetSet", "ClearDifferentialZeroOperationOperation"));
                Assert.Empty(screens.Dialogs);

                screens.Frame.Session.Device.SetResponseCode(1095, 7);
                Assert.False(screens.Execute("FuelEndisWidgetSet", "ClearDifferentialZeroOperationOperation"));
                Assert.Single(screens.Dialogs);
            }
        }
    }
}
