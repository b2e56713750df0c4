namespace SOLRELIO.DTM5700
{    
    using System.Collections.Generic;
    using SOLRELIO.Client;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// This class extends ConfigChangeManager and it monitors the Hart device parameters in real time
    /// using timer. This class monitors the ResetConfigChangedFlag parameter and reports the changes.
    /// </summary>
    public class HARTConfigChangeManager : ConfigChangeManager
    {      
      /// <summary>
      /// Initializes a new instance of the <see cref="HARTConfigChangeManager"/> class.
      /// </summary>
      /// <param name="device">Target device.</param>
      /// <param name="monitorInterval">Monitor interval in milliseconds.</param>
      /// <param name="logger">The Logger.</param>
        public HARTConfigChangeManager(IDevice device, int monitorInterval, ILogger logger)
            : base(device, monitorInterval, logger)
        {
        }

        /// <summary>
        /// Gets the config parameter list.
        /// </summary>
        /// <returns>Returns set of config Parameter List.</returns>
        public override List<string> GetConfigParameterList()
        {
            // Only this one parameter is polled by the base on each monitor interval to detect
            // configuration changes.
            return new List<string>()
            {
                "ResetConfigChangedFlag",
            };
        }   
    }
}
