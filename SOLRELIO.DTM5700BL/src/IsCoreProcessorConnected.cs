/*
 * Keeps the device type code of the attached core and answers three feature names from it. Read
 * queues an asynchronous read whose callback stores the code through UpdateResult and signals
 * initialization. At the same time, Read takes the variable's current value and subscribes to its
 * changes, so the code comes from whichever write happens last. Until a value arrives the code is
 * 0, and every name returns false.
 */
using System;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Implements the Logic for IsCoreProcessorConnected Feature
    /// </summary>
    class IsCoreProcessorConnected :FeatureBase
    {
        /// <summary>
        /// Only 40 and 50 are recognized. The default 0 matches neither.
        /// </summary>
        int attachedCoreTypeCode;

        /// <summary>
        /// Constructor
        /// </summary>
        public IsCoreProcessorConnected(string name, string value, IDevice device, ILogger logger)
            :base( name, device, logger)
        {
        }

        /// <summary>
        /// Implements Read Feature
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
                return;

            ItemCollection itemList = new ItemCollection();
            itemList.Add(new Item("DeviceTypeCodeForAttachedCore"));


            _Device.ReadAsync(new OperationContext { Priority = 0 }, itemList,
           delegate(ReadResponse readResponse)
           {
               // Initialization is signaled below even when no value came back.
               if (readResponse != null &&
                   readResponse.ResultCollection != null &&
                   readResponse.ResultCollection["DeviceTypeCodeForAttachedCore"].Value != null)
               {
                   UpdateResult(readResponse.ResultCollection);                   
               } 

               _IsInitialized = true;
               OnFeatureInitialized(_Name);
           });

           // This runs right after the read is queued. The cached value taken here can later be
           // overwritten by the read callback.
           IVariable DevTypeCoreDetailsContainer = _Device.GetOrCreateVariable("DeviceTypeCodeForAttachedCore");
           if (DevTypeCoreDetailsContainer != null)
           {
               if (DevTypeCoreDetailsContainer.Value != null)
               {
                   attachedCoreTypeCode = Convert.ToInt32(DevTypeCoreDetailsContainer.Value);
               }

               DevTypeCoreDetailsContainer.ValueChanged += new ValueChangedDelegate(OnValueChanged);
           }
        }

        /// <summary>
        /// Event to update the attached core device type code
        /// </summary>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Unlike UpdateResult, this conversion has no try/catch, so a value that cannot be
            // converted throws from the event.
            if (args != null && args.Value != null)
            {
                attachedCoreTypeCode =  Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// Updates the Result Variables
        /// </summary>
        /// <param name="itemValueResultCollection"></param>
        void UpdateResult(ItemValueResultCollection itemValueResultCollection)
        {
            // A conversion failure is logged and the previous code is kept.
            try
            {
                if (itemValueResultCollection.Contains("DeviceTypeCodeForAttachedCore"))
                {
                    ItemValueResult result = itemValueResultCollection["DeviceTypeCodeForAttachedCore"];

                    if (result != null && result.Value != null)
                    {
                        attachedCoreTypeCode = Convert.ToInt32(result.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured in DeviceTypeCodeForAttachedCore", ex);
            }
        }

        /// <summary>
        /// Checks for Enabled Feature
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            // Code 40 satisfies IsCoreProcessorConnected and IsCPConnected. Code 50 satisfies
            // IsCoreProcessorConnected and IsEnhancedCoreProcessorConnected. For example, with
            // code 50, IsCPConnected returns false.
            if (name == "IsCoreProcessorConnected")
            {
                //conditon for finding CP core processor and ECP core processor.
                //CP(40) and ECP(50).
                if (attachedCoreTypeCode == 40)
                    return true;
                else  if (attachedCoreTypeCode == 50)
                    return true;
                else
                    return false;  
            }
            else if (name == "IsEnhancedCoreProcessorConnected" && 
                attachedCoreTypeCode == 50)
            {
                return true; 
            }
            else if (name == "IsCPConnected" && attachedCoreTypeCode == 40)
            {
                return true;
            }
            else
            {
                // Unknown names, and known names whose code does not match, fall through to false.
                return false; 
            }
        }
    }
}
