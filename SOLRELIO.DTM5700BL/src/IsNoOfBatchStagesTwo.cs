/*
 * Tracks whether NoOfBatchStages is "2" and reports that flag. Read makes one high-priority
 * asynchronous read and sets the flag from the response. It then lets the device variable's value
 * override it, subscribes to the variable's changes, and signals initialization. IsFeatureEnabled
 * ignores the name it is given and returns the flag for every query.
 */
using BL = SOLRELIO.Feature;
using DL = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using CL = SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
   class IsNoOfBatchStagesTwo : SOLRELIO.Feature.FeatureBase
    {
        /// <summary>
        /// The flag is false until a response, variable value or change event sets it.
        /// </summary>
        bool _IsNoOfBatchStagesTwoEnabled;

         public IsNoOfBatchStagesTwo(string name, string value, CL.ClientFDADevice device, SOLRELIO.Util.ILogger logger)
            : base(name, device, logger)
        {
           
        }
      
        public override void Read()
        {
           
            if (_Device == null)
                return;           
            
            var items = new DL.ItemCollection();
            items.Add(new DL.Item("NoOfBatchStages"));

            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Common.OperationPriority.HighPriority },
            items, (readResponse) =>
            {
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["NoOfBatchStages"].Value != null)
                {
                        // Matching is on the exact string, so "2" gives true while "3" or "02"
                        // gives false.
                        _IsNoOfBatchStagesTwoEnabled = readResponse.ResultCollection["NoOfBatchStages"].Value.ToString() == "2";
                }

                var variable = _Device.GetOrCreateVariable("NoOfBatchStages");
                if (variable != null)
                {
                    if (variable.Value != null)
                    {
                         // The variable's value, when present, overrides the flag taken from the
                         // read response.
                         _IsNoOfBatchStagesTwoEnabled = variable.Value.ToString() == "2";
                    }

                    variable.ValueChanged += new DL.ValueChangedDelegate(OnNoOfBatchStagesValueChanged);
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }
       
        void OnNoOfBatchStagesValueChanged(object sender, DL.ValueChangedEventArgs args)
        {
            // A null event or null value leaves the flag unchanged.
            if (args != null && args.Value != null)
            {
                _IsNoOfBatchStagesTwoEnabled = ((args.Value).ToString() == "2")?true:false;               
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            if (_IsNoOfBatchStagesTwoEnabled)
                 return true;

            return false;
        }
    }
}
