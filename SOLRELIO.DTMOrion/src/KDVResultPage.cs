/*
 * Shows the KDV result on the KDVResultStatus text block. It looks up, as a resource key, the
 * value KDVInProgressPage stored under the health-check item name, then sets Finish.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrion
{
    internal class KDVResultPage : MethodPage
    {
        public KDVResultPage(ILogger logger) : base(logger) { }

        public override void Enter()
        {
            base.Enter();
            if (Controller == null || Controller.Device == null)
                return;
            String resultRemark = Convert.ToString(WizardContainer.GetValue(DTMConstants.KDV_HEALTHCHECK));
            // With no stored key the label is left as it is, but Finish is still set.
            if (!string.IsNullOrEmpty(resultRemark))
            {
                StaticTextBlock kdvResultStatus = Controller.GetControl("KDVResultStatus") as StaticTextBlock;
                if (kdvResultStatus != null)
                {
                    string value = Controller.Device.ResourceProvider.GetString(resultRemark);
                    kdvResultStatus.SetLabelText(value);
                }
            }
            Wizard.SetButtonState(MethodPageButtonState.Finish);
        }
    }
}
