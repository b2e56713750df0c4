/*
 * Reports whether each of three burst messages has a command index equal to 48. Read requests
 * BurstCommandIndex0 to BurstCommandIndex2 in one high-priority asynchronous read and stores them
 * only if all three values are present. It then takes each device variable's current value when
 * set and subscribes to its changes, before marking the feature initialized. Change handlers keep
 * each index up to date, and IsFeatureEnabled maps three query names to the three indexes.
 */
using System;

using SOLRELIO.Network;

namespace SOLRELIO.DTM5700BL
{
    class ReadBurstMeesageDeviceStatusFeature : SOLRELIO.Feature.FeatureBase
    {
        /// <summary>
        /// Each index starts at -1, which never equals 48, so every query is false until a value
        /// arrives.
        /// </summary>
        private int burstOptionOne = -1;
        private int burstOptionTwo = -1;
        private int burstOptionThree = -1;

        public ReadBurstMeesageDeviceStatusFeature(string name, string value, IDevice device, SOLRELIO.Util.ILogger logger)
            : base(name, device, logger)
        {
          
        }

        public override void Read()
        {
            if (_Device == null)
                return;

            var items = new SOLRELIO.Data.ItemCollection();
            items.Add(new SOLRELIO.Data.Item("BurstCommandIndex0"));
            items.Add(new SOLRELIO.Data.Item("BurstCommandIndex1"));
            items.Add(new SOLRELIO.Data.Item("BurstCommandIndex2"));

            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Common.OperationPriority.HighPriority },
            items, (readResponse) =>
            {
                // The update is all or nothing: if any one of the three values is null, none is
                // taken from this response, although the variables below may still set them.
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["BurstCommandIndex0"].Value != null
                    && readResponse.ResultCollection["BurstCommandIndex1"].Value != null && readResponse.ResultCollection["BurstCommandIndex2"].Value != null)
                {
                    // Each value is converted as a 16-bit integer and widened into the int field.
                    burstOptionOne = Convert.ToInt16(readResponse.ResultCollection["BurstCommandIndex0"].Value);
                    burstOptionTwo = Convert.ToInt16(readResponse.ResultCollection["BurstCommandIndex1"].Value);
                    burstOptionThree = Convert.ToInt16(readResponse.ResultCollection["BurstCommandIndex2"].Value);
                }

                // Each container is handled on its own, so a missing one leaves its index at the
                // read result, or at -1.
                var burstOptionOneContainer = _Device.GetOrCreateVariable("BurstCommandIndex0");
                if (burstOptionOneContainer != null)
                {
                    if (burstOptionOneContainer.Value != null)
                    {
                        burstOptionOne = Convert.ToInt32(burstOptionOneContainer.Value);
                    }

                    burstOptionOneContainer.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(BurstOptionOneContainer_ValueChanged);
                }

                var burstOptionTwoContainer = _Device.GetOrCreateVariable("BurstCommandIndex1");
                if (burstOptionTwoContainer != null)
                {
                    if (burstOptionTwoContainer.Value != null)
                    {
                        burstOptionTwo = Convert.ToInt32(burstOptionTwoContainer.Value);
                    }

                    burstOptionTwoContainer.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(BurstOptionTwoContainer_ValueChanged);
                }

                var burstOptionThreeContainer = _Device.GetOrCreateVariable("BurstCommandIndex2");
                if (burstOptionThreeContainer != null)
                {
                    if (burstOptionThreeContainer.Value != null)
                    {
                        burstOptionThree = Convert.ToInt32(burstOptionThreeContainer.Value);
                    }

                    burstOptionThreeContainer.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(BurstOptionThreeContainer_ValueChanged);
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }


        void BurstOptionThreeContainer_ValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            // A null event or null value leaves the stored index unchanged; the other two handlers
            // below follow the same rule.
            if (args != null && args.Value != null)
            {
                burstOptionThree = Convert.ToInt16(args.Value);
            }
        }

        void BurstOptionTwoContainer_ValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                burstOptionTwo = Convert.ToInt16(args.Value);
            }
        }

        void BurstOptionOneContainer_ValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                burstOptionOne = Convert.ToInt16(args.Value);
            }
        }

        /// <summary>
        /// Example: with index 0 at 48 and index 1 at 3, IsBurstMessageOneDeviceStatus is true and
        /// IsBurstMessageTwoDeviceStatus is false; unknown names return false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            var value = false;
            if (name == "IsBurstMessageOneDeviceStatus")
            {
                if (burstOptionOne == 48)
                    value = true;
            }
            else if (name == "IsBurstMessageTwoDeviceStatus")
            {
                if (burstOptionTwo == 48)
                    value = true;
            }
            else if (name == "IsBurstMessageThreeDeviceStatus")
            {
                if (burstOptionThree == 48)
                    value = true;
            }
            else
            {
                value = false;
            }
            return value;
        }
    }
}
