/*
 * Turns the five boolean results of a subscription response into PASS/FAIL text and failure
 * indicators on a device widget page. The widget host calls AfterSubscribe, which first requires
 * an attached device widget and then lets the base class handle the subscription. It then reads
 * the result collection and handles the checks in a fixed order, 0 to 4. Each check's result key,
 * failure indicator name and label name are hard-coded strings, so all three must match the widget
 * definition.
 */
namespace SOLRELIO.DTMOrion
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// Mediator for the KDV result page. For each of five check results it shows PASS or FAIL, and
    /// on failure shows that check's failure indicator.
    /// </summary>
    public class KDVResultPageMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Hands every argument to WidgetMediatorBase unchanged and also keeps the logger for the
        /// error messages written in AfterSubscribe.
        /// </summary>
        public KDVResultPageMediator(string name, IWidgetController widgetController, WidgetDefinition widgetDefinition, ILogger logger)
                        : base(name, widgetController, widgetDefinition, logger)
        {            
            // _Log is the only logger used in this class, so it must be set before the first
            // subscription event.
            _Log = logger;
        }

        /// <summary>
        /// Performs operations after subscribing to widget items.        
        /// </summary>     
        /// <param name="sender">Sender object that raise event</param>
        /// <param name="eventArgs"><see cref="SubscriptionEvent"/> object that hold information related to subscription event</param>       
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Every later step calls _DeviceWidget.GetControl, so the event is ignored when the
            // widget or its Device is missing; nothing is logged in that case.
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
                return;

            // The base subscription handling only runs when a device widget is attached.
            base.AfterSubscribe(sender, eventArgs);
           
            // A response without a result collection updates no control, and any PASS/FAIL text or
            // indicator set by an earlier event stays as it was.
            if (eventArgs.Response != null && eventArgs.Response.ResultCollection != null)
            {
                // The result keys carry an index prefix, 0_ to 4_, that matches the N in the
                // KDV_bitNFailed indicator names used below.
                ItemValueResultCollection result = eventArgs.Response.ResultCollection;
               
                // Each result item is a boolean out-of-range flag: true is FAIL and false is PASS.
                // A missing or null result leaves that check's display unchanged.
                if (result.Contains("0_CorrectedTimePeriodAverageOutofRange") && result["0_CorrectedTimePeriodAverageOutofRange"].Value != null)
                {
                    // Convert.ToBoolean accepts bool values, the strings "True"/"False" in any
                    // letter case, and numbers. For example, 1 gives true (FAIL) and 0 gives false
                    // (PASS), while a string such as "abc" throws a FormatException that leaves
                    // the method.
                    bool faultStatus = Convert.ToBoolean(result["0_CorrectedTimePeriodAverageOutofRange"].Value);
                    // On failure the indicator is handled before the label, so a missing indicator
                    // also stops this check's own label from changing.
                    if (faultStatus)
                    {
                        // Control lookup is by name on the device widget; the indicator name and
                        // the label name differ for each check.
                        var failedIndicator = _DeviceWidget.GetControl("KDV_bit0Failed");
                        if (failedIndicator != null)
                        {
                            // This method only ever shows the indicator. A later event with a
                            // false value changes the label to PASS but does not hide an indicator
                            // that was already shown.
                            _DeviceWidget.ShowControl(failedIndicator);
                        }
                        else
                        {
                            // A missing failure indicator ends the whole method, so any checks
                            // after this one are left without PASS/FAIL text.
                            _Log.Error("KDVResultPageMediator :: AfterSubscribe : KDV_bit0Failed variable is NULL. Returning NULL");
                            // Checks that came earlier have already been updated by this point.
                            // For example, if check 2's indicator is missing, checks 0 and 1 are
                            // updated, but checks 2, 3 and 4 keep their old state.
                            return;
                        }
                    }

                    // Unlike the indicator, a missing label is skipped with no log and no return,
                    // so later checks still run.
                    var resultLabel = _DeviceWidget.GetControl("CorrectedTimePeriodAverageOutofRange");
                    if (resultLabel != null)
                    {
                        // Assumes the label is a StaticTextBlock; another control type makes
                        // labelControl null and SetLabelText throws.
                        StaticTextBlock labelControl = resultLabel as StaticTextBlock;
                        // The text comes from resource keys, not literals, so the words shown
                        // depend on the device's ResourceProvider.
                        if (!faultStatus)
                        {
                            labelControl.SetLabelText(Device.ResourceProvider.GetString("res_PASS"));
                        }
                        else
                        {
                            labelControl.SetLabelText(Device.ResourceProvider.GetString("res_FAIL"));
                        }
                    }
                }

              // Same pattern for check 1: stability of the corrected time average.
              if (result.Contains("1_CorrectedTimeStabilityAverageOutofRange") && result["1_CorrectedTimeStabilityAverageOutofRange"].Value != null)
                {
                    // Check 1 is converted independently, so a fault in check 0 does not affect
                    // its PASS/FAIL result.
                    bool faultStatus = Convert.ToBoolean(result["1_CorrectedTimeStabilityAverageOutofRange"].Value);
                    if (faultStatus)
                    {
                        // Same lookup as check 0, using the bit 1 indicator name.
                        var failedIndicator = _DeviceWidget.GetControl("KDV_bit1Failed");
                        if (failedIndicator != null)
                        {
                            _DeviceWidget.ShowControl(failedIndicator);
                        }
                        else
                        {
                            _Log.Error("KDVResultPageMediator :: AfterSubscribe : KDV_bit1Failed variable is NULL. Returning NULL");
                            // Returning here skips checks 2 to 4 as well as this check's label.
                            return;
                        }
                    }

                    // Reached on PASS, or on FAIL once the indicator has been shown.
                    var resultLabel = _DeviceWidget.GetControl("CorrectedTimeStabilityAverageOutofRange");
                    if (resultLabel != null)
                    {
                        StaticTextBlock labelControl = resultLabel as StaticTextBlock;
                        if (!faultStatus)
                        {
                            labelControl.SetLabelText(Device.ResourceProvider.GetString("res_PASS"));
                        }
                        else
                        {
                            labelControl.SetLabelText(Device.ResourceProvider.GetString("res_FAIL"));
                        }
                    }
                }

              // Same pattern for check 2: temperature stability average.
              if (result.Contains("2_TemperatureStabilityAverageOutofRange") && result["2_TemperatureStabilityAverageOutofRange"].Value != null)
                {
                    // Check 2, the temperature stability average, follows the same true-is-FAIL
                    // rule.
                    bool faultStatus = Convert.ToBoolean(result["2_TemperatureStabilityAverageOutofRange"].Value);
                    if (faultStatus)
                    {
                        // Only the bit 2 indicator is looked up here; the other indicators are
                        // left as they were.
                        var failedIndicator = _DeviceWidget.GetControl("KDV_bit2Failed");
                        if (failedIndicator != null)
                        {
                            _DeviceWidget.ShowControl(failedIndicator);
                        }
                        else
                        {
                            _Log.Error("KDVResultPageMediator :: AfterSubscribe : KDV_bit2Failed variable is NULL. Returning NULL");
                            return;
                        }
                    }

                    // The label name is the result key without its index prefix, the same as for
                    // the other checks.
                    var resultLabel = _DeviceWidget.GetControl("TemperatureStabilityAverageOutofRange");
                    if (resultLabel != null)
                    {
                        StaticTextBlock labelControl = resultLabel as StaticTextBlock;
                        if (!faultStatus)
                        {
                            labelControl.SetLabelText(Device.ResourceProvider.GetString("res_PASS"));
                        }
                        else
                        {
                            labelControl.SetLabelText(Device.ResourceProvider.GetString("res_FAIL"));
                        }
                    }
                }

              // Same pattern for check 3: drive gain stability average.
              if (result.Contains("3_DriveGainStabilityAverageOutofRange") && result["3_DriveGainStabilityAverageOutofRange"].Value != null)
              {
                  // Check 3 runs only if no earlier failed check returned because its indicator
                  // was missing.
                  bool faultStatus = Convert.ToBoolean(result["3_DriveGainStabilityAverageOutofRange"].Value);
                  if (faultStatus)
                  {
                      // Same lookup as check 0, using the bit 3 indicator name.
                      var failedIndicator = _DeviceWidget.GetControl("KDV_bit3Failed");
                      if (failedIndicator != null)
                      {
                          _DeviceWidget.ShowControl(failedIndicator);
                      }
                      else
                      {
                          _Log.Error("KDVResultPageMediator :: AfterSubscribe : KDV_bit3Failed variable is NULL. Returning NULL");
                          return;
                      }
                  }

                  // As with the other checks, a missing label skips this check's text and moves on
                  // to check 4.
                  var resultLabel = _DeviceWidget.GetControl("DriveGainStabilityAverageOutofRange");
                  if (resultLabel != null)
                  {
                      StaticTextBlock labelControl = resultLabel as StaticTextBlock;
                      if (!faultStatus)
                      {
                          labelControl.SetLabelText(Device.ResourceProvider.GetString("res_PASS"));
                      }
                      else
                      {
                          labelControl.SetLabelText(Device.ResourceProvider.GetString("res_FAIL"));
                      }
                  }
              }

              // Same pattern for check 4; its error log text names bit3 although the control
              // checked is KDV_bit4Failed.
              if (result.Contains("4_CaseTempStabilityAverageOutofRange") && result["4_CaseTempStabilityAverageOutofRange"].Value != null)
              {
                  // Check 4 is the last one, so a return inside this block skips only its own
                  // label.
                  bool faultStatus = Convert.ToBoolean(result["4_CaseTempStabilityAverageOutofRange"].Value);
                  if (faultStatus)
                  {
                      // A missing bit 4 indicator logs an error and ends the method before this
                      // check's label is set.
                      var failedIndicator = _DeviceWidget.GetControl("KDV_bit4Failed");
                      if (failedIndicator != null)
                      {
                          _DeviceWidget.ShowControl(failedIndicator);
                      }
                      else
                      {
                          _Log.Error("KDVResultPageMediator :: AfterSubscribe : KDV_bit3Failed variable is NULL. Returning NULL");
                          return;
                      }
                  }

                  // The label is found by name in the same way as for checks 0 to 3.
                  var resultLabel = _DeviceWidget.GetControl("CaseTempStabilityAverageOutofRange");
                  if (resultLabel != null)
                  {
                      StaticTextBlock labelControl = resultLabel as StaticTextBlock;
                      if (!faultStatus)
                      {
                          // The PASS and FAIL strings are fetched again for each check and are not
                          // cached.
                          labelControl.SetLabelText(Device.ResourceProvider.GetString("res_PASS"));
                      }
                      else
                      {
                          labelControl.SetLabelText(Device.ResourceProvider.GetString("res_FAIL"));
                      }
                  }
              }
            }
        }

    }
}
