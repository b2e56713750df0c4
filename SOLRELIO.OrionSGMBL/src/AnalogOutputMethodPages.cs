/*
 * Provides the wizard pages for configuring mA outputs. VerifyChannelPage reads the channel B type
 * assignment from the device and picks the next flow from its value. mAOutputsOption rebuilds the
 * rest of the wizard from the outputs the user ticked. mAOutputPage writes the edited (hot) items
 * to the device, adding a viscosity unit item derived from two device variables. On success it
 * returns to the outputs flow; on failure it switches to the abort flow. The pages share state
 * only through the Controller, its hot items and bindable collection, and the Wizard's method
 * path.
 */
namespace SOLRELIO.OrionSGMBL
{
    using System;
    using System.Windows;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Client;
using SOLRELIO.DTM;

    /// <summary>
    /// Routing page: the next flow comes from one device parameter rather than from user input.
    /// </summary>
    internal class VerifyChannelPage : SOLRELIO.Controls.MethodPage
    {

        public VerifyChannelPage(ILogger logger) : base(logger)
        {
            
        }

        /// <summary>
        /// The callback is invoked only when the read returns the item and its value is null, "3",
        /// "4" or "8". A missing controller or device, a missing item or any other value returns
        /// without naming a flow.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            //Checking the Output Tranfer channel
            itemCollection.Add(new Item("OutputChannelBTypeAssignment"));
            SOLRELIO.Data.ItemValueResultCollection readData = null;
            SOLRELIO.Common.DiagnosticInfoCollection diagnostics;

            //UI flow layout, it should be blocking call.
            readData = this.Controller.Device.ReadSync(new SOLRELIO.Common.OperationContext() { Priority = OperationPriority.Normal,
                SessionID = this.Controller.SessionID }, itemCollection, out diagnostics);

            if (readData != null && readData.Contains("OutputChannelBTypeAssignment"))
            {
                // A null value falls back to mAOutputsFlow, the same route as value "3".
                if (readData["OutputChannelBTypeAssignment"].Value == null)
                {
                    _Log.Debug("VerifyChannelPage :: GetFlow : OutputChannelBTypeAssignment is NULL. callback mAOutputsFlow.");
                    callback.Invoke("mAOutputsFlow");
                    return;
                }
                string outputChannelTransferB = readData["OutputChannelBTypeAssignment"].Value.ToString();

                // The value is compared as text, so a numeric 4 becomes "4" and routes to ma1Flow.
                switch (outputChannelTransferB)
                {
                    case "3":
                        callback.Invoke("mAOutputsFlow");
                        break;

                    case "4":
                    case "8":
                        callback.Invoke("ma1Flow");
                        break;

                }
            }
        }
    }
     
    /// <summary>
    /// Turns the user's output selections into queued method paths.
    /// </summary>
    class mAOutputsOption : SOLRELIO.Controls.MethodPage
    {

        public mAOutputsOption(ILogger logger) : base(logger)
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }

            // The cast requires the controller to be a WidgetController; its bindable collection
            // holds the checkbox values the user set.
            DataItemCollection dataItemCollection = ((WidgetController)this.Controller).BindableItemCollection;
            if(dataItemCollection == null)
            {
                _Log.Debug("mAOutputsOption :: OnNext :DataItemCollection is Null.");
                return;
            }
            //Before moving to mAOutputPage,remove all previous pages
            this.Wizard.RemoveAllPages();
            //Add the respective pages based on the selection
            if (dataItemCollection.Contains("maOutput1") && System.Convert.ToBoolean(dataItemCollection["maOutput1"].UserValue))
            {
                // The order of the AddMethodPath calls sets page order. For example, ticking both
                // outputs and Exit queues ma1OptionFlow, then ma2OptionFlow, then exitFlow.
                this.Wizard.AddMethodPath("ma1OptionFlow");
            }

            if (dataItemCollection.Contains("maOutput2") && System.Convert.ToBoolean(dataItemCollection["maOutput2"].UserValue))
            {
                this.Wizard.AddMethodPath("ma2OptionFlow");
            }

            if (dataItemCollection.Contains("Exit") && System.Convert.ToBoolean(dataItemCollection["Exit"].UserValue))
            {
                this.Wizard.AddMethodPath("exitFlow");
            }
            ((WidgetController)this.Controller).BindableItemCollection.Clear();

            callback.Invoke();
        }

        /// <summary>
        /// Cancel resets IsMethodAborted and replaces only the current method path with CancelFlow,
        /// leaving other queued paths in place.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }

    }

    /// <summary>
    /// Commits the values edited on an output page to the device and chooses the next flow from the
    /// write result.
    /// </summary>
    class mAOutputPage : SOLRELIO.Controls.MethodPage
    {

        public mAOutputPage(ILogger logger) : base(logger)
        {
        }
 
        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return ;
            }
            // Hot items that fail their input mask stop the step. A warning is shown, the parent
            // window is brought forward and Next is re-enabled so the user can correct the entry.
            if (this.Controller.IsInValidHotItemsExist())
            {

                this.Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                 SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning,
                SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (this.Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }

                this.Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Next stays off while the write is pending; only the success path and the
            // nothing-to-write path turn it back on.
            this.Wizard.SetButtonState(MethodPageButtonState.NextOff);

            var hotItems = new ItemValueCollection();
            //if the controller has hot items we need to write them values to transmitter
            ItemValue item = GetViscosityUnit();
            hotItems = this.Controller.GetHotItems();
            // The derived item is added only when no item of the same name is already present, so
            // it never duplicates a user-edited unit.
            if ((item != null) && (!hotItems.Contains(item.Name)))
            {
                hotItems.Add(item);
            }

            if ((hotItems != null) && (hotItems.Count > 0))
            {
                if (hotItems.Contains("AddedDampingOnPrimaryMaOutput") || hotItems.Contains("AddedDampingOnSecondaryMaOutput"))
                {
                    // The damping warning appears before the write starts and is shown whatever
                    // the write's outcome.
                    this.Controller.Device.ShowUserDialog("res_Warning_set_to_nearest_possible_value", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                }

                this.Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = OperationPriority.High }, hotItems, delegate(SOLRELIO.Client.WriteResponse writeResponse)
                {
                    // The write completes later, so the controller is checked again before the
                    // page uses it.
                    if ((this.Controller == null) || this.Controller.Device == null)
                    {
                        return;
                    }

                    // On success the hot items are cleared and the wizard returns to
                    // mAOutputsFlow, where another output can be chosen.
                    if ((writeResponse != null)&&SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status))
                    {
                        _Log.Debug("mAOutputPage :: maOutput1Page : Write is successfull");
                        this.Wizard.SetButtonState(MethodPageButtonState.Next);
                        this.Controller.ClearAllHotItems();
                        this.Wizard.AddMethodPath("mAOutputsFlow");
                        callback.Invoke();
                        return;
                    }
                    else if ((writeResponse != null) && StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Debug("mAOutputPage :: maOutput1Page : Write is failed");

                        if (Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                    }
                    // Every outcome other than a good status ends here, including a null response
                    // or a status that is neither good nor error. All pages are dropped and
                    // Process_Abort_Flow is queued.
                    if (this.Wizard != null)
                    {
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }

                });
            }
            else
            {
                // With nothing to write, the page routes straight back to the outputs flow.
                this.Wizard.SetButtonState(MethodPageButtonState.Next);
                this.Wizard.AddMethodPath("mAOutputsFlow");
                callback.Invoke();
            }
        }

        /// <summary>
        /// Unlike the options page, cancel here marks a custom abort and clears every queued page
        /// before adding CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsCustomMethodAbort = true;
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }

        /// <summary>
        /// Returns null unless SpecialViscosityUnit is hot and both DEN_ReferredViscMethod and
        /// MatrixDataUnit have values.
        /// </summary>
        ItemValue GetViscosityUnit()
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return null;
            }

            ItemValue viscosityUnitItem =null;
            EnumDataItem specialViscosityUnit = this.Controller.GetItem("SpecialViscosityUnit") as EnumDataItem;
            if ((specialViscosityUnit != null) && specialViscosityUnit.IsHot == true)
            {

                this.Controller.ClearHotItem("SpecialViscosityUnit");

                // -1 marks a variable that could not be read. If either variable stays -1, null is
                // returned even though the hot flag has already been cleared.
                int kinematicOrDynamic = -1;
                int matrixUnit = -1;
                string viscUnit = string.Empty;

                var referredViscMethodItem = this.Controller.Device.GetVariable("DEN_ReferredViscMethod");
                if(referredViscMethodItem != null && referredViscMethodItem.Value != null)
                {
                    kinematicOrDynamic = System.Convert.ToInt16(referredViscMethodItem.Value);
                }

                var matrixDataUnitItem = this.Controller.Device.GetVariable("MatrixDataUnit");
                if(matrixDataUnitItem != null && matrixDataUnitItem.Value != null)
                {
                    matrixUnit = System.Convert.ToInt16(matrixDataUnitItem.Value);
                }


                if (kinematicOrDynamic != -1 && matrixUnit != -1)
                {
                    // if we write a kinematic viscosity value while the referred visc method parameter is dynamic ,we will get the error code as 5- invalid parameter selected.
                    //Viscosity unit parameter must be selected based on referred visc method
                    if(kinematicOrDynamic == 2)
                    {
                        // Trace: method 2 with unit 163 selects the kinematic unit parameter, and
                        // method 2 with any other unit selects the dynamic one. Any method other
                        // than 2 selects kinematic.
                        if(matrixUnit==163)// "cStPER_SEC"
                        {
                            viscUnit = "DEN_KinematicViscosityUnits";
                        }
                        else
                        {
                            viscUnit = "DEN_DynamicViscosityUnits";
                        }
                    }
                    else
                    {
                        viscUnit ="DEN_KinematicViscosityUnits";
                    }

                    // The special unit's current value is written under whichever unit parameter
                    // name was chosen.
                    viscosityUnitItem = new ItemValue(viscUnit,specialViscosityUnit.Value);
                }
            }
        
            return viscosityUnitItem;
        }


    }
}
