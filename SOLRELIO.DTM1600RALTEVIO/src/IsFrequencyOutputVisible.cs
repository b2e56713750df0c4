/*
 * Decides whether the frequency output is visible. The answer is true only when channel B is a
 * frequency output, and false when frequency outputs are assigned without the single-mode
 * assignment. It reads no register, so it is initialized at once.
 */
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class IsFrequencyOutputVisible : FeatureBase
    {
        /// <summary>
        /// This field is reassigned on every call before it is returned.
        /// </summary>
        private bool result = true;
        public IsFrequencyOutputVisible(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {
        }

        public override void InitializeFeature()
        {

            this._IsInitialized = true;
        }

        public bool IsFeatureEnabled(string name)
        {
            if (this._Device == null)
            {
                return false;
            }

            // Only channel B is checked here, unlike the single-mode feature, which also accepts
            // channel D.
            if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput"))
            {
                result = true;
                if (_Device.IsFeatureEnabled("IsFrequencyOutputsAssigned") &&
                   !_Device.IsFeatureEnabled("IsFrequencyOutputSingleModeAssigned"))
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
