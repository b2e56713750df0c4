using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;

namespace Shared
{
    /// <summary>
    /// A wizard's page list as its pages change it (the paths they add), and its go-on as the test records it.
    /// </summary>
    internal class WizardSteps : List<string>, IWizard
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
    /// A page's controller, its device and its IO (IWidgetController, IDevice, IAsyncIO) as a transparent proxy, whose
    /// reads return at once, done, and answer only when the test answers them (the callbacks are kept in the list given);
    /// other members give their default.
    /// </summary>
    internal class LateRead : RealProxy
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
                    result = Task.FromResult(0);
                    break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// A control that only holds what the controller sets on it.
    /// </summary>
    internal sealed class PlainControl : IControl
    {
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IDevice Device { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public void Initialize() { }
        public void Close() { }
        public void Dispose() { }
    }
}
