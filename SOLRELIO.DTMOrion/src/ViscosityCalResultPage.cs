/*
 * Shows the result of a viscosity matrix fit. On entry it reads the fit accuracy and the fit
 * result from the device and puts each into its own label. The accuracy is shown as its raw value.
 * The fit result is turned into localized text through the device's enumeration labels when one is
 * defined. Cancel swaps the current method path for the cancel flow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class ViscosityCalResultPage : MethodPage
    {
        #region Constructor

        /// <summary>
        /// MethodPageWizard Constructor
        /// </summary>
        /// <param name="logger"></param>
        public ViscosityCalResultPage(ILogger logger) : base(logger)
        {
            // Empty
        }

        #endregion

        #region Enter/Leave

        /// <summary>
        /// Executed when user enters page
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Both items are read in one request, so a single callback fills both labels.
            ItemCollection actions = new ItemCollection();
            actions.Add(new Item("DEN_RefVisc_Mat_FitAccuracy"));
            actions.Add(new Item("DEN_RefVisc_Mat_FitResults"));

            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, actions, delegate(ReadResponse readResponse)
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                if (readResponse != null && readResponse.ResultCollection != null)
                {
                    StaticTextBlock fitLabel = Controller.GetControl("FitAccuracy") as StaticTextBlock;
                    if (fitLabel != null)
                    {
                        // Each label is set only if its control exists and the response holds a
                        // non-null value for it; otherwise the label keeps its text.
                        if (readResponse.ResultCollection.Contains("DEN_RefVisc_Mat_FitAccuracy") &&
                            readResponse.ResultCollection["DEN_RefVisc_Mat_FitAccuracy"].Value != null)
                        {
                            fitLabel.SetLabelText(String.Format("{0} : {1}", Controller.ResourceProvider.GetString("res_FitAccuracy"), readResponse.ResultCollection["DEN_RefVisc_Mat_FitAccuracy"].Value.ToString()));
                        }
                    }
                    // The same variable is reused for the second label.
                    fitLabel = Controller.GetControl("FitResult") as StaticTextBlock;
                    if (fitLabel != null)
                    {
                        if (readResponse.ResultCollection.Contains("DEN_RefVisc_Mat_FitResults") &&
                            readResponse.ResultCollection["DEN_RefVisc_Mat_FitResults"].Value != null)
                        {
                            string strValue = readResponse.ResultCollection["DEN_RefVisc_Mat_FitResults"].Value.ToString();
                            string localLabel = String.Empty;
                            // The raw value is kept when there is no device configuration or no
                            // enum label for it. When a label exists, the resource text for that
                            // label is shown instead.
                            if (Controller.Device.FDADeviceConfiguration != null)
                            {
                                localLabel = Controller.Device.FDADeviceConfiguration.GetEnumLabel("DEN_RefVisc_Mat_FitResults", strValue);
                                if (!String.IsNullOrEmpty(localLabel))
                                {
                                    strValue = Controller.ResourceProvider.GetString(localLabel);
                                }
                            }
                            fitLabel.SetLabelText(String.Format("{0} : {1}", Controller.ResourceProvider.GetString("res_FitResult"), strValue));
                        }
                    }

                }
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Clears the abort flag and replaces only the current method path with CancelFlow
            // before letting the wizard continue.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
