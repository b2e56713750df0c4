/*
 * Keeps the Ethernet and IP settings screen consistent and guards network writes. Every
 * initialization and value change recomputes which speed, duplex and address items are editable.
 * Before a write that touches network items, the user is asked to confirm possible communication
 * loss. Declining strips those items from the write. After the write, the code follows up with
 * CoilApplied and, if confirmed, DeviceReset. _YesClicked carries the user's confirmation from
 * BeforeWriteItems to AfterWriteItems.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using NLog;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Controls;
using System.Windows;
using System.Threading;

namespace SOLRELIO.DTM1600RALTEVIO
{
	public class EtherNetSettingsMediator : WidgetMediatorBase, IWidgetMediator
	{
		/******************CONSTRUCTORS*******************/
		bool _YesClicked;
		public EtherNetSettingsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
		}
		public override void Initialize()
		{
			base.Initialize();
			// Running once at start gives the controls the right enabled state before any value
			// changes.
			EnableDisableValue();
		}

		//Event for Changed Device Value
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			EnableDisableValue();
		}
		//Event for Changed User Value
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);

			EnableDisableValue();
		}
		//Function for Enable or Disable Data for Enable Auto Negotiate, Enable Auto Negotiate1, IP Address Display and ObtainIPDHCP
		public void EnableDisableValue()
		{
			// Without a widget or device, no item lookups are possible, so nothing is changed.
			if (_DeviceWidget == null || _DeviceWidget.Device == null)
				return;
			DataItem EnableAutoNegotiate = _DeviceWidget.GetItem("EnableAutoNegotiate");
			DataItem EnableAutoNegotiate1 = _DeviceWidget.GetItem("EnableAutoNegotiate1");
			DataItem ObtainIPDHCP = _DeviceWidget.GetItem("ObtainIPDHCP");
			DataItem IPaddressDisplay = _DeviceWidget.GetItem("IPaddressDisplay");
			// Auto-negotiation on means speed and duplex are chosen by the link, so their manual
			// items are disabled. The second port uses the items ending in 1.
			if (EnableAutoNegotiate != null)
			{
				if (EnableAutoNegotiate.Checked)
				{
					_DeviceWidget.DisableItems("Speed_IP", "Dup_lex");
				}
				else
				{
					_DeviceWidget.EnableItems("Speed_IP", "Dup_lex");
				}
			}
			if (EnableAutoNegotiate1 != null)
			{
				if (EnableAutoNegotiate1.Checked)
				{
					_DeviceWidget.DisableItems("Speed_IP1", "Dup_lex1");
				}
				else
				{
					_DeviceWidget.EnableItems("Speed_IP1", "Dup_lex1");
				}
			}
			// A checked IPaddressDisplay locks the address fields and DHCP choice together, both
			// as widget items and on the DataItem itself.
			if (IPaddressDisplay != null && ObtainIPDHCP != null)
			{
				if (IPaddressDisplay.Checked)
				{
					_DeviceWidget.DisableItems("Ipaddress11", "NetMask", "Default_gateway", "ObtainIPDHCP");
					ObtainIPDHCP.Enabled = false;
				}
				else
				{
					_DeviceWidget.EnableItems("Ipaddress11", "NetMask", "Default_gateway","ObtainIPDHCP");
					ObtainIPDHCP.Enabled = true;
				}
			}
			//Check ObtainIPDHCP is cheecked or not
			if (ObtainIPDHCP != null)
			{
				IPTextNewBox IPaddress11 = _DeviceWidget.GetControl("Ipaddress11") as IPTextNewBox;
				IPTextNewBox NetMask = _DeviceWidget.GetControl("NetMask") as IPTextNewBox;
				IPTextNewBox Default_gateway = _DeviceWidget.GetControl("Default_gateway") as IPTextNewBox;
				// All three IPTextNewBox controls must exist; if any is missing, the DHCP rule is
				// skipped entirely.
				if (IPaddress11 != null && NetMask != null && Default_gateway != null)
				{
					// DHCP supplies the address, so the manual fields are disabled. They are only
					// re-enabled when IPaddressDisplay is not also locking them; otherwise the
					// earlier lock stands.
					if (ObtainIPDHCP.Checked)
					{
						IPaddress11.EnableDiableControl(false);
						NetMask.EnableDiableControl(false);
						Default_gateway.EnableDiableControl(false);
						_DeviceWidget.DisableItems("Ipaddress11", "NetMask", "Default_gateway");
					}
					else if (IPaddressDisplay == null || !IPaddressDisplay.Checked)
					{
						IPaddress11.EnableDiableControl(true);
						NetMask.EnableDiableControl(true);
						Default_gateway.EnableDiableControl(true);
						_DeviceWidget.EnableItems("Ipaddress11", "NetMask", "Default_gateway");

					}
				}
			}
		}
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // Both the dialog and its resource lookups need the device and its ResourceProvider,
            // so the write passes through untouched without them.
            if (_DeviceWidget == null || this.Device == null || this.Device.ResourceProvider == null)
                return;

            // Starts as Yes so that writes needing no prompt count as confirmed.
            SOLRELIOMessageBoxResults CalibSelection = SOLRELIOMessageBoxResults.Yes;
            // Check IP Setting is changes
            List<string> networkItems = (new string[] {
                "IPaddressDisplay",
                "ObtainIPDHCP",
                "Ipaddress11",
                "NetMask",
                "Default_gateway",
                "enableadd_conflict",
                "PrimaryProtocol",
                "QualityOfService"
            }).Where(t2 => (eventArgs.ItemValueCollection.Count(t1 => t2.Contains(t1.Name)) > 0)).ToList();

            // The filter keeps each network name that contains some written item name as a
            // substring. For example, written items NetMask and Speed_IP give networkItems =
            // [NetMask].
            if (networkItems.Count > 0)
            {
                // When PrimaryProtocol is the only network item, the prompt appears only for value
                // 2. Any other value proceeds as Yes and still sets _YesClicked.
                if (networkItems.Count == 1 && networkItems.Contains("PrimaryProtocol") && eventArgs.ItemValueCollection.Contains("PrimaryProtocol") && eventArgs.ItemValueCollection["PrimaryProtocol"].Value != null)
                {
                    if (Convert.ToInt16(eventArgs.ItemValueCollection["PrimaryProtocol"].Value) == 2)
                        CalibSelection = Device.ShowUserDialog(Device.ResourceProvider.GetString("Communicationloss"), SOLRELIOResourceKeys.ApplicationTitle, SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.No, true);
                }
                else
                {
                    CalibSelection = Device.ShowUserDialog(Device.ResourceProvider.GetString("Communicationloss"), SOLRELIOResourceKeys.ApplicationTitle, SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.No, true);
                }

                // Declining removes the network items from this write, so the rest of the batch is
                // still written.
                if (CalibSelection == SOLRELIOMessageBoxResults.No)
                {
                    foreach (string item in networkItems)
                    {
                        if (item != null)
                        {
                            if (eventArgs.ItemValueCollection.Contains(item))
                                eventArgs.ItemValueCollection.Remove(item);
                        }
                    }
                }
                else
                {
                    // The flag stays set until a later AfterWriteItems sees QualityOfService in
                    // its results and clears it.
                    _YesClicked = true;
                }
            }
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            // A write whose only result is PrimaryProtocol needs no follow-up write.
            if (eventArgs.ItemResultCollection.Count == 1 && eventArgs.ItemResultCollection.Contains("PrimaryProtocol"))
                return;
            ItemValueCollection writeItems = new ItemValueCollection();

            if (eventArgs.ItemResultCollection.Contains("ObtainIPDHCP") || eventArgs.ItemResultCollection.Contains("Ipaddress11")
                || eventArgs.ItemResultCollection.Contains("NetMask") || eventArgs.ItemResultCollection.Contains("Default_gateway") || eventArgs.ItemResultCollection.Contains("enableadd_conflict"))
            {
                // This blocks the calling thread for three seconds after an address or DHCP change
                // before CoilApplied is queued.
                Thread.Sleep(3000);
                writeItems.Add(new ItemValue
                {
                    Name = "CoilApplied",
                    Value = true
                });
            }

            // A DeviceReset is only requested when QualityOfService was written and the user had
            // confirmed with Yes.
            if (eventArgs.ItemResultCollection.Contains("QualityOfService") && _YesClicked)
            {
                writeItems.Add(new ItemValue
                {
                    Name = "DeviceReset",
                    Value = true
                });

                _YesClicked = false;
            }

            // The write is issued whenever this point is reached, so the items list may hold
            // CoilApplied, DeviceReset, both or neither.
            _DeviceWidget.Device.WriteAsync(new OperationContext(), writeItems, delegate (WriteResponse WriteResponse)
            {
                if (WriteResponse != null)
                    StatusCode.IsGood(WriteResponse.Status);
            });
        }
    }
}
