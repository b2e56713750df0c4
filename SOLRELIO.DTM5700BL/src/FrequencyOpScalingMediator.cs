/*
 * Keeps one of three frequency output scaling layouts visible to match the scaling method stored
 * in the device. Initialization, device value changes and user value changes each call
 * FrequencyOutputScalingMethodSelect after the base handling. That method reads the scaling method
 * asynchronously. Its callback shows the matching layout among FoScalingMethodZero,
 * FoScalingMethodOne and FoScalingNone and hides the other two.
 */
using System;
using System.Linq;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Controls;

using SOLRELIO.DeviceUI.Mediators;

using SOLRELIO.DTM5700DTM.Enums;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class <see cref="FrequencyOpScalingMediator"/> provides implementation of UI mediator for Frequency Output control
    /// </summary>
    internal class FrequencyOpScalingMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public FrequencyOpScalingMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method used to initialize panel
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs first, and then an initial read sets the starting layout.
            base.Initialize();

            FrequencyOutputScalingMethodSelect();
        }

        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // Every device value change starts a fresh read, whichever item changed.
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
            // User edits also start a read, so the layout follows the value the device returns
            // rather than the edited value in eventArgs.
            base.UserValueChanged(sender, eventArgs);

            FrequencyOutputScalingMethodSelect();
           
        }

        private void FrequencyOutputScalingMethodSelect()
        {
            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item(Commands.FrequencyOutputProps.FrequencyOutputScalingMethod));

            // _DeviceWidget and its Device must be set when this runs, because only the callback
            // checks them.
            _DeviceWidget.Device.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, itemCollection,
            delegate (SOLRELIO.Client.ReadResponse readResponse)
            {
                // The callback rechecks the widget and device because it runs after the read
                // completes; missing data is logged at debug level only.
                if (_DeviceWidget == null
                || _DeviceWidget.Device == null
                || readResponse == null
                || readResponse.ResultCollection == null
                || !readResponse.ResultCollection.Contains(Commands.FrequencyOutputProps.FrequencyOutputScalingMethod))
                {
                    _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : Failed to FrequencyOutputScalingMethod value");
                    return;
                }

                var itemValueResultCollection = readResponse.ResultCollection;

                // The presence test repeats the one above, and the added condition here rejects a
                // null value.
                if (!itemValueResultCollection.Contains(Commands.FrequencyOutputProps.FrequencyOutputScalingMethod)
                    || itemValueResultCollection[Commands.FrequencyOutputProps.FrequencyOutputScalingMethod].Value == null)
                {
                    _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : Failed to FrequencyOutputScalingMethod value");
                    return;
                }
                else
                {
                    // The value becomes text and then an Int16, so a value of 1 becomes "1" and
                    // then 1 before it is matched against the enum members. Non-numeric text makes
                    // Convert.ToInt16 throw.
                    var index = Convert.ToInt16(itemValueResultCollection[Commands.FrequencyOutputProps.FrequencyOutputScalingMethod].Value.ToString());

                    switch (index)
                    {
                        // An unrecognised method leaves the layouts unchanged.
                        default:
                            break;

                        case (int)Commands.FrequencyOutputProps.FrequencyOutputScalingMethodEnum.Method0:
                            _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethodZero layout ENABLED");
                            ShowOrHideLayout("FoScalingMethodZero", true);
                            ShowOrHideLayout("FoScalingMethodOne", false);
                            ShowOrHideLayout("FoScalingNone", false);
                            break;

                        case (int)Commands.FrequencyOutputProps.FrequencyOutputScalingMethodEnum.Method1:
                            _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethodOne layout ENABLED");
                            ShowOrHideLayout("FoScalingMethodOne", true);
                            ShowOrHideLayout("FoScalingMethodZero", false);
                            ShowOrHideLayout("FoScalingNone", false);
                            break;

                        case (int)Commands.FrequencyOutputProps.FrequencyOutputScalingMethodEnum.None:
                            _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingNone layout ENABLED");
                            ShowOrHideLayout("FoScalingNone", true);
                            ShowOrHideLayout("FoScalingMethodOne", false);
                            ShowOrHideLayout("FoScalingMethodZero", false);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// A missing layout control is logged as an error and otherwise ignored, so the other
        /// layouts in the same branch are still updated.
        /// </summary>
        private void ShowOrHideLayout(string layout, bool value)
        {
            IControl control = _DeviceWidget.GetControl(layout);

            if (control == null)
            {
                _Log.Error("FrequencyOpScalingMediator :: ShowOrHideLayout : verification is NULL");
                return;
            }

            control.Visible = value;
        }
    }
}
