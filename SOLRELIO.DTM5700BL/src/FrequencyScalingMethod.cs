/*
 * Shows the frequency input items that belong to the scaling method stored in the device and hides
 * the rest. Initialization, device value changes and user value changes all end in
 * FrequencyOutputScalingMethodSelect, which reads the frequency input scaling method
 * asynchronously. Its callback maps method F to the factor and flow rate items, F1 to pulses per
 * unit, and F2 to units per pulse. It hides the remaining items of those four.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM5700DTM.Enums;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class <see cref="FrequencyScalingMethod"/> handle FrequencyInput of controller  functionality
    /// </summary>
    internal class FrequencyScalingMethod : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public FrequencyScalingMethod(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method used to initialize panel
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs first, and then the first read sets the item visibility.
            base.Initialize();

            FrequencyOutputScalingMethodSelect();
        }

        /// <summary>
        /// This method used to validate Frequency Input Scaling Method
        /// </summary>
        /// <param name="sender">instance of the class in COntrol.xml file</param>
        /// <param name="eventArgs">value of the controler</param>
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // Any device value change starts a new read, not only a change to the scaling method.
            base.DeviceValueChanged(sender, eventArgs);

            FrequencyOutputScalingMethodSelect();
        }


        /// <summary>
        /// This method used to Value changed for control button or text field value changes
        /// </summary>
        /// <param name="sender">instance of the class in COntrol.xml file</param>
        /// <param name="eventArgs">value of the controler</param>
        /// <remarks>This implementation performs custom action value changes</remarks>
        public override void UserValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // A user change also starts a read, so visibility follows the value the device
            // returns.
            base.UserValueChanged(sender, eventArgs);

            FrequencyOutputScalingMethodSelect();
        }

        private void FrequencyOutputScalingMethodSelect()
        {
            // This check guards the ReadAsync call itself, which needs the widget's Device.
            if (_DeviceWidget == null
                || _DeviceWidget.Device == null)
            {
                _Log.Error("FrequencyScalingMethod :: FrequencyOutputScalingMethodSelect : value is NULL");
                return;
            }

            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item(Commands.FrequencyInputProps.FrequencyInputScalingMethod));

            _DeviceWidget.Device.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, itemCollection,
               delegate (SOLRELIO.Client.ReadResponse readResponse)
               {
                   // The widget is checked again in the callback, which runs when the read
                   // completes.
                   if (_DeviceWidget == null
                   || _DeviceWidget.Device == null
                   || readResponse == null
                   || readResponse.ResultCollection == null)
                   {
                       _Log.Error("FrequencyScalingMethod :: FrequencyOutputScalingMethodSelect : value is NULL");

                       return;
                   }

                   var itemValueResultCollection = readResponse.ResultCollection;

                   if (!itemValueResultCollection.Contains(Commands.FrequencyInputProps.FrequencyInputScalingMethod)
                       || itemValueResultCollection[Commands.FrequencyInputProps.FrequencyInputScalingMethod].Value == null)
                   {
                       _Log.Error("FrequencyScalingMethod :: FrequencyOutputScalingMethodSelect : results is Null");
                       return;
                   }
                   else
                   {
                       // For example, a returned value of 2 becomes the text "2" and then Int16 2,
                       // which is compared with the numeric value of each method member. Text that
                       // is not a whole number makes Convert.ToInt16 throw.
                       var index = Convert.ToInt16(itemValueResultCollection[Commands.FrequencyInputProps.FrequencyInputScalingMethod].Value.ToString());

                       switch (index)
                       {
                           // Methods outside the three listed leave all four items as they were.
                           default:
                               break;

                           case (int)Commands.FrequencyInputProps.FrequencyInputScalingMethodEnum.FreqInputMethodF:
                               // Each case shows its own items in one call and hides the other
                               // items of the four in a second call, so every listed item ends in
                               // a known state.
                               _DeviceWidget.ShowOrHideItems(true, Commands.FrequencyInputProps.FrequencyInputFactor, Commands.FrequencyInputProps.FrequencyInputFlowrate);
                               _DeviceWidget.ShowOrHideItems(false, Commands.FrequencyInputProps.FrequencyInputPulsesPerUnit, Commands.FrequencyInputProps.FrequencyInputUnitsPerPulse);
                               break;

                           case (int)Commands.FrequencyInputProps.FrequencyInputScalingMethodEnum.FreqInputMethodF1:
                               _DeviceWidget.ShowOrHideItems(true, Commands.FrequencyInputProps.FrequencyInputPulsesPerUnit);
                               _DeviceWidget.ShowOrHideItems(false, Commands.FrequencyInputProps.FrequencyInputFactor, Commands.FrequencyInputProps.FrequencyInputFlowrate, Commands.FrequencyInputProps.FrequencyInputUnitsPerPulse);
                               break;

                           case (int)Commands.FrequencyInputProps.FrequencyInputScalingMethodEnum.FreqInputMethodF2:
                               _DeviceWidget.ShowOrHideItems(true, Commands.FrequencyInputProps.FrequencyInputUnitsPerPulse);
                               _DeviceWidget.ShowOrHideItems(false, Commands.FrequencyInputProps.FrequencyInputFactor, Commands.FrequencyInputProps.FrequencyInputFlowrate, Commands.FrequencyInputProps.FrequencyInputPulsesPerUnit);
                               break;
                       }
                   }
               });
        }
    }
}
