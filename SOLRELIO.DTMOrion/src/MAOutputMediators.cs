/*
 * Mediator for the Output page that reacts to a subscription response by configuring controls for
 * the mA and pulse outputs. On the first successful response it takes each output variable code
 * present in the results and does two things with it. It sets the visibility of the
 * DEN_VelocityCutoff control from the code's value. It also copies the unit of the selected
 * variable onto the related range and limit text controls. After any write that includes an
 * added-damping item, it re-reads those items from the device. All work goes through the shared
 * _DeviceWidget and Device, and the _IsPVUnitUpdated flag limits the unit pass to one per
 * instance.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using System;
using System.Windows.Forms;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
   /// <summary>
   /// Mediator class for the device widget for Output page.
   /// </summary>
   internal class MAOutputMediators : WidgetMediatorBase
   {
        /// <summary>
        /// Once set true by AfterSubscribe it is never cleared in this class, so the unit and
        /// visibility pass runs at most once per mediator instance.
        /// </summary>
        private bool _IsPVUnitUpdated;

      /// <summary>
      /// Initializes a new instance of the MAOutputMediators class.
      /// </summary>
      /// <param name="name">Name of the widget.</param>
      /// <param name="Controller">Intance of object implementing IWidgetController.</param>
      /// <param name="widgetDefinition">The widget definition (i.e. Output.xml)</param>
      public MAOutputMediators(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
          : base(name, Controller, widgetDefinition, logger)
      {
         _Log = logger;
      } 
      /// <summary>
      /// Called after the device widget has been subscribed.
      /// This implementation will update the units of the
      /// related controls once, based on the returned
      /// data item values.
      /// </summary>
      /// <param name="sender">The event source.</param>
      /// <param name="eventArgs">The <see cref="SubscriptionEvent"/> event.</param>
      public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
      {
         // The base handling runs first and always, even when the checks below then skip this
         // class's own work.
         base.AfterSubscribe(sender, eventArgs);

         // Nothing is done without an attached device. The next branch likewise skips responses
         // that are null, have no result collection or carry an error status.
         if (_DeviceWidget == null || _DeviceWidget.Device == null)
         {
            ;
         }
         else if (!(eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null && !Common.StatusCode.IsError(eventArgs.Response.Status)))
         {
            ;
         }
         else
         {
            // This message is logged on every accepted response, although the update below runs
            // only the first time.
            _Log.Debug("MAOutputMediators :: AfterSubscribe : first time update the units...");
            if (!_IsPVUnitUpdated)
            {
               // The flag is set before the codes are checked, so an accepted first response that
               // contains none of them still uses up the one-time update.
               _IsPVUnitUpdated = true;

               // Each call to HideOrShowVelocityCutOff overwrites the same control's visibility,
               // so the last code processed decides. For example, primary code 208 followed by a
               // secondary code of 3 leaves the control hidden.
               if (eventArgs.Response.ResultCollection.Contains("PrimaryMAOVariableCode"))
               {
                  HideOrShowVelocityCutOff("PrimaryMAOVariableCode");
                  DataItem dataItem = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
                  if (dataItem != null)
                  {
                     DataItemEventArgs pvEventArgs = new DataItemEventArgs(dataItem);
                     if (pvEventArgs != null)
                     {
                        UpdateUnits(pvEventArgs);
                     }
                  }
               }

               // This check is independent of the primary one, so both codes are handled when both
               // are present.
               if (eventArgs.Response.ResultCollection.Contains("SecondaryVariableCodeHART"))
               {
                  HideOrShowVelocityCutOff("SecondaryVariableCodeHART");
                  DataItem dataItem = _DeviceWidget.GetItem("SecondaryVariableCodeHART");
                  if (dataItem != null)
                  {
                     DataItemEventArgs pvEventArgs = new DataItemEventArgs(dataItem);
                     if (pvEventArgs != null)
                     {
                        UpdateUnits(pvEventArgs);
                     }
                  }
               }
               // UpdateUnits has no branch for this item name, so only the velocity cut-off
               // visibility is affected here.
               if (eventArgs.Response.ResultCollection.Contains("FreqPulseOutputVariableCode"))
               {
                  HideOrShowVelocityCutOff("FreqPulseOutputVariableCode");
                  DataItem dataItem = _DeviceWidget.GetItem("FreqPulseOutputVariableCode");
                  if (dataItem != null)
                  {
                     DataItemEventArgs pvEventArgs = new DataItemEventArgs(dataItem);
                     if (pvEventArgs != null)
                     {
                        UpdateUnits(pvEventArgs);
                     }
                  }
               }

               else if (eventArgs.Response.ResultCollection.Contains("QuaternaryVariableCodeHART"))
               {
                  // This branch is reached only when FreqPulseOutputVariableCode is absent from
                  // the results. Here too UpdateUnits has no matching branch.
                  HideOrShowVelocityCutOff("QuaternaryVariableCodeHART");
                  DataItem dataItem = _DeviceWidget.GetItem("QuaternaryVariableCodeHART");
                  if (dataItem != null)
                  {
                     DataItemEventArgs pvEventArgs = new DataItemEventArgs(dataItem);
                     if (pvEventArgs != null)
                     {
                        UpdateUnits(pvEventArgs);
                     }
                  }
               }
            }
         }         
      }

      /// <summary>
      /// Reads the named item from the widget and shows the cut-off control only when the value
      /// converts to 208. A missing item, a null value or a missing control leaves visibility
      /// unchanged. A value that Convert.ToInt16 cannot parse or that is outside the Int16 range
      /// makes it throw.
      /// </summary>
      private void HideOrShowVelocityCutOff(string name)
      {
         DataItem dataItem = _DeviceWidget.GetItem(name);
         IControl velocityCutOff = _DeviceWidget.GetControl("DEN_VelocityCutoff");
         if (dataItem != null && dataItem.Value != null && velocityCutOff != null)
         {
            if (Convert.ToInt16(dataItem.Value) == 208)
            {
               velocityCutOff.Visible = true;
            }
            else
            {
               velocityCutOff.Visible = false;
            }
         }
      }

      /// <summary>
      /// Sets the cut-off control's visibility directly from status, and does nothing when the
      /// control does not exist.
      /// </summary>
      private void HideOrShowVelocityCutOff(bool status)
      {
         IControl velocityCutOff = _DeviceWidget.GetControl("DEN_VelocityCutoff");
         if (velocityCutOff != null)
         {
            if (status)
            {
               velocityCutOff.Visible = true;
            }
            else
            {
               velocityCutOff.Visible = false;
            }
         }
      }

      /// <summary>
      /// Builds one read batch of the 4 mA and 20 mA values, sensor limits, minimum span and
      /// damping for the primary or secondary output, chosen by which code item changed. Any other
      /// item name causes no read.
      /// </summary>
      private void UpdateRelatedItems(DataItemEventArgs eventArgs)
      {
         if (_DeviceWidget == null || _DeviceWidget.Device == null)
         {
            return;
         }

         if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
         {
            _Log.Debug("MAOutputMediators :: UpdateRelatedItems : " + eventArgs.Item.Name + " Read the related items...");
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("PrimaryVariableAt4mA"));
            itemCollection.Add(new Item("PrimaryVariableAt20mA"));
            itemCollection.Add(new Item("PrimaryLowerSensorLimit"));
            itemCollection.Add(new Item("PrimaryUpperSensorLimit"));
            itemCollection.Add(new Item("PrimaryMinimumSpan"));
            itemCollection.Add(new Item("AddedDampingOnPrimaryMaOutput"));

            // RefreshAsync returns before the values arrive, so the new values reach the controls
            // later through the widget's value-change handling.
            _DeviceWidget.RefreshAsync(itemCollection);
         }
         if (eventArgs.Item.Name == "SecondaryVariableCodeHART")
         {
            _Log.Debug("MAOutputMediators :: UpdateRelatedItems : " + eventArgs.Item.Name + " Read the related items...");
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("SecondaryVariableAt4mA"));
            itemCollection.Add(new Item("SecondaryVariableAt20mA"));
            itemCollection.Add(new Item("SecondaryLowerSensorLimit"));
            itemCollection.Add(new Item("SecondaryUpperSensorLimit"));
            itemCollection.Add(new Item("SecondaryMinimumSpan"));
            itemCollection.Add(new Item("AddedDampingOnSecondaryMaOutput"));

            _DeviceWidget.RefreshAsync(itemCollection);
         }

      }

      /// <summary>
      /// Called when a device value has been changed.
      /// </summary>
      /// <param name="sender">The event source.</param>
      /// <param name="eventArgs">The DataItemEventArgs object.</param>
      public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
      {
         // Only delegates to the base class; no output-specific handling happens on value changes
         // here.
         base.DeviceValueChanged(sender, eventArgs);
      }

      public override void AfterWriteItems(Object source, ResultItemsEventArgs eventArgs)
      {
         // This guard comes before the base call, so without a device even the base write handling
         // is skipped.
         if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
         {
            return;
         }

         base.AfterWriteItems(source, eventArgs);
         if (eventArgs != null && eventArgs.ItemResultCollection != null)
         {
            ItemCollection itemCollection = new ItemCollection();
            // Only the two added-damping items are collected. For example, a write result for
            // AddedDampingOnPrimaryMaOutput and PrimaryVariableAt4mA triggers a re-read of the
            // damping item alone.
            foreach (ItemResult p in eventArgs.ItemResultCollection)
            {
               if (p.Name == "AddedDampingOnPrimaryMaOutput" || p.Name == "AddedDampingOnSecondaryMaOutput")
               {
                  itemCollection.Add(new Item(p.Name));
               }
            }
            // Skipping an empty collection avoids a refresh request when the write touched no
            // damping item.
            if (itemCollection.Count > 0)
            {
               _DeviceWidget.RefreshAsync(itemCollection);
            }
         }
      }

        #region Private Methods

        /// <summary>
        /// Treats the code item as an EnumDataItem and takes the name of its current enum entry. It
        /// looks that name up as a VariableDefinition on Device and writes its Unit to the five
        /// range and limit controls of the same output. A missing enum value or definition leaves
        /// the units unchanged. The damping items get no unit here.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
      {
         if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
         {
            return;
         }

         if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
         {
            EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
            if (enumDataItem.CurrentEnumDataValue != null)
            {
               VariableDefinition variableCode = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);
               if (variableCode != null)
               {
                  SetUnitDataItemForItem("PrimaryVariableAt4mA", variableCode.Unit);
                  SetUnitDataItemForItem("PrimaryVariableAt20mA", variableCode.Unit);
                  SetUnitDataItemForItem("PrimaryLowerSensorLimit", variableCode.Unit);
                  SetUnitDataItemForItem("PrimaryUpperSensorLimit", variableCode.Unit);
                  SetUnitDataItemForItem("PrimaryMinimumSpan", variableCode.Unit);
               }
            }
         }
         if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryVariableCodeHART")
         {
            EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
            if (enumDataItem.CurrentEnumDataValue != null)
            {
               VariableDefinition variableCode = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);
               if (variableCode != null)
               {
                  SetUnitDataItemForItem("SecondaryVariableAt4mA", variableCode.Unit);
                  SetUnitDataItemForItem("SecondaryVariableAt20mA", variableCode.Unit);
                  SetUnitDataItemForItem("SecondaryLowerSensorLimit", variableCode.Unit);
                  SetUnitDataItemForItem("SecondaryUpperSensorLimit", variableCode.Unit);
                  SetUnitDataItemForItem("SecondaryMinimumSpan", variableCode.Unit);
               }
            }
         }
      }

      /// <summary>
      /// Applies the unit only to a control that is a TextControl. A null or empty unit is passed
      /// on as an empty string, so the unit is cleared rather than left as it was.
      /// </summary>
      private void SetUnitDataItemForItem(string itemName, string unit)
      {
         if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
         {
            return;
         }

         IControl control = _DeviceWidget.GetControl(itemName);
         if (control is TextControl)
         {
            TextControl textControl = control as TextControl;
            if (textControl != null)
            {
               if (!string.IsNullOrEmpty(unit))
               {
                  textControl.SetUnitDataItem(unit);
               }
               else
               {
                  textControl.SetUnitDataItem("");
               }
            }
         }
      }

      /// <summary>
      /// Only DTMPopupWindow instances are brought to the front, via their window handle. A null
      /// window or any other window type is ignored.
      /// </summary>
      private void SetForegroundWindow(System.Windows.Window window)
      {
         if (window != null)
         {
            DTMPopupWindow dtmPopupWindow = window as DTMPopupWindow;
            if (dtmPopupWindow != null)
            {
               DTMPopupWindow.SetForegroundWindow(DTMPopupWindow.GetWindowHandle(dtmPopupWindow));
            }
         }
      }

      #endregion
   }
}
