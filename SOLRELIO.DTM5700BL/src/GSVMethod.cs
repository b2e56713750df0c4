/*
 * Writes the gas standard volume settings on Next and then chooses the next wizard path from them.
 * Enter and ReEnter enable Next. OnNext rejects entries that fail their input mask; when something
 * changed, it reads five items from the controller and writes their values to the device in one
 * batch. Navigation does not wait for that write: the path is picked right away from
 * EnableGasStdVolCalcs and GSVFlowRateUnitCode, and then the hot items are cleared.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
  internal class GSVMethod : MethodPage
  {
    public GSVMethod(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
      _Log = logger;
    }

    /// <summary>
    /// Next is enabled as soon as the page is shown or shown again.
    /// </summary>
    public override void Enter()
    {
      base.Enter();
      Wizard.SetButtonState(MethodPageButtonState.Next);
    }

    public override void ReEnter()
    {
      base.ReEnter();
      Wizard.SetButtonState(MethodPageButtonState.Next);
    }

    public override void OnNext(LoadNextCallback callback)
    {
      if (Controller == null || Controller.Device == null)
      {
        _Log.Error("GSVMethod :: OnNext : Verification value is Null");
        return;
      }
      // Invalid input returns here with Next re-enabled and nothing written.
      if (Controller.IsInValidHotItemsExist())
      {
        Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", Common.SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, Common.SOLRELIOMessageBoxDefaultButton.Button3, false);
        if (Controller.ParentWindow != null)
        {
          IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
          DTMPopupWindow.SetForegroundWindow(windowHandle);
        }

        Wizard.SetButtonState(MethodPageButtonState.Next);
        return;
      }
      Wizard.SetButtonState(MethodPageButtonState.WaitingForIO);
      if (Controller.IsDirty)
      {
        var enableCalcsItem = Controller.GetItem("EnableGasStdVolCalcs") as EnumDataItem;
        var flowRateUnitItem = Controller.GetItem("GSVFlowRateUnitCode") as EnumDataItem;
        var densityItem = Controller.GetItem("GSVDensityForCalculation");
        var flowCutOffItem = Controller.GetItem("GSVFlowCutOff");
        var densityUnitItem = Controller.GetItem("DensityUnitCode") as EnumDataItem;
        var itemValueCollection = new ItemValueCollection();
        // All five items and their values must be present; if any is missing, the method logs and
        // returns without writing or navigating.
        if (enableCalcsItem == null || enableCalcsItem.Value == null || (flowRateUnitItem == null || flowRateUnitItem.Value == null) || (densityItem == null || densityItem.Value == null || (flowCutOffItem == null || flowCutOffItem.Value == null)) || (densityUnitItem == null || densityUnitItem.Value == null))
        {
          _Log.Error("GSVMethod :: OnNext : Enum DataItem Value is Null");
          return;
        }
        itemValueCollection.Add(new ItemValue("EnableGasStdVolCalcs", enableCalcsItem.Value));
        itemValueCollection.Add(new ItemValue("GSVFlowRateUnitCode", flowRateUnitItem.Value));
        itemValueCollection.Add(new ItemValue("GSVDensityForCalculation", densityItem.Value));
        itemValueCollection.Add(new ItemValue("GSVFlowCutOff", flowCutOffItem.Value));
        itemValueCollection.Add(new ItemValue("DensityUnitCode", densityUnitItem.Value));
        // The values are sent straight to the device as one collection. The response handler only
        // raises the parent window on a handled error and never changes the path.
        Controller.Device.WriteAsync(new OperationContext(), itemValueCollection, writeResponse =>
        {
          if (writeResponse == null || !StatusCode.IsError(writeResponse.Status) || (!Controller.HandleErrorWarningMessages(writeResponse) || Controller.ParentWindow == null))
            return;
          IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
          DTMPopupWindow.SetForegroundWindow(windowHandle);
        });
      }
      System.Collections.ObjectModel.Collection<SOLRELIO.Data.Item> collection = new ItemCollection();
      collection.Add(new SOLRELIO.Data.Item("EnableGasStdVolCalcs"));
      collection.Add(new SOLRELIO.Data.Item("GSVFlowRateUnitCode"));
      SOLRELIO.Data.DataItem enableItem = this.Controller.GetItem("EnableGasStdVolCalcs");
      SOLRELIO.Data.DataItem unitItem = this.Controller.GetItem("GSVFlowRateUnitCode");
      this.Wizard.SetButtonState(MethodPageButtonState.Next);
      // Convert.ToBoolean turns a null value into false, and the unit is converted only when the
      // first test passes. For example, true with 253 goes to GSV1Flow, while true with 252, or
      // false with 253, goes to CompleteFlow.
      if (enableItem != null && unitItem != null && (Convert.ToBoolean(enableItem.Value) && Convert.ToInt16(unitItem.Value) == 253))
      {
        if (this.Wizard != null)
        {
          this.Wizard.RemoveAllPages();
          this.Wizard.AddMethodPath("GSV1Flow");
          // callback is called before Next is set, so the button state is applied after the wizard
          // has been told to continue.
          callback();
          this.Wizard.SetButtonState(MethodPageButtonState.Next);
        }
      }
      else
      {
        if (this.Wizard != null)
        {
          this.Wizard.RemoveAllPages();
          this.Wizard.AddMethodPath("CompleteFlow");
          callback();
        }
      }
      // This runs after navigation whichever path was taken, even when a device write has only
      // been started and not finished.
      Controller.ClearAllHotItems();
    }

    public override void OnCancel(LoadCancelCallback callback)
    {
      // Cancel resets IsMethodAborted and swaps the current path for CancelFlow.
      base.OnCancel(callback);
      Wizard.IsMethodAborted = false;
      Wizard.RemoveCurrentMethodPath();
      Wizard.AddMethodPath("CancelFlow");
      callback();
    }
  }
}
