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
   internal partial class OutputMediator : WidgetMediatorBase
   {
       /// <summary>
       /// Set in AfterSubscribe and cleared by the first 4 mA or 20 mA value change of the
       /// primary output. The secondary output uses its own flag, so each output has its unit
       /// handled again after each subscription.
       /// </summary>
       private bool _IsPVUnitUpdated;

       /// <summary>
       /// Set in AfterSubscribe and cleared by the first 4 mA or 20 mA value change of the
       /// secondary output.
       /// </summary>
       private bool _IsSVUnitUpdated;


      /// <summary>
      /// Initializes a new instance of the OutputMediator class.
      /// </summary>
      /// <param name="name">Name of the widget.</param>
      /// <param name="Controller">Intance of object implementing IWidgetController.</param>
      /// <param name="widgetDefinition">The widget definition (i.e. Output.xml)</param>
      public OutputMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
         : base(name, Controller, widgetDefinition, logger)
      {
         _Log = logger;
      }

      /// <summary>
      /// Called when the widget is activated.
      /// </summary>
      public override void OnWidgetActivate()
      {
         base.OnWidgetActivate();
      }

      /// <summary>
      /// Called when a device value has been changed.
      /// This is required to handle differences when updating
      /// controls using different data values.
      /// </summary>
      /// <param name="sender">The event source.</param>
      /// <param name="eventArgs">The DataItemEventArgs object.</param>
      public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
      {
         base.DeviceValueChanged(sender, eventArgs);
         // The base handler runs first, even when this handler returns early.
         if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null || eventArgs == null)
         {
            return;
         }

         // HandlePVUnit runs again only once after the subscription, when the first range value
         // arrives. Later changes leave the unit labels alone until the next subscription sets the
         // flag again.
         if (eventArgs.Item.Name == "PrimaryVariableAt4mA" || eventArgs.Item.Name == "PrimaryVariableAt20mA")
         {
            if (_IsPVUnitUpdated)
            {
               _IsPVUnitUpdated = false;

               string[] controls = { "PrimaryVariableAt4mA",
                                     "PrimaryVariableAt20mA"
                                   };
               HandlePVUnit("PrimaryMAOVariableCode", controls);
            }
         }
         else if (eventArgs.Item.Name == "SecondaryVariableAt4mA" || eventArgs.Item.Name == "SecondaryVariableAt20mA")
         {
            if (_IsSVUnitUpdated)
            {
               _IsSVUnitUpdated = false;
               string[] controls = { "SecondaryVariableAt4mA",
                                     "SecondaryVariableAt20mA"
                                   };
               HandlePVUnit("SecondaryVariableCodeHART", controls);
            }
         }
      }

      /// <summary>
      /// Called after the device widget has been subscribed.
      /// This implementation will attempt to get the device value
      /// once and refresh the control values based on the returned
      /// data item values.
      /// </summary>
      /// <param name="sender">The event source.</param>
      /// <param name="eventArgs">The <see cref="SubscriptionEvent"/> event.</param>
      public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
      {
         base.AfterSubscribe(sender, eventArgs);

         if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
         {
            return;
         }

         _Log.Debug("OutputMediator :: AfterSubscribe : first time update the units...");
         // Set before the units are handled, so the first range-value change after this
         // subscription triggers one more unit update.
         _IsPVUnitUpdated = true;
         _IsSVUnitUpdated = true;

         string[] primaryControls = { "PrimaryVariableAt4mA",
                                      "PrimaryVariableAt20mA"
                                    };
         HandlePVUnit("PrimaryMAOVariableCode", primaryControls);

         string[] secondaryControls = { "SecondaryVariableAt4mA",
                                        "SecondaryVariableAt20mA"
                                      };
         HandlePVUnit("SecondaryVariableCodeHART", secondaryControls);
      }

      /// <summary>
      /// A non-empty unit is shown as a label text. An empty one falls back to clearing the unit
      /// data item. Names that do not resolve to a TextControl are skipped.
      /// </summary>
      private void SetUnitText(string[] controls, string pvUnitText)
      {
         if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
         {
            return;
         }

         IControl control;
         TextControl textControl;
         foreach (string controlName in controls)
         {
            control = _DeviceWidget.GetControl(controlName);

            if (control is TextControl)
            {
               textControl = control as TextControl;
               if (textControl != null)
               {
                  if (!String.IsNullOrEmpty(pvUnitText))
                  {
                     textControl.SetUnitLabel(pvUnitText);
                  }
                  else
                  {
                     textControl.SetUnitDataItem("");
                  }
               }
            }
         }
      }
   }
}
