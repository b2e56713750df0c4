/*
 * Wizard page that reports the printer type currently set in the device. On entry it enables every
 * button and starts a read of "printer_type". When the read returns, it turns the raw value into
 * an enum label, localizes it and shows "Printer type set to '...'" in the "PrinterType" static
 * text control. Because the read is asynchronous, the label is filled in after Enter has returned.
 * A null or failed response only writes a log entry. Cancelling drops the remaining pages and
 * sends the wizard into "CancelFlow".
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// 4.1.5 Current Printer Type Selected:
    /// </summary>
    internal class CurrentPrinterOptionPage : MethodPage
    {   
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Type of ILogger</param>
        public CurrentPrinterOptionPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// On entering the page
        /// </summary>
        public override void Enter()
        {
            // Base page setup runs before the null checks, so it still happens when the page then
            // stops early.
            base.Enter();

            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("CurrentPrinterOptionPage :: Enter : Controller or Device or Wizard is null");
                return;
            }
            else
            {
                // Buttons are enabled before the read starts, so the user can move on without
                // waiting for the label to appear.
                Wizard.SetButtonState(MethodPageButtonState.AllEnabled);

                // Read the printer type from the device
                var items = new ItemCollection();
                items.Add(new Item("printer_type"));

                // The lambda runs when the device answers, so Enter does not block on the device.
                Controller.Device.ReadAsync(new OperationContext { SessionID = Controller.SessionID }, items, (readResponse) =>
                {
                    
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("CurrentPrinterOptionPage :: Enter : readResponse or readResponse.ResultCollection is null");
                        // Buttons are enabled again only on a null response; a response with an
                        // error status is just logged and the label keeps its previous text.
                        Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                        return;
                    }
                    else if(StatusCode.IsError(readResponse.Status))
                    {
                        _Log.Error("CurrentPrinterOptionPage :: Enter : readResponse is Bad");                     
                    }
                    else
                    {
                        // This lookup is only a guard; the control is fetched again below, just
                        // before the cast.
                        if (Controller.GetControl("PrinterType") != null)
                        {
                            if (readResponse.ResultCollection.Contains("printer_type") && readResponse.ResultCollection["printer_type"].Value != null)
                            {
                              
                                // The mapping takes two steps. The raw value's text and the item
                                // name go through the device configuration to get an enum label
                                // key, and that key goes through the resource provider to get the
                                // displayed string.
                                string value = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(readResponse.ResultCollection["printer_type"].Name, readResponse.ResultCollection["printer_type"].Value.ToString()));
                                // If either step gives no text, the label is left as it was and
                                // nothing is shown to the user.
                                if (string.IsNullOrEmpty(value))
                                {
                                    _Log.Error("CurrentPrinterOptionPage :: Enter : string is Null.");
                                    return;
                                }
                                var printerType = string.Format("Printer type set to '{0}'.", value);
                                var control = Controller.GetControl("PrinterType");
                                if (control == null)
                                {
                                    _Log.Error("SelectPrinterOptionPage :: Enter : Failed to get the control");
                                    return;
                                }
                                // The cast uses 'as', so a control that is not a StaticTextBlock
                                // is left unchanged.
                                var text = control as StaticTextBlock;
                                if (text != null && !string.IsNullOrEmpty(printerType))
                                { 
                                    text.SetLabelText(printerType);
                                }

                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Overriding  the OnCancel method
        /// </summary>
        /// <param name="callback">Type of LoadCancelCallback delegate</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The abort flag is set after the base cancel handling has run, so the wizard treats
            // the ending as a custom abort and not a normal finish.
            base.OnCancel(callback); Wizard.IsCustomMethodAbort = true;
            // All pages are cleared before the cancel path is added, so the only remaining route
            // is "CancelFlow".
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            // The callback comes last, so the wizard navigates only after its path has been
            // rebuilt.
            callback.Invoke();
        }    

        #endregion
    }
}
