/*
 * Wizard page for the Ethernet port settings. On entry it enables or disables the speed, duplex
 * and static IP fields according to the auto-negotiation and IP display check boxes. On Next it
 * writes any pending edits to the device before the wizard continues. A failed write drops the
 * remaining pages and routes the wizard to the abort flow, while Cancel swaps only the current
 * method path for the cancel flow. The inherited Controller and Wizard must be set before Enter or
 * OnNext runs.
 */
using System.Threading;

namespace SOLRELIO.DTM1600RALTEVIO
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;
    using System;

    /// <summary>
    /// This Page describes Ethernet Port page methodpage. 
    /// This inherits MethodPage which represents the UI for taking single input parameter from the user 
    /// along with User's Description and Help documents. 
    /// </summary>
    public class EthernetPort : MethodPage
    {
        #region PRIVATE VARIABLE
        /// <summary>
        /// Controller
        /// </summary>
        private IWidgetController _controller;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public EthernetPort(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        #endregion

        /// <summary>
        /// Entering Ethernetport Page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Field states are recomputed every time the page is entered; see EnableDisableValue
            // for the rules.
            EnableDisableValue();
        }

        /// <summary>
        /// It will call when user clicks on cancel button.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancelling here keeps the other pages. It clears the aborted flag and replaces only
            // the current method path with CancelFlow before handing control back.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();

        }

        /// <summary>
        /// It will call when user clicks on Next button.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // With no controller or device the method returns without calling callback, so the
            // wizard does not advance.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("EthernetPort :: OnNext : Verification value is NULL");
                return;
            }

            // Next stays disabled while a write is pending. It is re-enabled only on success, or
            // when there is nothing to write.
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
            if (Controller.IsDirty)
            {
                // Writes every pending edited item in one call. The handler runs when the write
                // completes, so it checks the controller and device again and returns without
                // calling callback if either is missing.
                Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted =>
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("EthernetPort :: OnNext : Verification value is NULL");
                        return;
                    }

                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("EthernetPort :: EnetrValuePage : Write Value Successful");
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback();
                    }
                    else
                    {
                        // A null response, or a failed one not classed as an error, skips message
                        // handling but still aborts the wizard below.
                        if (writeCompleted != null)
                        {
                            if (StatusCode.IsError(writeCompleted.Status))
                            {
                                // If HandleErrorWarningMessages reports that it handled the
                                // messages, the parent window is brought back to the foreground.
                                bool isHandledWarning = Controller.HandleErrorWarningMessages(writeCompleted);
                                if (isHandledWarning && Controller.ParentWindow != null)
                                {
                                    IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(parentHandle);
                                }
                            }
                        }
                        // Order matters here. The page leaves, all queued pages are dropped, and
                        // the custom abort flag is set. Only then is Process_Abort_Flow queued,
                        // before the callback moves the wizard on.
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            }
            else
            {
                // No edits are pending, so no device write is made and the wizard moves on at
                // once.
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback();
            }
        }

        /// <summary>
        /// This method is used to enable and disable the controls based on the speedvalue
        /// and autoneg types selection
        /// </summary>
        public void EnableDisableValue()
        {
            // Blocks the calling thread for 500 ms before any item is read.
            Thread.Sleep(500);
            // Keeps the inherited Controller in the field, so the rest of the method works on that
            // one reference.
            _controller = Controller;
            if (_controller == null || _controller.Device == null)
            {
                return;
            }

            DataItem item = _controller.GetItem(ItemName.EnableAutoNegotiate);
            DataItem item1 = _controller.GetItem(ItemName.EnableAutoNegotiate1);

            // If either auto-negotiation item or its value is missing, the method returns and
            // leaves every field in its current state.
            if (item == null || item1 == null || item.Value == null || item1.Value == null)
            {
                return;
            }

            DataItem obtainIPDHCP = _controller.GetItem(ItemName.ObtainIPDHCP);
            DataItem ipAddressDisplay = _controller.GetItem(ItemName.IPaddressDisplay);
            DataItem netMask = _controller.GetItem(ItemName.NetMask);
            DataItem ManualSpeed = _controller.GetItem(ItemName.Speed_IP1);
            DataItem speed = _controller.GetItem(ItemName.Speed_IP);
            DataItem duplexMode = _controller.GetItem(ItemName.Dup_lex1);
            DataItem manualDuplex = _controller.GetItem(ItemName.Dup_lex);
            DataItem manualIP = _controller.GetItem(ItemName.Ipaddress11);
            DataItem defaultGateway = _controller.GetItem(ItemName.Default_gateway);

            // Each auto-negotiation box controls its own speed and duplex pair. For example, with
            // EnableAutoNegotiate checked and EnableAutoNegotiate1 unchecked, Speed_IP and Dup_lex
            // are disabled while Speed_IP1 and Dup_lex1 are enabled.
            if (item.Checked == true)
            {
                _controller.DisableItems(new string[] { ItemName.Speed_IP, ItemName.Dup_lex });
            }
            else
            {
                _controller.EnableItems(new string[] { ItemName.Speed_IP, ItemName.Dup_lex });
            }

            if (item1.Checked == true)
            {
                _controller.DisableItems(new string[] { ItemName.Speed_IP1, ItemName.Dup_lex1 });
            }
            else
            {
                _controller.EnableItems(new string[] { ItemName.Speed_IP1, ItemName.Dup_lex1 });
            }


            // When the IP address display item is checked, the manual address, net mask and
            // gateway are locked and the DHCP item is disabled. When it is unchecked, all four are
            // enabled again.
            if (ipAddressDisplay.Checked == true)
            {
                _controller.DisableItems(new string[] { ItemName.Ipaddress11, ItemName.NetMask, ItemName.Default_gateway });
                obtainIPDHCP.Enabled = false;
            }
            else
            {
                _controller.EnableItems(new string[] { ItemName.Ipaddress11, ItemName.NetMask, ItemName.Default_gateway });
                obtainIPDHCP.Enabled = true;
            }

        }
    }
}
