using System;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.HART;
using SOLRELIO.Util;

namespace Hart.Tests
{
    /// <summary>
    /// The HART serial channel with its port replaced by an in-memory line to the HART device
    /// stand-in (Mono's SerialPort cannot open a pseudo-terminal). The line is looked up in
    /// ObjectRegistry under the PORT connection property, as a Func&lt;Stream&gt; that opens it.
    /// </summary>
    public class LineHartChannel : HartSerialChannel
    {
        public LineHartChannel(ILogger logger)
            : base(logger)
        {
        }

        public static void Attach(string port, Func<Stream> openLine)
        {
            ObjectRegistry.RegisterComponentInstance(port, typeof(Func<Stream>), openLine);
        }

        protected override Stream OpenStream()
        {
            Func<Stream> openLine = ObjectRegistry.GetComponent(ConnectionProperties.GetFailSafeString("PORT"), typeof(Func<Stream>)) as Func<Stream>;
            if (openLine == null)
            {
                throw new IOException("No HART line at port " + ConnectionProperties.GetFailSafeString("PORT"));
            }
            return openLine();
        }
    }
}
