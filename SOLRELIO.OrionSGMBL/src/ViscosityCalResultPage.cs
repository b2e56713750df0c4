/*
 * On entry, reads the referred viscosity fit accuracy and fit result from the device in one
 * asynchronous request and writes each into its own text block as a "label : value" line. The fit
 * result is an enumerated value; it is shown by its localized enum label when the device
 * configuration supplies one. On cancel, the current method path is replaced by the cancel flow
 * before the wizard is told to go on.
 */
#region Using Directives
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.UI;

#endregion

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Read-only page that shows the fit accuracy and fit result after the referred viscosity
    /// calculation.
    /// </summary>
    class ViscosityCalResultPage : MethodPage
    {
        public ViscosityCalResultPage(ILogger logger)
           :
            base(logger)
        {
        }

        /// <summary>
        /// The base entry runs first. Without a controller or device, no read is issued and both
        /// labels keep their existing text.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            ItemCollection itemCol = new ItemCollection();
            
            // Both values are read in one request. Each label is only filled when its own item is
            // present and has a value.
            itemCol.Add(new Item("DEN_RefVisc_Mat_FitAccuracy"));
            itemCol.Add(new Item("DEN_RefVisc_Mat_FitResults"));
            // Priority 0 is passed in the operation context.
            var operation = Controller.AsyncIO.ReadAsync(
                                        new OperationContext() { Priority = 0 },
                                        itemCol,
                                        readResponse =>
                                        {
                                            // The callback runs after Enter has returned, so the
                                            // controller and device are checked again before any
                                            // control is touched.
                                            if (Controller == null || Controller.Device == null)
                                            {
                                                return;
                                            }
                                            // Check that response is not null and also results are found
                                            if ((readResponse != null) && (readResponse.ResultCollection != null))
                                            {

                                                // A missing FitAccuracy control only skips that
                                                // line; FitResult is still filled below.
                                                StaticTextBlock fitLabel = Controller.GetControl("FitAccuracy") as StaticTextBlock;
                                                if (fitLabel != null)
                                                {
                                                    // For example, a fit accuracy value of 0.98 gives
                                                    // the text of res_FitAccuracy, then " : 0.98".
                                                    if (readResponse.ResultCollection.Contains("DEN_RefVisc_Mat_FitAccuracy") && readResponse.ResultCollection["DEN_RefVisc_Mat_FitAccuracy"].Value != null)
                                                        fitLabel.SetLabelText(string.Format("{0} : {1}", Controller.ResourceProvider.GetString("res_FitAccuracy"), readResponse.ResultCollection["DEN_RefVisc_Mat_FitAccuracy"].Value.ToString()));
                                                }
                                                // The same variable is reused for the second
                                                // control, so this lookup does not depend on the
                                                // first one having been found.
                                                fitLabel = Controller.GetControl("FitResult") as StaticTextBlock;
                                                if (fitLabel != null)
                                                {
                                                    if (readResponse.ResultCollection.Contains("DEN_RefVisc_Mat_FitResults") && readResponse.ResultCollection["DEN_RefVisc_Mat_FitResults"].Value != null)
                                                    {
                                                        String result = readResponse.ResultCollection["DEN_RefVisc_Mat_FitResults"].Value.ToString();
                                                        // Stays empty, and the raw value stays in use, when
                                                        // there is no device configuration or it knows no
                                                        // label for this value.
                                                        String enumLabel = string.Empty;
                                                        if (Controller.Device.FDADeviceConfiguration != null)
                                                        {
                                                            // The raw enum value is replaced by its localized
                                                            // label when the device configuration knows one.
                                                            // Otherwise the raw value is shown.
                                                            enumLabel = Controller.Device.FDADeviceConfiguration.GetEnumLabel("DEN_RefVisc_Mat_FitResults", result);
                                                            if (!string.IsNullOrEmpty(enumLabel))
                                                            {
                                                                result = Controller.ResourceProvider.GetString(enumLabel);
                                                            }
                                                        }
                                                        // The resource text for res_FitResult comes first,
                                                        // then either the localized enum label or the raw
                                                        // value.
                                                        fitLabel.SetLabelText(string.Format("{0} : {1}",Controller.ResourceProvider.GetString("res_FitResult"), result));
                                                    }

                                                }
                                            }
                                        });
 			

        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // The base handling runs before the wizard's path is changed.
            base.OnCancel(callback);

            // The abort flag is cleared, and the current path is swapped for CancelFlow before the
            // callback, so the wizard continues on the cancel path.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
