using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using Xunit;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// Next on a 5700 wizard page, built by its type name as MethodWidget builds it, with a proxy of IWidgetController:
    /// the wizard moves on only through the page's go-on (MethodWidget.btnNext_Click turns Next off until then).
    /// </summary>
    public class WizardTests
    {
        static WizardTests()
        {
            WpfStandIns.Install();
        }

        /// <summary>
        /// The wizard's page list as the page changes it, and its go-on.
        /// </summary>
        private class Steps : List<string>, IWizard
        {
            public bool IsMethodAborted { get; set; }
            public bool IsCustomMethodAbort { get; set; }
            public void AddMethodPath(string pathName) { Add(pathName); }
            public void RemoveCurrentMethodPath() { }
            public void RemoveMethodPath(string name) { }
            public void RemovePage(string name) { }
            public void RemoveAllPages() { }
            public void SetButtonState(MethodPageButtonState state) { }
        }

        /// <summary>
        /// The page's controller, its device and its IO, whose reads answer only when the test answers them.
        /// </summary>
        private class LateRead : RealProxy
        {
            private readonly List<DeviceReadCallback> _Pending;

            public LateRead(Type proxied, List<DeviceReadCallback> pending) : base(proxied)
            {
                _Pending = pending;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                MethodInfo method = (MethodInfo)call.MethodBase;
                object result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                switch (method.Name)
                {
                    case "get_Device":
                        result = new LateRead(typeof(IDevice), _Pending).GetTransparentProxy();
                        break;
                    case "get_AsyncIO":
                        result = new LateRead(typeof(IAsyncIO), _Pending).GetTransparentProxy();
                        break;
                    case "ReadAsync":
                        _Pending.Add((DeviceReadCallback)call.Args[2]);
                        break;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// The locate page goes on only once its read answers, and a failed read goes on to the abort path.
        /// </summary>
        [Fact]
        public void AFailedLocateReadGoesOnToTheAbortPathOnceItAnswers()
        {
            Type type = Type.GetType("SOLRELIO.DTM5700BL.LocateDevice, SOLRELIO.DTM5700BL", true);
            IMethodPage page = (IMethodPage)Activator.CreateInstance(type, ScreenConfigurationTests.Logger);
            Steps steps = new Steps();
            List<DeviceReadCallback> reads = new List<DeviceReadCallback>();
            page.Wizard = steps;
            page.Controller = (IWidgetController)new LateRead(typeof(IWidgetController), reads).GetTransparentProxy();
            page.OnNext(() => steps.Add("go on"));
            Assert.Empty(steps);
            reads.Single()(new ReadResponse(StatusCode.Bad, new ItemValueResultCollection(), new DiagnosticInfoCollection()));
            Assert.Equal(new[] { "Process_Abort_Flow", "go on" }, steps.ToArray());
        }
    }
}
