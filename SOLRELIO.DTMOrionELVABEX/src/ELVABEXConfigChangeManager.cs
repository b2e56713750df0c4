/*
 * Supplies the base config-change manager, built from a device, a monitor interval and a logger,
 * with a config parameter list holding the single name "ResetConfigChangedFlag".
 */
using System.Collections.Generic;
using SOLRELIO.Client;

namespace SOLRELIO.DTMOrionELVABEX
{
    public class ELVABEXConfigChangeManager : ConfigChangeManager
    {
        public ELVABEXConfigChangeManager(SOLRELIO.Network.IDevice device, int monitorInterval, SOLRELIO.Util.ILogger logger)
            : base(device, monitorInterval, logger)
        {
        }

        /// <summary>
        /// A new list is built on each call, so a caller can change it without affecting later
        /// calls.
        /// </summary>
        public override List<string> GetConfigParameterList()
        {
            return new List<string>() { "ResetConfigChangedFlag" };
        }
    }
}
