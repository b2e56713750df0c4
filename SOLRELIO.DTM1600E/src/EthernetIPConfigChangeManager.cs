/*
 * Configuration change tracking for the 1600E over EtherNet/IP. GetConfigParameterMap maps four
 * trigger parameters to one shared item collection built from _Features. GetConfigParameterList
 * hands those four trigger names to the base class, and GetFeatureParameterList exposes the
 * feature names.
 */
using System.Collections.Generic;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Client;
using NLog;

namespace SOLRELIO.DTM1600E
{
    public class EthernetIPConfigChangeManager : ConfigChangeManager
    {
        /// <summary>
        /// The 17 parameter names placed, in this order, in the collection attached to every
        /// trigger; SensorTypeCode is both a feature and a trigger.
        /// </summary>
        private List<string> _Features = new List<string>()
       {
            "CM_enable",
            "EnableGasStdVolCalcs",
            "enable_api",
            "OutputChannelBTypeAssignment",
            "DiscreteBatchFlowSource",
            "PrimaryProtocol",
            "SensorTypeCode",
            "SnapShotOutputType",
            "SpecialMassFlowUnit_Str8",
            "SpecialMassTotalOrInventUnit_Str8",
            "SpecialVolumeTotalOrInventUnit_Str8",
            "special_LABEL_vol_flow",
            "SpecialGSVFlowUnit_Str8",
            "SpecialGSVTotalOrInventUnit_Str8",
            "FeatureKeyCodePermanentLicense",
            "FeatureKeyCodeLicense",
            "ShrinkageFactorCal"
        };


        /// <summary>
        /// The NLog logger is wrapped in SOLRELIO.Util.Logger because the base takes that type.
        /// </summary>
        public EthernetIPConfigChangeManager(IDevice device, int monitorInterval, Logger logger)
            : base(device, monitorInterval, new SOLRELIO.Util.Logger(logger))
        {
        }


        /// <summary>
        /// The change counters the base watches: the trigger parameters of the map.
        /// </summary>
        public override List<string> GetConfigParameterList()
        {
            return new List<string>(GetConfigParameterMap().Keys);
        }

        /// <summary>
        /// Builds a new map on each call, in which all four keys share one ItemCollection instance;
        /// for example, the 17 features give 17 items under each of the four keys, and adding to
        /// one key's collection changes them all.
        /// </summary>
        public Dictionary<string, ItemCollection> GetConfigParameterMap()
        {
            // regenerate the configuration enabling parameters cache based on the new firmware version.
            Dictionary<string, ItemCollection> configParamList = new Dictionary<string, ItemCollection>();
            ItemCollection parameterList = new ItemCollection();
            foreach (string parameter in _Features)
            {
                SOLRELIO.Data.Item item = new SOLRELIO.Data.Item(parameter);
                parameterList.Add(item);
            }
            configParamList.Add("ResetConfigChanged", parameterList);
            configParamList.Add("FloatingPointByteOrder", parameterList);
            configParamList.Add("DoublePrecisionOrder", parameterList);
            configParamList.Add("SensorTypeCode", parameterList);

            return configParamList;
        }


        public List<string> GetFeatureParameterList()
        {
            // This returns the live list itself, so callers that modify it also change what
            // GetConfigParameterMap builds.
            return _Features;
        }
    }
}
