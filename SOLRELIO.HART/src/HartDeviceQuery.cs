using System;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Node that identifies an devices resgistered with a server.
    /// </summary>
    public class HartDeviceQuery : ChannelIdentity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HartDeviceQuery(NamedProperties properties)
        {
            // Rejects a null or empty property set.
            Guard.CollectionNotNullOrEmpty(properties, "properties");

            Guard.ExpectedKeysPresentInDictionary(properties,
                                                  "properties",
                                                  "PORT");


            // unique key
            string port = properties["PORT"];

            // The key has the form "Hart.<port>.<address>"; e.g. port COM1 and address 2 give
            // "Hart.COM1.2". Without ADDRESS it ends in a trailing dot.
            string deviceType = "Hart";
            
            string mac = string.Empty;

            if (properties.ContainsKey("ADDRESS"))
                mac = Convert.ToString(properties["ADDRESS"]);


            string logic = mac.ToString();

            // unique key
            _UniqueKey = deviceType + "." + port + "." + logic;

            // cache hash code
            _HashKey = base.UniqueKey.GetHashCode();
        }


        /// <summary>
        /// Calculates Hash Code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is cached in the constructor from the unique key, so it does not follow
            // later changes to the key.
            return _HashKey;
        }

        /// <summary>
        /// convert to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.UniqueKey;
        }


    }

}
