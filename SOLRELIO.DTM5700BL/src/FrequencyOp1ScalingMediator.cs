/*
 * Picks which frequency output scaling layout is visible from the mode and scaling method values
 * delivered with a subscription. AfterSubscribe runs the base handling and then passes the
 * subscription result to FrequencyOutputScalingMethodSelect, which needs both values present and
 * non-null. When the mode equals Disabled, the scaling method chooses one of three method layouts.
 * Any other mode shows the FoModeNotZero layout instead. Each branch that acts shows one of the
 * four layouts and hides the other three.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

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
    /// This class <see cref="FrequencyOp1ScalingMediator"/> provides implementation of UI mediator for Frequency Output Mode control
    /// </summary>
    internal class FrequencyOp1ScalingMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public FrequencyOp1ScalingMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // Base subscription handling completes before the layouts are chosen.
            base.AfterSubscribe(sender, eventArgs);

            FrequencyOutputScalingMethodSelect(eventArgs);
        }

        private void FrequencyOutputScalingMethodSelect(SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // A missing response leaves the layouts unchanged, without logging.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }

            // All four conditions must hold, so a subscription that lacks either value leaves the
            // layouts as they are.
            if (eventArgs.Response.ResultCollection.Contains(Commands.FrequencyOutputProps.FrequencyOutputScalingMethod) &&
                eventArgs.Response.ResultCollection.Contains(Commands.FrequencyOutputProps.FrequencyOutputMode) &&
                eventArgs.Response.ResultCollection[Commands.FrequencyOutputProps.FrequencyOutputMode].Value != null &&
                eventArgs.Response.ResultCollection[Commands.FrequencyOutputProps.FrequencyOutputScalingMethod].Value != null)
            {
                SOLRELIO.Data.ItemValueResult scalingMethodResult = eventArgs.Response.ResultCollection[Commands.FrequencyOutputProps.FrequencyOutputScalingMethod];
                SOLRELIO.Data.ItemValueResult modeResult = eventArgs.Response.ResultCollection[Commands.FrequencyOutputProps.FrequencyOutputMode];


                if (scalingMethodResult != null && scalingMethodResult.Value != null)
                {
                    // This requires _DeviceWidget to be a WidgetController whose bindable item
                    // collection is set; otherwise the error is logged and nothing changes.
                    if ((_DeviceWidget as WidgetController).BindableItemCollection == null)
                    {
                        _Log.Error("FrequencyOp1ScalingMediator :: FrequencyOutputScalingMethodSelect : dataCollection value is NULL");
                        return;
                    }

                    var scalingIndex = Convert.ToUInt16(scalingMethodResult.Value);
                    // Convert.ToUInt16 throws for values that are negative, above 65535 or not
                    // numeric, so such a device value stops the handler before any layout changes.
                    var mode = Convert.ToUInt16(modeResult.Value);

                    SOLRELIO.Data.ItemValueResultCollection itemValueResultCollection = eventArgs.Response.ResultCollection;

                    if (itemValueResultCollection == null)
                    {
                        _Log.Error("FrequencyOp1ScalingMediator :: FrequencyOutputScalingMethodSelect : Result response value is NULL");
                        return;
                    }

                    var scalingmethod = itemValueResultCollection[Commands.FrequencyOutputProps.FrequencyOutputScalingMethod].Value.ToString();
                    var modeText = itemValueResultCollection[Commands.FrequencyOutputProps.FrequencyOutputMode].Value.ToString();


                    // The switch works on the text form of each value converted to Int16. For
                    // example, a scaling method value of 1 becomes the text "1" and then index 1,
                    // which is compared with the numeric values of the enum members.
                    var index = Convert.ToInt16(scalingmethod);

                    var modeState = Convert.ToInt16(modeText);
                    // Only the Disabled mode lets the scaling method decide the layout.
                    if (modeState==(int)Commands.FrequencyOutputProps.FrequencyOutputModeEnum.Disabled)
                    {
                        switch (index)
                        {
                            // An unrecognised scaling method leaves every layout as it was.
                            default:
                                break;

                            case (int)Commands.FrequencyOutputProps.FrequencyOutputScalingMethodEnum.Method0:
                                // Debug entries record which layout was chosen on each pass.
                                _Log.Debug("FrequencyOp1ScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethod0 layout ENABLED");
                                ShowOrHideLayout("FoScalingMethod0", true);
                                ShowOrHideLayout("FoScalingMethod1", false);
                                ShowOrHideLayout("FoScalingMethodNone", false);
                                ShowOrHideLayout("FoModeNotZero", false);


                                break;

                            case (int)Commands.FrequencyOutputProps.FrequencyOutputScalingMethodEnum.Method1:
                                _Log.Debug("FrequencyOp1ScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethod1 layout ENABLED");
                                ShowOrHideLayout("FoScalingMethod1", true);
                                ShowOrHideLayout("FoScalingMethod0", false);
                                ShowOrHideLayout("FoScalingMethodNone", false);
                                ShowOrHideLayout("FoModeNotZero", false);
                                break;

                            case (int)Commands.FrequencyOutputProps.FrequencyOutputScalingMethodEnum.None:
                                _Log.Debug("FrequencyOp1ScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethodNone layout ENABLED");
                                ShowOrHideLayout("FoScalingMethodNone", true);
                                ShowOrHideLayout("FoModeNotZero", false);
                                ShowOrHideLayout("FoScalingMethod0", false);
                                ShowOrHideLayout("FoScalingMethod1", false);

                                break;
                        }
                    }
                    else
                    {
                        // Any mode other than Disabled shows FoModeNotZero, whatever the scaling
                        // method is.
                        _Log.Debug("FrequencyOp1ScalingMediator :: FrequencyOutputScalingMethodSelect : FoModeNotZero layout ENABLED");
                        ShowOrHideLayout("FoModeNotZero", true);
                        ShowOrHideLayout("FoScalingMethodNone", false);
                        ShowOrHideLayout("FoScalingMethod0", false);
                        ShowOrHideLayout("FoScalingMethod1", false);
                    }


                }
            }
        }

        /// <summary>
        /// Sets the label of the PleaseWait text block to the string that the widget's resource
        /// provider returns for the given text. It does nothing if the widget, its device, or a
        /// text block with that name is missing.
        /// </summary>
        private void SetDisplayText(string text)
        {
            if (_DeviceWidget == null
                || _DeviceWidget.Device == null)
            {
                _Log.Error("FrequencyOp1ScalingMediator :: SetDisplayText : value is NULL");
                return;
            }

            SOLRELIO.Controls.StaticTextBlock control = _DeviceWidget.GetControl("PleaseWait") as SOLRELIO.Controls.StaticTextBlock;
            if (control != null)
            {
                control.SetLabelText(_DeviceWidget.ResourceProvider.GetString(text));
            }
        }

        /// <summary>
        /// A layout name with no matching control is skipped without logging, so a misspelled name
        /// fails silently.
        /// </summary>
        private void ShowOrHideLayout(string layout, bool value)
        {
            IControl control = _DeviceWidget.GetControl(layout);

            if (control == null)
            {
                return;
            }

            control.Visible = value;
        }
    }
}
