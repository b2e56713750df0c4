using System;

using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Hart specialization for compare network comunications
    /// </summary>
    public class HartChannelIdentity : ChannelIdentity
    {
        /// <summary>
        /// constructor load instance base configuration
        /// </summary>
        /// <param name="properties">configuration properties</param>
        public HartChannelIdentity(NamedProperties properties)
        {
            Guard.CollectionNotNullOrEmpty(properties, "properties");
            
            // Serial connections produce keys like "solrelio.Hart.serial.COM3", so two channels on
            // the same port are equal.
            string port = properties["PORT"];
            string runTime = "solrelio.Hart.serial";
            // Only solrelio.ams connections append DEVICE_TAG, with no separator. For example, tag
            // "FT1" on port "COM3" gives "solrelio.Hart.serialFT1.COM3", so each device tag on one
            // port is its own channel.
            if (properties["CONNECTION_TYPE"].ToString().Equals("solrelio.ams"))
                runTime += properties.ContainsKey("DEVICE_TAG")? properties["DEVICE_TAG"].ToString(): string.Empty;
            _UniqueKey = runTime + "." + port;
            // The hash is computed once from the same key Equals compares, so equal identities
            // always share a hash code.
            _HashKey = _UniqueKey.GetHashCode();

        }
        /// <summary>
        /// calculate the hash key for this specialization
        /// </summary>
        /// <returns>return int representing unique hash key</returns>
        public override int GetHashCode()
        {
            return _HashKey;
        }
        /// <summary>
        /// metod to compare with another channel
        /// </summary>
        /// <param name="obj">another channel identity</param>
        /// <returns>true if both identity are evaluated as same channel</returns>
        public override bool Equals(object obj)
        {
            Guard.ArgumentNotNull(obj, "obj");
            HartChannelIdentity other = obj as HartChannelIdentity;
            if (other == null)
                return false;
            else if (_UniqueKey == other._UniqueKey)
            {
                return (true);
            }
            else
                return false;
        }
        /// <summary>
        /// returns an string representing the unique key
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return _UniqueKey; 
        }

    }
}
