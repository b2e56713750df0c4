using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace Shared
{
    /// <summary>
    /// The device the screens talk to (IDevice), as a transparent proxy: it records the use cases launched on it and
    /// answers reads from the values it holds (an item it does not hold is answered bad); other members give their
    /// default. A class implementing IDevice or IWidgetController can be built under Mono, a proxy of IDevice can.
    /// </summary>
    internal class RecordingDevice : RealProxy
    {
        public readonly List<string> Launched = new List<string>();
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public FDADeviceConfiguration FDAConfiguration;
        public ITypeLoader TypeLoader;

        public RecordingDevice() : this(typeof(IDevice))
        {
        }

        /// <summary>
        /// The same answers behind another interface with these members (a data source: IDataSource).
        /// </summary>
        public RecordingDevice(Type proxied) : base(proxied)
        {
        }

        public IDevice Device
        {
            get { return (IDevice)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            switch (method.Name)
            {
                case "LaunchUseCase":
                    Launched.Add((string)call.Args[0]);
                    result = true;
                    break;
                case "get_FDADeviceConfiguration":
                    result = FDAConfiguration;
                    break;
                case "get_TypeLoader":
                    result = TypeLoader;
                    break;
                case "ToString":
                    result = "RecordingDevice";
                    break;
                case "ReadAsync":
                    ((DeviceReadCallback)call.Args[2])(Read((ItemCollection)call.Args[1]));
                    break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private ReadResponse Read(ItemCollection items)
        {
            ItemValueResultCollection results = new ItemValueResultCollection();
            bool good = true;
            foreach (Item item in items)
            {
                object value;
                good &= Values.TryGetValue(item.Name, out value);
                ItemValueResult result = new ItemValueResult(item.Name);
                result.Value = value;
                results.Add(result);
            }
            return new ReadResponse(good ? StatusCode.Good : StatusCode.Bad, results, new DiagnosticInfoCollection());
        }
    }
}
