using System;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class implements the Logic to determine if the Flow Sensor is a 
    /// 'Strait Tube Sensor'
    /// </summary>
    internal class IsStraightTubeSensor : FeatureBase
    {
        /// <summary>
        /// True when the sensor type code is 1. This is the flag that IsFeatureEnabled
        /// returns for any name.
        /// </summary>
        private bool _IsstrightTube;

        /// <summary>
        ///Parameterized Constructor
        /// </summary>
        public IsStraightTubeSensor(string name, string value, ClientFDADevice device, ILogger logger):
            base( name, device, logger)
        {
        }


        /// <summary>
        /// Abstract Read Method Implementation
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
                return;

            ItemCollection itemList = new ItemCollection();
            itemList.Add(new SOLRELIO.Data.Item("SensorTypeCode")); 

            _Device.ReadAsync(new OperationContext { Priority = 0 }, itemList,
                delegate(ReadResponse readResponse)
                    {
                        if (readResponse != null && 
                            readResponse.ResultCollection != null &&
                            readResponse.ResultCollection["SensorTypeCode"].Value != null)
                        {
                            _IsstrightTube = readResponse.ResultCollection["SensorTypeCode"].Value.ToString() == "1";
                        } 

                        _IsInitialized = true;
                        OnFeatureInitialized(_Name);
                    });

            IVariable SensorTypeCodeDetailsContainer = _Device.GetOrCreateVariable("SensorTypeCode");
            if (SensorTypeCodeDetailsContainer != null)
            {
                if (SensorTypeCodeDetailsContainer.Value != null)
                {
                    _IsstrightTube = SensorTypeCodeDetailsContainer.Value.ToString() == "1";
                }

                SensorTypeCodeDetailsContainer.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }
        
        /// <summary>
        /// Event to update the Straight Tube flag
        /// </summary>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _IsstrightTube = args.Value.ToString() == "1";
            }
        }

        /// <summary>
        /// Implements the Abstract IsFeatureAvailable Method
        /// </summary>
        /// <returns>
        /// Boolean :
        /// Returns Value of 'IsstrightTube' Boolean Flag
        /// </returns>
        public override bool IsFeatureEnabled(string name)
        {
            // The name is ignored, and no device check is made here.
            return _IsstrightTube;       
        }
    }
}
