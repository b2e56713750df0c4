/*
 * Widget mediator that adjusts which burst message variable controls are visible based on the
 * device's BurstCommandIndex0 value. Initialize reads that single item asynchronously; in the read
 * callback the value is compared as text, and "33" hides the controls for
 * BurstMessageVariable4Index0 through BurstMessageVariable7Index0 while "9" shows them. A missing
 * widget, device, response, item or value ends the callback early, and any other value leaves
 * visibility as it was. ShoworHideControl applies the chosen visibility to each of the four
 * controls that exists, logging any control that cannot be found.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

using ILogger = SOLRELIO.Util.ILogger;

namespace SOLRELIO.DTMOrion
{
	#region Class : configBurstMediator

	internal class configBurstMediator : WidgetMediatorBase, IWidgetMediator
	{
		#region Constructors

		/// <summary>
		/// To initialize an instance of the configBurstMediator class with the data controller.
		/// </summary>
		/// <param name="name">The name of the widget in which this mediator is defined.</param>
		/// <param name="dataConfiguration">The widget data configuration.</param>
		/// <param name="logger"> Object of the logger</param>
		public configBurstMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
			: base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
		}

		#endregion

		#region Methods : Initialize

		public override void Initialize()
		{
			base.Initialize();
			// Without a widget or device there is nothing to read, so visibility keeps its
			// defaults.
			if ((_DeviceWidget == null) || (_DeviceWidget.Device == null))
			{
				return;
			}

			ItemCollection itemCollection = new ItemCollection();
			itemCollection.Add(new SOLRELIO.Data.Item("BurstCommandIndex0"));

			_DeviceWidget.Device.ReadAsync(new SOLRELIO.Common.OperationContext(), itemCollection,
			(readResponse) =>
			{
				// The callback re-checks the widget and device because they may be gone by the
				// time the read answers.
				if ((_DeviceWidget == null) || (_DeviceWidget.Device == null) || (readResponse == null))
				{
					return;
				}
				ItemValueResultCollection items = readResponse.ResultCollection;
				// A collection that lacks the item is treated the same as a null result, so the
				// callback returns.
				ItemValueResult burstCommand = (items == null || !items.Contains("BurstCommandIndex0")) ? null : items["BurstCommandIndex0"];
				if (burstCommand == null || burstCommand.Value == null)
				{
					return;
				}
				// The value is compared as its string form, so only the exact texts "33" and "9"
				// change visibility.
				string value = burstCommand.Value.ToString();

				if (value == "33")
				{
					ShoworHideControl(false);
				}
				else if (value == "9")
				{
					ShoworHideControl(true);
				}

			});

		}

		/// <summary>
		/// Sets Visible on each of the four named controls; the loop stops if the widget or device
		/// is gone, and a missing control is logged and skipped.
		/// </summary>
		private void ShoworHideControl(bool condition)
		{
			string[] controlnames = new string[] { "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" };
			for (int nameindex = 0; nameindex < controlnames.Length; nameindex++)
			{
				string controlName = controlnames[nameindex];
				if ((_DeviceWidget == null) || (_DeviceWidget.Device == null))
				{
					break;
				}

				IControl control = _DeviceWidget.GetControl(controlName);
				if (control == null)
				{
					_Log.Debug("configBurstMediator :: ShoworHideControl : " + controlName + " is NULL");
				}
				if (control != null)
				{
					control.Visible = condition;
				}
			}

		}
		#endregion

	}
	#endregion
}
