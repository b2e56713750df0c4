/*
 * Fills seven text controls on a device widget with label strings read from the device.
 * AfterSubscribe and InitializeSubscription each build the same seven-item read and send it
 * through the widget's asynchronous I/O. When the read completes, the callback passes each trimmed
 * value to SetDynamicLabel together with the control that value belongs to. Labels are written
 * only when the response status is good and all seven items came back; otherwise a debug line is
 * logged. Both paths need _DeviceWidget and its Device to be set, and they check this before
 * issuing the read and again inside the callback.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;

    public class DITotalizerLabelMediator : WidgetMediatorBase
    {
        #region Constructors
        /// <summary>
        /// Keeps the logger in _Log so that both read callbacks and SetDynamicLabel can log after
        /// the constructor has returned.
        /// </summary>
        public DITotalizerLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Called after widget subscribe
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="eventArgs">The subscription event</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handling runs first, so the label read is issued only after the base class
            // has processed the subscription event.
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and device there is nothing to read from or to write labels into,
            // so the method logs and returns without starting the read.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("TotalizerDynamicLabelMediator :: AfterSubscribe :verification value is NULL");
                return;
            }

            // These seven names must match the Contains checks and the switch cases in the
            // callback. Adding a label means changing all three places here, and the same three
            // places in InitializeSubscription.
            ItemCollection totalizerItemCollection = new ItemCollection();
            totalizerItemCollection.Add(new Item("Totalizer1Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer2Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer3Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer4Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer5Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer6Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer7Devicelabel"));

            // The lambda runs when the read completes, not inside this call, so AfterSubscribe
            // returns before any label has changed.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, totalizerItemCollection, (readResponse) =>
            {

                // Because the callback runs after the read finishes, the widget and device are
                // checked again before any control is touched.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("TotalizerDynamicLabelMediator :: AfterSubscribe :verification value is NULL");
                    return;
                }

                // The update is all-or-nothing. For example, a good status with
                // Totalizer7Devicelabel absent from the result updates none of the seven controls
                // and goes to the debug log instead.
                if (readResponse != null && readResponse.ResultCollection != null &&
                    StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("Totalizer1Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer2Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer3Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer4Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer5Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer6Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {

                    // The array fixes the order in which labels are written, Totalizer1 through
                    // Totalizer7, and each name hits exactly one case below.
                    string[] TotalizerlabelsList = { "Totalizer1Devicelabel", "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel", "Totalizer5Devicelabel", "Totalizer6Devicelabel", "Totalizer7Devicelabel" };
                    foreach (string toatlizerstr in TotalizerlabelsList)
                    {
                        // Each totalizer item is paired with one control name. The numeric
                        // suffixes of the control names do not follow the totalizer index
                        // (Totalizer4 goes to a name ending in 21), so the pairs must be kept
                        // exactly as written.
                        switch (toatlizerstr)
                        {
                            case "Totalizer1Devicelabel":
                                // The value is turned into a string and trimmed, so a read value
                                // of "  Mass Total " is shown as "Mass Total".
                                string strMassTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim();
                                SetDynamicLabel(strMassTotal, "DIAResetMassTotal2");
                                break;
                            case "Totalizer2Devicelabel":
                                string strVolTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim();
                                SetDynamicLabel(strVolTotal, "DIAResetVolumeTotal3");
                                break;
                            case "Totalizer3Devicelabel":
                                string strAPIRefTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strAPIRefTotal, "DIAResetAPIRefStdVolumeTotal4");
                                break;
                            case "Totalizer4Devicelabel":
                                string strGasStdTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strGasStdTotal, "DIAResetGasStdVolumeTotal21");
                                break;
                            case "Totalizer5Devicelabel":
                                string strEDRefTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strEDRefTotal, "DIAResetEDRefCorrectedVolumeTotal6");
                                break;
                            case "Totalizer6Devicelabel":
                                string strEDNetMassTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strEDNetMassTotal, "DIAResetEDNetMassTotal7");
                                break;
                            case "Totalizer7Devicelabel":
                                string strEDNetVolTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strEDNetVolTotal, "DIAResetEDNetVolumeTotal8");
                                break;
                        }
                    }
                    // After a successful pass nothing else happens; only the failure branch below
                    // logs.
                    return;
                }
                else
                {
                    // A failed or incomplete read leaves every label as it was and is logged only
                    // at debug level.
                    _Log.Debug("TotalizerDynamicLabelMediator :: AfterSubscribe : Failed to get verification value");
                }
            });
        }

        /// <summary>
        /// Repeats the AfterSubscribe read and label mapping, so the labels are filled whichever
        /// hook runs. Any change to the item names or control pairs has to be made in both methods.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Unlike AfterSubscribe, the missing-widget case here logs at debug level rather than
            // error.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Debug("TotalizerDynamicLabelMediator :: InitializeSubscription : verification value is NULL");
                return;
            }

            ItemCollection totalizerItemCollection = new ItemCollection();
            totalizerItemCollection.Add(new Item("Totalizer1Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer2Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer3Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer4Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer5Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer6Devicelabel"));
            totalizerItemCollection.Add(new Item("Totalizer7Devicelabel"));

            // Like the AfterSubscribe read, this callback runs later, and it applies the same
            // all-seven-or-nothing rule.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, totalizerItemCollection, (readResponse) =>
            {

                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Debug("TotalizerDynamicLabelMediator :: InitializeSubscription : verification value is NULL");
                    return;
                }

                if (readResponse != null && readResponse.ResultCollection != null &&
                    StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("Totalizer1Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer2Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer3Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer4Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer5Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer6Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {

                    string[] TotalizerlabelsList = { "Totalizer1Devicelabel", "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel", "Totalizer5Devicelabel", "Totalizer6Devicelabel", "Totalizer7Devicelabel" };
                    foreach (string toatlizerstr in TotalizerlabelsList)
                    {
                        switch (toatlizerstr)
                        {
                            case "Totalizer1Devicelabel":
                                string strMassTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim();
                                SetDynamicLabel(strMassTotal, "DIAResetMassTotal2");
                                break;
                            case "Totalizer2Devicelabel":
                                string strVolTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim();
                                SetDynamicLabel(strVolTotal, "DIAResetVolumeTotal3");
                                break;
                            case "Totalizer3Devicelabel":
                                string strAPIRefTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strAPIRefTotal, "DIAResetAPIRefStdVolumeTotal4");
                                break;
                            case "Totalizer4Devicelabel":
                                string strGasStdTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strGasStdTotal, "DIAResetGasStdVolumeTotal21");
                                break;
                            case "Totalizer5Devicelabel":
                                string strEDRefTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strEDRefTotal, "DIAResetEDRefCorrectedVolumeTotal6");
                                break;
                            case "Totalizer6Devicelabel":
                                string strEDNetMassTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strEDNetMassTotal, "DIAResetEDNetMassTotal7");
                                break;
                            case "Totalizer7Devicelabel":
                                string strEDNetVolTotal = readResponse.ResultCollection[toatlizerstr].Value.ToString().Trim(); ;
                                SetDynamicLabel(strEDNetVolTotal, "DIAResetEDNetVolumeTotal8");
                                break;
                        }
                    }
                    return;
                }
                else
                {
                    _Log.Debug("TotalizerDynamicLabelMediator :: InitializeSubscription : Failed to get verification value");
                }
            });
        }

        /// <summary>
        /// Looks up the control by name on the widget and sets its text only if it exists and is a
        /// TextControl. Either failure is logged at debug level and skipped, so the other labels in
        /// the loop are still written.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            IControl control = _DeviceWidget.GetControl(controlName);

            if (control == null)
            {
                _Log.Debug("TotalizerDynamicLabelMediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            // The "as" cast yields null for a control of another type, which is then handled like
            // a missing control.
            TextControl textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Debug("TotalizerDynamicLabelMediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            textControl.SetLabel(label);
        }
        #endregion Public Methods
    }
}
