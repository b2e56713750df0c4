/*
 * Writes the pending values of the mA output page to the device when the user presses Next, then
 * routes the wizard by the outcome. Invalid entries stop it with a warning. Otherwise the buttons
 * are disabled and the hot items are written asynchronously, together with a viscosity unit value
 * derived from SpecialViscosityUnit. The callback runs inside the write response: a good write
 * continues along mAOutputsFlow, and anything else clears the pages and goes to
 * Process_Abort_Flow. With nothing to write it continues along mAOutputsFlow at once.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    class mAOutputPage : MethodPage
    {
        private const int SayboltViscosityMethod = 2;
        private const int SayboltKinematicViscosityUnit = 163;

        public mAOutputPage(ILogger logger)
            : base(logger)
        {}

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;
          
            // On invalid entries the page stays where it is with the Back button state set, and
            // the callback is not invoked.
            bool validationErrorOccurred = Controller.IsInValidHotItemsExist();
            if (validationErrorOccurred)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button3, false);
                if(Controller.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                Wizard.SetButtonState(MethodPageButtonState.Back);
                return;
            }
            // The buttons are disabled while the write is pending; only the success branch and the
            // nothing-to-write branch set them back to Back.
            Wizard.SetButtonState(MethodPageButtonState.Disable);
            DeviceWriteCallback deviceWriteCallback = null;
            // GetViscosityUnit runs before GetHotItems because it clears the hot flag of
            // SpecialViscosityUnit. Its value is added under the derived unit item name unless the
            // hot items already contain that name.
            ItemValue spcialViscUnit = GetViscosityUnit();
            ItemValueCollection valueCol = Controller.GetHotItems();
            if (spcialViscUnit != null && !valueCol.Contains(spcialViscUnit.Name))
            {
                valueCol.Add(spcialViscUnit);
            }
            if (valueCol != null && valueCol.Count > 0)          
            {
                Controller.AsyncIO.WriteAsync(new OperationContext { Priority = OperationPriority.Normal }, valueCol, deviceWriteCallback = new DeviceWriteCallback((WriteResponse writeResponse) =>
                {
                    if (Controller == null || Controller.Device == null)
                        return;
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        _Log.Debug("mAOutputPage :: maOutput1Page : Write is successfull");
                        Wizard.SetButtonState(MethodPageButtonState.Back);
                        Controller.ClearAllHotItems();
                        Wizard.AddMethodPath("mAOutputsFlow");
                        callback();
                        // This return keeps a successful write from falling into the abort routing
                        // below.
                        return;
                    }
                    else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Debug("mAOutputPage :: maOutput1Page : Write is failed");
                        bool notificationDisplayed = Controller.HandleErrorWarningMessages(writeResponse);
                        if(notificationDisplayed && Controller.ParentWindow != null)
                        {
                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                    }        
                    // A response that is null, or neither good nor an error, skips the message
                    // handling but still reaches this abort routing, just as an error does after
                    // its messages are shown.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                }));
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Back);
                Wizard.AddMethodPath("mAOutputsFlow");
                callback();
            }

        }

        /// <summary>
        /// Unlike the other cancel handlers here, this one marks a custom abort and removes all
        /// pages rather than only the current path before routing to CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        /// <summary>
        /// Derives the unit item to write. When DEN_ReferredViscMethod equals
        /// SayboltViscosityMethod, a MatrixDataUnit equal to SayboltKinematicViscosityUnit picks
        /// DEN_KinematicViscosityUnits and any other unit picks DEN_DynamicViscosityUnits; any
        /// other method picks DEN_KinematicViscosityUnits. Example: method 2 with unit 100 gives
        /// DEN_DynamicViscosityUnits carrying SpecialViscosityUnit's value.
        /// </summary>
        private ItemValue GetViscosityUnit()
        {
            if (Controller == null || Controller.Device == null)
                return null;

            ItemValue itemValue = null;

            EnumDataItem specialViscosityUnit = Controller.GetItem("SpecialViscosityUnit") as EnumDataItem;
            if (specialViscosityUnit != null && specialViscosityUnit.IsHot)
            {
                // The hot flag is cleared before the variables are read, so when either variable
                // is missing or null the method returns null and no unit value goes into the
                // write.
                Controller.ClearHotItem("SpecialViscosityUnit");
                int viscosityMethodValue = -1;
                int viscosityUnitValue = -1;
                string configuredItem = string.Empty;
                IVariable viscMethodVariable = Controller.Device.GetVariable("DEN_ReferredViscMethod");
                if (viscMethodVariable != null && viscMethodVariable.Value != null)
                    viscosityMethodValue = Convert.ToInt16(viscMethodVariable.Value);
                IVariable viscUnitVariable = Controller.Device.GetVariable("MatrixDataUnit");
                if (viscUnitVariable != null && viscUnitVariable.Value != null)
                    viscosityUnitValue = Convert.ToInt16(viscUnitVariable.Value);

                // A value of -1 marks a variable that was missing or null; both variables must be
                // present for a value to be built.
                if (viscosityMethodValue != -1 && viscosityUnitValue != -1)
                {
                    if (viscosityMethodValue == SayboltViscosityMethod)
                    {
                        if (viscosityUnitValue == SayboltKinematicViscosityUnit)
                            configuredItem = "DEN_KinematicViscosityUnits";
                        else
                            configuredItem = "DEN_DynamicViscosityUnits";
                    }
                    else
                        configuredItem = "DEN_KinematicViscosityUnits";

                    itemValue = new ItemValue(configuredItem, specialViscosityUnit.Value);
                }
            }
            return itemValue;
        }
    }
}
