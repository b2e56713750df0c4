/*
 * Wizard page for choosing the viscosity range used in the calibration. Enter disables the
 * buttons, reads MBUS_ViscRangeSelIndex_Hart from the device and shows the current range in the
 * SelectOptionVision label. Next writes the user's chosen index back and then either advances or
 * aborts. IsCancelButtonClicked, set by Cancel, stops the read callback from re-enabling the
 * buttons after the user has cancelled.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using Drawing = System.Drawing;
using DateTime = System.DateTime;

namespace SOLRELIO.DTMOrion
{
    class ViscosityCalFactorSelectionPage : MethodPage
    {

        /// <summary>
        /// Set only by OnCancel and never reset, so once Cancel is clicked on this instance the
        /// read callback leaves the buttons alone.
        /// </summary>
        private bool IsCancelButtonClicked = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="ViscosityCalFactorSelectionPage" /> class.
        /// </summary>
        public ViscosityCalFactorSelectionPage(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Raises the Enter event.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Buttons stay disabled until the read below completes, so Next is unavailable while
            // the read runs.
            this.Wizard.SetButtonState(MethodPageButtonState.Disabled);
            if (this.Controller == null)
            {
                return;
            }

            ItemCollection dataToRead = new ItemCollection();
            dataToRead.Add(new Item("MBUS_ViscRangeSelIndex_Hart"));
            this.Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 },dataToRead, new DeviceReadCallback((readResponse) =>
            {
                // A missing controller, response, result set or item ends the read early. The
                // buttons are still re-enabled unless Cancel was clicked.
                if (this.Controller == null || readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("MBUS_ViscRangeSelIndex_Hart"))
                {
                    if (!IsCancelButtonClicked)
                    {
                        this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                    }
                    return;
                }
                ItemValue viscOption = readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"];
                if (readResponse.ResultCollection != null )
                {
                    var selectOptnVisAdj = this.Controller.GetControl("SelectOptionVision") as StaticTextBlock;
                    if (selectOptnVisAdj != null)
                    {
                        string viscRange = string.Empty;
                        // The device index selects a resource key: 0 gives res_UltraLowRange, 1
                        // res_Low, 2 res_Medium and 3 res_High. For example, 2 produces the
                        // res_SelectOptionVisrang text, a space, then the res_Medium text. Any
                        // other index leaves viscRange as string.Empty.
                        int viscCurr = Convert.ToInt32(readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"].Value);
                        switch (viscCurr)
                        {
                            case 0:
                                viscRange = "res_UltraLowRange";
                                break;
                            case 1:
                                viscRange = "res_Low";
                                break;
                            case 2:
                                viscRange = "res_Medium";
                                break;
                            case 3:
                                viscRange = "res_High";
                                break;
                        }
                        selectOptnVisAdj.SetLabelText(string.Format("{0} {1}", this.Controller.ResourceProvider.GetString("res_SelectOptionVisrang"), this.Controller.ResourceProvider.GetString(viscRange)));
                    }
                }
                if (!IsCancelButtonClicked)
                {
                    this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                }
            }));
        }

        /// <summary>
        /// Raises the OnNext event. 
        /// </summary>
        /// <param name="callback">A reference to the load callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Each early return here exits without invoking callback.
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }
            DataItemCollection bindableCol = (this.Controller as WidgetController).BindableItemCollection;
            if (bindableCol == null || bindableCol.Count <= 0)
            {
                return;
            }

            // The user's selection comes from the bound item, not from the value read in Enter.
            DataItem dataItem = (bindableCol)["MBUS_ViscRangeSelIndex_Hart"] as DataItem;
            if (dataItem == null || dataItem.Value == null)
            {
                // Without a selection, the buttons are re-enabled and callback is not invoked.
                this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                return;
            }
            // The value is written as a ushort. Convert.ToUInt16 throws OverflowException for
            // values outside 0 to 65535.
            ushort CalTemp = Convert.ToUInt16(dataItem.Value);
            ItemValueCollection dataToWrite = new ItemValueCollection();
            dataToWrite.Add(new ItemValue(dataItem.Name, CalTemp));
            this.Controller.AsyncIO.WriteAsync(new OperationContext(), dataToWrite, new DeviceWriteCallback((writeCompleted) =>
            {
                // Null or incomplete results return here without invoking callback.
                if (this.Controller == null || this.Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                {
                    return;
                }
                // On a good status, the hot items are cleared and the wizard advances on its
                // current path.
                if (StatusCode.IsGood(writeCompleted.Status))
                {
                    _Log.Debug("ViscosityCalFactorSelectionPage :: ViscosityCalPage : Write is successfull");
                    this.Controller.ClearAllHotItems();
                }
                else
                {
                    // Any non-good status is logged as failed. The error message is offered only
                    // for error statuses, but every non-good result takes the abort path.
                    _Log.Debug("ViscosityCalFactorSelectionPage :: ViscosityCalPage : Write is failed");
                    if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        bool writeFailMsgShown = this.Controller.HandleErrorWarningMessages(writeCompleted);
                        if (writeFailMsgShown)
                        {
                            if (this.Controller.ParentWindow != null)
                            {
                                IntPtr wnd = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(wnd);
                            }
                        }
                    }
                    if (this.Wizard != null)
                    {
                        // The page is left before the pages are removed and Process_Abort_Flow is
                        // queued.
                        UpdateSelectedImages();
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Reached on both success and failure, so the wizard moves on once a complete
                // response arrives.
                callback.Invoke();
            }));
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Set before the flow changes, so a read from Enter that is still in flight does not
            // re-enable the buttons.
            IsCancelButtonClicked = true;
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
        
        /// <summary>
        /// Function to clear the selected images on navigation back
        /// </summary>
        private void UpdateSelectedImages()
        {
            base.Leave();
        }
    }
}
