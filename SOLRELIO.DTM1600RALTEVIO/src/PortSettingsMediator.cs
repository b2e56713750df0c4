/*
 * Keeps the port settings screen's item enablement in step with the device and user values.
 * Initialization and each value change recompute it. The speed, duplex and address rules match the
 * Ethernet settings mediator, but this one has no DHCP control handling and no write guards.
 */
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
	public class PortSettingsMediator : WidgetMediatorBase, IWidgetMediator
	{
		/******************CONSTRUCTORS*******************/

		public PortSettingsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
		}
		public override void Initialize()
		{
			base.Initialize();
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
			// Without a widget or device there is nothing to enable or disable, so the method
			// returns early.
			if (_DeviceWidget == null || _DeviceWidget.Device == null)
				return;
			DataItem EnableAutoNegotiate = _DeviceWidget.GetItem("EnableAutoNegotiate");
			DataItem EnableAutoNegotiate1 = _DeviceWidget.GetItem("EnableAutoNegotiate1");
			DataItem ObtainIPDHCP = _DeviceWidget.GetItem("ObtainIPDHCP");
			DataItem IPaddressDisplay = _DeviceWidget.GetItem("IPaddressDisplay");
			// A checked auto-negotiate item disables the matching speed and duplex items; an
			// unchecked one re-enables them. Ports 0 and 1 are handled independently.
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
			// Both items must be present; then IPaddressDisplay alone decides whether the address
			// fields and ObtainIPDHCP are editable.
			if (IPaddressDisplay != null && ObtainIPDHCP != null)
			{
				if (IPaddressDisplay.Checked)
				{
					_DeviceWidget.DisableItems("Ipaddress11", "NetMask", "Default_gateway", "ObtainIPDHCP");
					ObtainIPDHCP.Enabled = false;
				}
				else
				{
					_DeviceWidget.EnableItems("Ipaddress11", "NetMask", "Default_gateway", "ObtainIPDHCP");
					ObtainIPDHCP.Enabled = true;
				}
			}
		}
	}
}
