/*
 * Shows the outcome of a zero check. On entering, it reads zero_check_result and converts it to a
 * short. It then finds the entry of zero_check_result_enum whose Value string equals that number.
 * That entry's localized label goes into the ZeroVerificationResult text block, and only Next is
 * enabled. If no entry matches or any lookup fails, the buttons stay disabled. Next only calls
 * back, and Cancel routes to "CancelFlow".
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    class ZeroVerificationResultMethod : MethodPage
    {
        public ZeroVerificationResultMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // The result is only displayed here, so Next advances with no device access.
            callback();
        }

         public override void Enter()
        {
            base.Enter();
            if (Controller == null)
            {
                _Log.Error("ZeroVerificationResultMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            // Buttons stay disabled until a matching result is shown; they are re-enabled only
            // inside the read callback.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("zero_check_result"));

            // Asynchronous read in the controller's session; the response is handled in the
            // lambda.
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 1, SessionID = Controller.SessionID }, itemCollection, (readResponse) =>
                {
                    if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("zero_check_result") && readResponse.ResultCollection["zero_check_result"].Value != null)
                    {
                        // Convert.ToInt16 throws for numbers outside -32768..32767 or for
                        // non-numeric strings.
                        short verificationResult = Convert.ToInt16(readResponse.ResultCollection["zero_check_result"].Value);
                        // Checked again because the controller can go away before the response
                        // arrives.
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("ZeroVerificationResultMethod :: Enter : Controller value is NULL.");
                            return;
                        }
                        EnumerationDefinition enumerationDefinition = Controller.Device.GetEnumeration("zero_check_result_enum");

                        // An absent or empty enumeration leaves the result unshown and the buttons
                        // disabled.
                        if (enumerationDefinition == null || enumerationDefinition.Children == null || enumerationDefinition.Children.Count <= 0)
                        {
                            _Log.Error("ZeroVerificationResultMethod :: Enter : Verification value is NULL.");
                            return;
                        }

                        IControl control = Controller.GetControl("ZeroVerificationResult");
                        if (control == null || !(control is StaticTextBlock))
                        {
                            _Log.Error("ZeroVerificationResultMethod :: Enter : ZeroVerificationResult value is NULL.");
                            return;
                        }
                        StaticTextBlock textControl = control as StaticTextBlock;
                        if (textControl == null)
                        {
                            _Log.Error("ZeroVerificationResultMethod :: Enter : Verification value is NULL.");
                            return;
                        }

                        foreach (IConfigurationElement element in enumerationDefinition.Children)
                        {
                            // The direct cast throws if a child is not an EnumItemDefinition.
                            EnumItemDefinition enumItem = (EnumItemDefinition)element;
                            // The comparison is by string. A result of 2 becomes "2" and matches
                            // an entry valued "2" but not one valued "02".
                            if (enumItem != null && enumItem.Value == verificationResult.ToString() && Controller != null && Controller.ResourceProvider != null)
                            {
                                textControl.Text = Controller.ResourceProvider.GetString(enumItem.Label);
                                // Next is enabled only once a label has been shown; with no match,
                                // the page stays locked.
                                Wizard.SetButtonState(MethodPageButtonState.EnableOnlyNext);
                                // Only the first matching entry is used.
                                break;
                            }
                        }
                    }
                    else
                        _Log.Debug("ZeroVerificationResultMethod :: Enter : Failed to get verification Value");
                });
        }

         public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
