/*
 * Confirms and follows up IP address writes, and warns when a written item needs a power cycle.
 * Before the write, changes to address, netmask or gateway prompt the user. On No, those items are
 * dropped and the UI is rolled back to the prior values. After the write, applied address items
 * trigger a CoilApplied write. Any written link or conflict-detection item shows a power-reset
 * notice.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using NLog;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
	public class PowerResetCycled : WidgetMediatorBase, IWidgetMediator
	{
		/// <summary>
		/// Holds the controller passed to the constructor.
		/// </summary>
		IWidgetController Controller;
		public PowerResetCycled(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) :
			base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
			Controller = dataConfiguration;
		}
		//Before Write Data 
		public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
		{
			base.BeforeWriteItems(source, eventArgs);
			//Check IP Setting is changes
			List<string> networkItems = (new string[] {
				"Ipaddress11",
				"NetMask",
				"Default_gateway"
			}).Where(t2 => (eventArgs.ItemValueCollection.Count(t1 => t2.Contains(t1.Name)) > 0)).ToList();
			// The match keeps each name that contains a written item name, for example a written
			// Ipaddress11 selects Ipaddress11 only.
			if (networkItems.Count > 0)
			{
				if (_DeviceWidget.Device.ShowUserDialog("res_WarnIPReset", SOLRELIOResourceKeys.ApplicationTitle, SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Yes, false) == SOLRELIOMessageBoxResults.No)
				{
					foreach (string item in networkItems)
					{
						// Clearing the hot state first stops the UI from treating the edit as
						// still pending before it is rolled back.
						_DeviceWidget.ClearHotItem(item);
						DataItem writeItem = _DeviceWidget.GetItem(item);

						// Items with no DataItem are not removed, so they are still written.
						if (writeItem != null)
						{
							//Remove the write item from write list
							eventArgs.ItemValueCollection.Remove(item);

							//Rollback UI value to device value
							writeItem.SetDeviceValue(new ItemValueResult { Name = item, Value = writeItem.OldValue });
						}
					}
				}
			}
		}

		public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
		{
			base.AfterWriteItems(source, eventArgs);
			//Check IP Setting is changes
			List<string> networkItems = (new string[] {
				"Ipaddress11",
				"NetMask",
				"Default_gateway"
			}).Where(t2 => (eventArgs.ItemResultCollection.Count(t1 => t2.Contains(t1.Name)) > 0)).ToList();
			//Apply Modified Data Value
			if (networkItems.Count > 0)
			{
				// CoilApplied is written after the address results return so the device takes the
				// new settings into use; the response is not examined.
				ItemValueCollection writeItems = new ItemValueCollection();
				writeItems.Add(new ItemValue { Name = "CoilApplied", Value = true });
				_DeviceWidget.Device.WriteAsync(new OperationContext(), writeItems, delegate (WriteResponse WriteResponse)
				{
				});
			}
			string[] resetItems = new string[] {
				"EnableAutoNegotiate",
				"EnableAutoNegotiate1",
				"Enable_MDI",
				"Speed_IP1",
				"Speed_IP",
				"Dup_lex1",
				"Dup_lex",
				"enableadd_conflict"
			};
			// If any of these settings appear in the write results, the user is told a power reset
			// is needed; there is no prompt to cancel.
			if ((from t2 in resetItems
				 where (eventArgs.ItemResultCollection.Count(t1 => t2.Contains(t1.Name)) > 0)
				 select t2).ToList().Count > 0)
			{
				_DeviceWidget.Device.ShowUserDialog("res_PowerReset", SOLRELIOResourceKeys.ApplicationTitle, SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.OK, false);
				return;
			}
		}
	}
}
