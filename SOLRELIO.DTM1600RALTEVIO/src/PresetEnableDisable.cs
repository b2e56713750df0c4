/*
 * Manages the enablement of AOC and batch preset items and forces a batch flow source under gas
 * standard volume calculations. Value changes update FixedAOCValve and may write
 * DiscreteBatchFlowSource. A completed write re-evaluates the preset controls and clears their hot
 * state, so the edited preset values no longer count as pending.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
	public class PresetEnableDisable : WidgetMediatorBase, IWidgetMediator
	{

		#region Constants
		/// <summary>
		/// AOCMethodCode is compared with this value as text.
		/// </summary>
		private const int Fixed5700 = 1;
		#endregion

		#region Constructors
		public PresetEnableDisable(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) :
			base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
		}
		/// <summary>
		/// The enable rules run before the hot item is cleared, so they see the just-written
		/// values.
		/// </summary>
		public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
		{
			base.AfterWriteItems(source, eventArgs);
			EnableDisableControls();
			EnableDisbaleCurrentPresetNumber();
			_DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");
		}
		#endregion
		#region Overriden base members
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			EnableDisableValue();
		}
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			EnableDisableValue();
		}
		#endregion

		//Enables/Disables Controls
		public void EnableDisableValue()
		{
			// Without a widget or device, the method returns before any lookup.
			if (_DeviceWidget == null || _DeviceWidget.Device == null)
				return;


			DataItem AOCMethodCode = _DeviceWidget.GetItem("AOCMethodCode");
			DataItem FixedAOCValve = _DeviceWidget.GetItem("FixedAOCValve");
			// Convert.ToBoolean returns false for a null value, so a missing value leaves the flow
			// source unwritten.
			bool enableGasStdVolCalcs = Convert.ToBoolean(_DeviceWidget.GetItem("EnableGasStdVolCalcs").Value);

			//Disable FixedAOCValve control according to value of AOCMethodCode
			if ((AOCMethodCode.Value).ToString() == Fixed5700.ToString())
			{
				FixedAOCValve.Enabled = true;
			}
			else
			{
				FixedAOCValve.Enabled = false;
			}
			if (enableGasStdVolCalcs) //special logic
			{
				// While gas calculations are enabled, DiscreteBatchFlowSource is rewritten to 0 on
				// every device or user value change.
				ItemValueCollection writeItems = new ItemValueCollection();

				writeItems.Add(new ItemValue("DiscreteBatchFlowSource", 0));
				_DeviceWidget.Device.WriteAsync(new OperationContext(), writeItems, delegate (WriteResponse WriteResponse)
				{
					_Log.Info("PresetEnableDisable :: EnableDisableValue : DiscreteBatchFlowSource write Value is Successfull ");
				});

			}
		}


		//Function to enable disable DiscreteBatchCurrentPresetNumber with respect to DiscreteBatchPresetXEnable
		private void EnableDisbaleCurrentPresetNumber()
		{
			// Ties DiscreteBatchCurrentPresetNumber's enabled state to DiscreteBatchPresetXEnable
			// equalling true, then clears both hot items.
			_DeviceWidget.EnableOrDisableIfValueEqualsTo("DiscreteBatchPresetXEnable", true, new string[] { "DiscreteBatchCurrentPresetNumber" });			
			_DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");			
			_DeviceWidget.ClearHotItem("DiscreteBatchCurrentPresetNumber");
		}

		void EnableDisableControls()
		{
			// DiscreteBatchPresetXEnable depends on DiscreteBatchPresetConfigIndex taking one of
			// the values 1 to 5.
			_DeviceWidget.EnableOrDisableIfValueMatchOne("DiscreteBatchPresetConfigIndex", new int[] { 1, 2, 3, 4, 5 }, new string[] { "DiscreteBatchPresetXEnable" });
		}	

	}
}
