/*
 * Reads seven inventory label tags from the connected device and writes each trimmed value as the
 * label of a matching text control on the widget. AfterSubscribe and InitializeSubscription run
 * the same flow: call the base class, check that _DeviceWidget and its Device exist, send one
 * asynchronous read for all seven items, and pass each value to SetDynamicLabel in the read
 * callback. The tag-to-control mapping is fixed: Totalizer8InvDevicelabel through
 * Totalizer14InvDevicelabel go to ConfigInventry1 through ConfigInventry7, so tag number N lands
 * on control N minus 7. The state shared between the methods is the inherited _DeviceWidget and
 * the logger in _Log.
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
    /// Keeps no state of its own; each entry point does useful work only when the inherited
    /// _DeviceWidget and its Device are non-null at call time, and otherwise logs and returns.
    /// </summary>
    internal class InventoryDynamicLabelMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Passes every argument to the base constructor and then assigns the same logger to _Log,
        /// which every log call in this class writes through.
        /// </summary>
        public InventoryDynamicLabelMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Refreshes all seven inventory labels after the base subscription handling. The labels
        /// are set in the read callback, so they are not necessarily updated by the time this
        /// method returns.
        /// </summary>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // Base handling runs before the check, so the check sees _DeviceWidget as it stands
            // after that call.
            base.AfterSubscribe(sender, eventArgs);


            // Without a widget or device there is nothing to read from or write to, so the method
            // logs an error and leaves every label unchanged.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(string.Format("InventoryDynamicLabelMediator :: AfterSubscribe : verification value is NULL"));
                return;
            }

            // One collection holds all seven tag names, so a single read request fetches them
            // together. The callback needs every one of them to be present.
            ItemCollection items = new ItemCollection();

            items.Add(new Item("Totalizer8InvDevicelabel"));
            items.Add(new Item("Totalizer9InvDevicelabel"));
            items.Add(new Item("Totalizer10InvDevicelabel"));
            items.Add(new Item("Totalizer11InvDevicelabel"));
            items.Add(new Item("Totalizer12InvDevicelabel"));
            items.Add(new Item("Totalizer13InvDevicelabel"));
            items.Add(new Item("Totalizer14InvDevicelabel"));

            // The delegate is the completion callback for this read. The context passes Priority 0
            // as written.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0 }, items, delegate(ReadResponse readResponse)
            {
                // Checked again inside the callback because it runs when the read completes. The
                // widget state is tested at that moment rather than relying on the check made
                // before the request.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error(string.Format("InventoryDynamicLabelMediator :: AfterSubscribe : verification value is NULL"));
                    return;
                }

                // All or nothing: the status must be good and all seven tags must be present,
                // otherwise no label is updated and only a debug message is written. For example,
                // a response holding six of the seven tags leaves all seven controls as they were.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status)
                    && readResponse.ResultCollection.Contains("Totalizer8InvDevicelabel") 
                    && readResponse.ResultCollection.Contains("Totalizer9InvDevicelabel") 
                    && readResponse.ResultCollection.Contains("Totalizer10InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer11InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer12InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer13InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer14InvDevicelabel"))
                {
                    // Fixes the order in which labels are written, from tag 8 to tag 14. Each
                    // entry matches exactly one case below, so every control is set once per good
                    // response.
                    string[] tagsList = new string[]
                           { "Totalizer8InvDevicelabel","Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel",
                               "Totalizer11InvDevicelabel","Totalizer12InvDevicelabel","Totalizer13InvDevicelabel",
                               "Totalizer14InvDevicelabel"};

                    foreach (var tag in tagsList)
                    {
                        // Maps each tag to its control. There is no default branch, so an entry
                        // added to tagsList without a matching case would be passed over with no
                        // log.
                        switch (tag)
                        {
                            case "Totalizer8InvDevicelabel":

                                // The value is converted to text and trimmed at both ends, so a
                                // device value of "  Tank A  " becomes the label "Tank A".
                                string uiData1 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData1, "ConfigInventry1");

                                break;

                            case "Totalizer9InvDevicelabel":

                                string uiData2 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData2, "ConfigInventry2");

                                break;

                            case "Totalizer10InvDevicelabel":

                                string uiData3 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData3, "ConfigInventry3");
                                break;

                            case "Totalizer11InvDevicelabel":

                                string uiData4 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData4, "ConfigInventry4");

                                break;

                            case "Totalizer12InvDevicelabel":

                                string uiData5 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData5, "ConfigInventry5");

                                break;

                            case "Totalizer13InvDevicelabel":

                                string uiData6 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData6, "ConfigInventry6");

                                break;

                            case "Totalizer14InvDevicelabel":
                                string uiData7 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData7, "ConfigInventry7");

                                break;


                        }
                    }

                }
                else
                {
                    // Reached for a null response, a null result collection, a non-good status or
                    // any missing tag. The log does not tell these cases apart.
                    _Log.Debug(string.Format("InventoryDynamicLabelMediator :: AfterSubscribe : Failed to get verification value"));
                }
            });
        }

        /// <summary>
        /// Runs the same read-and-label flow as AfterSubscribe when the subscription is set up, and
        /// only the log text differs. A change to the tag or control mapping has to be made in both
        /// methods.
        /// </summary>
        public override void InitializeSubscription()
        {
            // The base call runs first here too, before the widget and device guard.
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(string.Format("InventoryDynamicLabelMediator :: InitializeSubscription : verification value is NULL"));
                return;
            }

            ItemCollection items = new ItemCollection();

            items.Add(new Item("Totalizer8InvDevicelabel"));
            items.Add(new Item("Totalizer9InvDevicelabel"));
            items.Add(new Item("Totalizer10InvDevicelabel"));
            items.Add(new Item("Totalizer11InvDevicelabel"));
            items.Add(new Item("Totalizer12InvDevicelabel"));
            items.Add(new Item("Totalizer13InvDevicelabel"));
            items.Add(new Item("Totalizer14InvDevicelabel"));

            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0 }, items, delegate(ReadResponse readResponse)
            {
                // Rechecked when the read completes, as in AfterSubscribe.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error(string.Format("InventoryDynamicLabelMediator :: InitializeSubscription : verification value is NULL"));
                    return;
                }

                // The same all-or-nothing condition applies: one missing tag or a non-good status
                // leaves every inventory label unchanged.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status)
                    && readResponse.ResultCollection.Contains("Totalizer8InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer9InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer10InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer11InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer12InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer13InvDevicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer14InvDevicelabel"))
                {
                    string[] tagsList = new string[]
                           { "Totalizer8InvDevicelabel","Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel",
                               "Totalizer11InvDevicelabel","Totalizer12InvDevicelabel","Totalizer13InvDevicelabel",
                               "Totalizer14InvDevicelabel"};

                    foreach (var tag in tagsList)
                    {
                        switch (tag)
                        {
                            case "Totalizer8InvDevicelabel":

                                // Uses the same mapping as AfterSubscribe:
                                // Totalizer8InvDevicelabel goes to ConfigInventry1, up to
                                // Totalizer14InvDevicelabel, which goes to ConfigInventry7.
                                string uiData1 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData1, "ConfigInventry1");

                                break;

                            case "Totalizer9InvDevicelabel":

                                string uiData2 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData2, "ConfigInventry2");

                                break;

                            case "Totalizer10InvDevicelabel":

                                string uiData3 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData3, "ConfigInventry3");
                                break;

                            case "Totalizer11InvDevicelabel":

                                string uiData4 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData4, "ConfigInventry4");

                                break;

                            case "Totalizer12InvDevicelabel":

                                string uiData5 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData5, "ConfigInventry5");

                                break;

                            case "Totalizer13InvDevicelabel":

                                string uiData6 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData6, "ConfigInventry6");

                                break;

                            case "Totalizer14InvDevicelabel":
                                string uiData7 = readResponse.ResultCollection[tag].Value.ToString().Trim();
                                SetDynamicLabel(uiData7, "ConfigInventry7");

                                break;


                        }
                    }

                }
                else
                {
                    // Logged at debug level for the same failed-read cases as in AfterSubscribe.
                    _Log.Debug(string.Format("InventoryDynamicLabelMediator :: InitializeSubscription : Failed to get verification value"));
                }
            });
        }

        /// <summary>
        /// Writes one label onto a named control. Both failure paths log the same message and
        /// return, so an unknown control name and a control of the wrong type look the same in the
        /// log.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            // Precondition: _DeviceWidget is non-null. Both callers reach this only after their
            // widget and device checks pass.
            IControl control = _DeviceWidget.GetControl(controlName);

            if (control == null)
            {
                _Log.Error(string.Format("InventoryDynamicLabelMediator :: SetDynamicLabel : verification value is NULL"));
                return;
            }

            // Only a TextControl gets SetLabel here, so a control of any other type under this
            // name is logged and skipped.
            TextControl scanTextControl = control as TextControl;

            if (scanTextControl == null)
            {
                _Log.Error(string.Format("InventoryDynamicLabelMediator :: SetDynamicLabel : verification value is NULL"));
                return;
            }

            // Sets the visible label to the trimmed device value exactly as passed in, including
            // an empty string if the device returned only spaces.
            scanTextControl.SetLabel(label);
        }
    }
}
