/*
 * Gives the config change manager that DTMGDMUIDevice creates its list of config parameters, which
 * here is the single entry ResetConfigChangedFlag.
 */
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrionGDM
{
    public class GDMConfigChangeManager : ConfigChangeManager
    {
        public GDMConfigChangeManager(IDevice device, int monitorInterval, ILogger logger) :
            base(device, monitorInterval, logger)
        {

        }

        public override List<string> GetConfigParameterList()
        {
            // Builds a new list on each call, so callers may change it freely.
            List<string> parameterList = new List<string>();


            //Also update all the config change counter related parameters. 
            parameterList.Add("ResetConfigChangedFlag");
            

            return parameterList;
        }
    }
}
