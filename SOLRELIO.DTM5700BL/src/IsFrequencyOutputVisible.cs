using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Feature;  


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class is Used to check whether Frequency Output is visible or Not
    /// </summary>
    class IsFrequencyOutputVisible : FeatureBase
    {
        /// <summary>
        /// The field is rewritten on every call, so its initial true never reaches a caller.
        /// </summary>
        bool result = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public IsFrequencyOutputVisible(string name, string value, IDevice device, ILogger logger)
            :base( name, device, logger)
        {

        }

        /// <summary>
        /// Implementaion of Abstract Read Method.
        /// </summary>
        public override void Read()
        {
            _IsInitialized = true;
            OnFeatureInitialized(_Name);
        }

        /// <summary>
        /// Implements the Abstract IsFeatureAvailable Method.
        /// </summary>
        /// <returns></returns>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
                return false;

            //Specification Document VIA, Parameter No -00666
            if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput Or IsChannelDFrequencyOutput"))
            {
                result = true;
                if (_Device.IsFeatureEnabled("IsFrequencyOutputsAssigned") && !_Device.IsFeatureEnabled("IsFrequencyOutputSingleModeAssigned"))
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
