/*
 * Reads seven totalizer label tags from the device and shows each trimmed value as the label of a
 * text control on the widget. AfterSubscribe and InitializeSubscription each call the base class,
 * check for a widget and a device, send one asynchronous read for all seven tags, and hand each
 * value to SetDynamicLabel in the completion callback. The numbers stay aligned in the mapping:
 * Totalizer1Devicelabel goes to ConfigTotalizer1, and so on through Totalizer7Devicelabel to
 * ConfigTotalizer7. The only shared state is the inherited _DeviceWidget and the logger in _Log.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Linq;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Holds no fields of its own. Work happens only while the inherited _DeviceWidget and its
    /// Device are non-null, and otherwise each entry point logs and returns.
    /// </summary>
    internal class TotalizerDynamicLabelMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Hands every argument to the base constructor and then stores the logger in _Log for the
        /// log calls below.
        /// </summary>
        public TotalizerDynamicLabelMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Updates all seven totalizer labels after base subscription handling. The updates happen
        /// in the read callback, not necessarily before this method returns.
        /// </summary>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // The base call comes first, so the guard below tests _DeviceWidget after that call.
            base.AfterSubscribe(sender, eventArgs);

            // A missing widget or device is logged as an error here, while InitializeSubscription
            // logs the same case at debug level.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(string.Format("TotalizerDynamicLabelMediator :: AfterSubscribe :verification value is NULL"));
                return;
            }

            // The seven tag names go into one request so that they arrive together. The callback
            // requires all of them to be present.
            ItemCollection items = new ItemCollection();

            items.Add(new Item("Totalizer1Devicelabel"));
            items.Add(new Item("Totalizer2Devicelabel"));
            items.Add(new Item("Totalizer3Devicelabel"));
            items.Add(new Item("Totalizer4Devicelabel"));
            items.Add(new Item("Totalizer5Devicelabel"));
            items.Add(new Item("Totalizer6Devicelabel"));
            items.Add(new Item("Totalizer7Devicelabel"));

            // The delegate runs when the read completes. Priority 0 is passed as written.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0 }, items, delegate(ReadResponse readResponse)
            {
                // Tested again at completion time because the callback runs later than the guard
                // above.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error(string.Format("TotalizerDynamicLabelMediator :: AfterSubscribe :verification value is NULL"));
                    return;
                }

                // Every label is updated or none is: a non-good status, a null collection or a
                // single absent tag skips all seven and writes only a debug line.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status)
                    && readResponse.ResultCollection.Contains("Totalizer1Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer2Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer3Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer4Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer5Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer6Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {
                    // Sets the write order from tag 1 to tag 7. Each name has exactly one case
                    // below, so each control is set once per good response.
                    string[] tagsList = new string[]
                           { "Totalizer1Devicelabel","Totalizer2Devicelabel", "Totalizer3Devicelabel",
                               "Totalizer4Devicelabel","Totalizer5Devicelabel","Totalizer6Devicelabel",
                               "Totalizer7Devicelabel"};

                    foreach (var tag in tagsList)
                    {
                        // There is no default branch, so a tag added to the array without a case
                        // is skipped with no log.
                        switch (tag)
                        {
                            case "Totalizer1Devicelabel":

                                string uiData1 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData1, "ConfigTotalizer1");

                                break;

                            case "Totalizer2Devicelabel":

                                string uiData2 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData2, "ConfigTotalizer2");

                                break;

                            case "Totalizer3Devicelabel":

                                string uiData3 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData3, "ConfigTotalizer3");
                                break;

                            case "Totalizer4Devicelabel":

                                string uiData4 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData4, "ConfigTotalizer4");
                               
                                break;

                            case "Totalizer5Devicelabel":

                                string uiData5 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData5, "ConfigTotalizer5");
                               
                                break;

                            case "Totalizer6Devicelabel":

                                string uiData6 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData6, "ConfigTotalizer6");
                               
                                break;

                            case "Totalizer7Devicelabel":
                                string uiData7 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData7, "ConfigTotalizer7");

                                break;


                        }
                    }

                }
                else
                {
                    // Covers every failed-read case together: null response, null collection,
                    // non-good status or an absent tag.
                    _Log.Debug(string.Format("TotalizerDynamicLabelMediator :: AfterSubscribe : Failed to get verification value"));
                }
            });
        }

        /// <summary>
        /// Repeats the AfterSubscribe flow when the subscription is set up. Its null cases are
        /// logged at debug level instead of error, and the tag-to-control mapping must be kept
        /// identical in both methods.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Guard after the base call. The early return leaves the labels untouched.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Debug(string.Format("TotalizerDynamicLabelMediator :: InitializeSubscription : verification value is NULL"));
                return;
            }

            // Requests the same seven tags as AfterSubscribe.
            ItemCollection items = new ItemCollection();

            items.Add(new Item("Totalizer1Devicelabel"));
            items.Add(new Item("Totalizer2Devicelabel"));
            items.Add(new Item("Totalizer3Devicelabel"));
            items.Add(new Item("Totalizer4Devicelabel"));
            items.Add(new Item("Totalizer5Devicelabel"));
            items.Add(new Item("Totalizer6Devicelabel"));
            items.Add(new Item("Totalizer7Devicelabel"));

            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0 }, items, delegate(ReadResponse readResponse)
            {

                // Rechecked when the read completes.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Debug(string.Format("TotalizerDynamicLabelMediator :: InitializeSubscription : verification value is NULL"));
                    return;
                }

                // Same all-or-nothing test as in AfterSubscribe.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status)
                    && readResponse.ResultCollection.Contains("Totalizer1Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer2Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer3Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer4Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer5Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer6Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {
                    // Same order and the same one-to-one mapping as in AfterSubscribe.
                    string[] tagsList = new string[]
                           { "Totalizer1Devicelabel","Totalizer2Devicelabel", "Totalizer3Devicelabel",
                               "Totalizer4Devicelabel","Totalizer5Devicelabel","Totalizer6Devicelabel",
                               "Totalizer7Devicelabel"};

                    foreach (var tag in tagsList)
                    {
                        switch (tag)
                        {
                            case "Totalizer1Devicelabel":

                                // Totalizer1Devicelabel goes to ConfigTotalizer1, and each later
                                // tag goes to the control with the same number.
                                string uiData1 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData1, "ConfigTotalizer1");

                                break;

                            case "Totalizer2Devicelabel":

                                string uiData2 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData2, "ConfigTotalizer2");

                                break;

                            case "Totalizer3Devicelabel":

                                string uiData3 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData3, "ConfigTotalizer3");
                                break;

                            case "Totalizer4Devicelabel":

                                string uiData4 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData4, "ConfigTotalizer4");

                                break;

                            case "Totalizer5Devicelabel":

                                string uiData5 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData5, "ConfigTotalizer5");

                                break;

                            case "Totalizer6Devicelabel":

                                string uiData6 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData6, "ConfigTotalizer6");

                                break;

                            case "Totalizer7Devicelabel":
                                string uiData7 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData7, "ConfigTotalizer7");

                                break;


                        }
                    }

                }
                else
                {
                    // One debug message for all the failure cases, with no detail on which
                    // condition failed.
                    _Log.Debug(string.Format("TotalizerDynamicLabelMediator :: InitializeSubscription : Failed to get verification value"));
                }

            });
        }

        /// <summary>
        /// Applies one label to a named control. Both failures use one debug message, so an unknown
        /// name and a control that is not a TextControl cannot be told apart in the log.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            // Precondition: _DeviceWidget is non-null. Both callers reach this only after their
            // own checks pass.
            IControl control = _DeviceWidget.GetControl(controlName);

            if (control == null)
            {
                _Log.Debug(string.Format("TotalizerDynamicLabelMediator :: SetDynamicLabel : verification value is NULL"));
                return;
            }

            // Only a TextControl gets the label, and any other control type is logged and skipped.
            TextControl scanTextControl = control as TextControl;

            if (scanTextControl == null)
            {
                _Log.Debug(string.Format("TotalizerDynamicLabelMediator :: SetDynamicLabel : verification value is NULL"));
                return;
            }

            // Shows the trimmed device text as passed in, including an empty string when the
            // device value was only spaces.
            scanTextControl.SetLabel(label);
        }

    }
}
