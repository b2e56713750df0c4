/*
 * Drives property-grid widgets whose slots hold either a command address
 * ("ConfigurationSlot1Widget") or a process-variable code
 * ("ProcessVariableSlotType2PropertyGridWidget"). On the first device value change it turns each
 * slot's device number into combo text of the form "n - label", looking the number up in the
 * "commandSection" of "1600EthernetV0.xml" or in the "PVEnumeration" enumeration. Before a write
 * it turns what the user typed or picked back into a number and writes the hot items. Any entry it
 * cannot resolve is flagged through DataItemStatus, which then raises a rejection dialog. The
 * input assembly type item shows or hides two stack layouts.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.EthernetIP;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
	/// <summary>
	/// class ConfigurationSlotMediator
	/// </summary>
	public class ConfigurationSlotMediator : WidgetMediatorBase
	{
		#region Private Members

		/// <summary>
		/// IsItemsLoaded
		/// </summary>
		public bool IsItemsLoaded;

		/// <summary>
		/// SoftwareRevision
		/// </summary>
		private float softRev = 0;

		/// <summary>
		/// ConfiguartionSlots
		/// </summary>
		public EthernetIPConfiguration _ModbusConfiguration;

		/// <summary>
		/// bool value whether Ill therre in the ItemValueCollection
		/// </summary>
		private bool DataItemStatus = false;

		#endregion

		#region Constuctor
		/// <summary>
		/// ConfigurationSlotMediator
		/// </summary>
		/// <param name="name"></param>
		/// <param name="dataConfiguration"></param>
		public ConfigurationSlotMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
			: base(name, dataConfiguration, widgetDefinition, logger)
		{
			this._Log = logger;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// GetDataItemDefinitionAddress
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		public ModbusCommandDefinition GetDataItemDefinitionAddress(int address)
		{
			// Re-reads the XML on every lookup, and _ModbusConfiguration must already have been
			// created by InitializeSubscription.
			this._ModbusConfiguration.Load("1600EthernetV0.xml");
			ModbusCommandDefinition modbusCommandDefinition = null;
			Section configurationSection = this._ModbusConfiguration.GetSection("commandSection");

			try
			{
				// Linear scan where the first definition whose Address matches and whose DataType
				// is not "Bool" wins, so a Bool entry at the same address is skipped. Address 10
				// returns the first non-Bool command at 10, and no match returns null.
				foreach (IConfigurationElement p in configurationSection.Children)
				{
					if (configurationSection != null)
					{
						modbusCommandDefinition = configurationSection.GetElement(p.Name) as ModbusCommandDefinition;
						if (modbusCommandDefinition != null && modbusCommandDefinition.Address == address && modbusCommandDefinition.DataType != "Bool")
						{
							return modbusCommandDefinition;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An exception while walking the section is logged and reported as null, the same
				// as no match.
				this._Log.Error("ModbusDeviceConfiguration :: GetDataItemDefinitionAddress :Failed to get dataItem" + ex.ToString());
			}

			return null;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// InitializeSubscription
		/// </summary>
		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			// Created after the base subscription because it needs the device's TypeLoader, and
			// GetDataItemDefinitionAddress relies on it.
			this._ModbusConfiguration = new EthernetIPConfiguration("1600EthernetV0.xml", this._DeviceWidget.Device.TypeLoader, this._Log);
		}

		/// <summary>
		/// DataItemAdded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
		{
			base.DataItemAdded(sender, eventArgs);
			string inputAssemblyType = string.Empty;

			// The PV widget keeps its assembly type in ProcessVariableAssemblyType and every other
			// widget uses ConfigureInputAssemblyType. BeforeWriteItems makes the same choice.
			inputAssemblyType = this._DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget" ? "ProcessVariableAssemblyType" : "ConfigureInputAssemblyType";

			// A newly added item resets the assembly type to "1", which hides both layouts through
			// EnableDisableValue.
			this._DeviceWidget.GetItem(inputAssemblyType).SetValue("1");
			EnableDisableValue("1");
		}

		/// <summary>
		/// AfterSubscribe
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
		}

		/// <summary>
		/// Change the UI based on InputAssembly Value
		/// </summary>
		/// <param name="InputAssemblyValue"></param>
		public void EnableDisableValue(string InputAssemblyValue)
		{
			IControl firstFourthControl = this._DeviceWidget.GetControl("MediumStackLayout");
			IControl fifthSixthControl = this._DeviceWidget.GetControl("LargeStackLayout");

			// If either layout control is missing, nothing changes, even when the other one
			// exists.
			if (firstFourthControl != null && fifthSixthControl != null)
			{
				StackLayout firstFourthLayout = firstFourthControl as StackLayout;
				StackLayout fifthSixthLayout = fifthSixthControl as StackLayout;

				// "1" hides both layouts, "2" shows only MediumStackLayout, and "3" shows both.
				// Any other value leaves them as they are.
				switch (InputAssemblyValue)
				{
					case "1":
						{
							if (firstFourthLayout != null)
							{
								firstFourthLayout.Visible = false;
							}

							if (fifthSixthLayout != null)
							{
								fifthSixthLayout.Visible = false;
							}

							break;
						}
					case "2":
						{
							if (firstFourthLayout != null)
							{
								firstFourthLayout.Visible = true;
							}

							if (fifthSixthLayout != null)
							{
								fifthSixthLayout.Visible = false;
							}

							break;
						}
					case "3":
						{
							if (firstFourthLayout != null)
							{
								firstFourthLayout.Visible = true;
							}

							if (fifthSixthLayout != null)
							{
								fifthSixthLayout.Visible = true;
							}
							break;
						}
					default:
						break;
				}
			}
		}

		/// <summary>
		/// DeviceValueChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);

			// IsItemsLoaded lets the combo text fill run only once per mediator, on the first
			// device value change. It is set even when the widget name matches neither case, and
			// later changes reach only the base handler.
			if (this._DeviceWidget != null && this._DeviceWidget.Name != null && !IsItemsLoaded)
			{
				if (this._DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget")
				{
					UpdateComboBoxTextPV(this._DeviceWidget);
				}

				if (this._DeviceWidget.Name == "ConfigurationSlot1Widget")
				{
					UpdateComboBoxText(this._DeviceWidget);
				}

				IsItemsLoaded = true;
			}
		}

		/// <summary>
		/// UpdateComboBoxText
		/// </summary>
		/// <param name="deviceWidget"></param>
		public void UpdateComboBoxText(IWidgetController deviceWidget)
		{
			foreach (IDataItem di in deviceWidget.BindableItemCollection)
			{
				DataItem item = di as DataItem;

				if (di.Name.Trim().Contains("ConfigurationIndexSlot"))
				{
					// The device holds a zero-based index, while the combo and the command lookup
					// use it plus one, so a stored 9 is shown and looked up as 10.
					// BeforeWriteItems subtracts the one again before writing.
					int intMsgNumber = this.Device.ReadValue<ushort>(di.Name) + 1;

					IControl configIndex = this._DeviceWidget.GetControl(di.Name);
					if (configIndex != null)
					{
						SOLRELIO.Controls.SelectControl control = configIndex as SOLRELIO.Controls.SelectControl;
						if (control != null)
						{
							int idxvalue = 0;
							if (int.TryParse(intMsgNumber.ToString(), out idxvalue))
							{
								ModbusCommandDefinition TheCommandItem = GetDataItemDefinitionAddress(idxvalue);
								if (TheCommandItem != null)
								{
									string strDeviceValue = string.Empty;

									EnumDataItem enumData = item as EnumDataItem;
									// When the enum's current value already names the found
									// command, Combotext is not called. Otherwise the label comes
									// from the variable definition's Label resource, or else from
									// the resource keyed by the command's ToString text.
									if (enumData.CurrentEnumDataValue != null && enumData.CurrentEnumDataValue.Name == TheCommandItem.Name)
									{
										strDeviceValue = enumData.CurrentEnumDataValue.Text;
									}
									else
									{
										VariableDefinition variableDefinition = this._DeviceWidget.Device.GetVariableDefinition(TheCommandItem.ToString());
										if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Label))
										{
											strDeviceValue = this.Device.ResourceProvider.GetString(variableDefinition.Label);
										}
										else
										{
											strDeviceValue = this.Device.ResourceProvider.GetString(TheCommandItem.ToString());
										}

										// Shown as number and label, for example "10 - <label>".
										strDeviceValue = intMsgNumber.ToString() + " - " + strDeviceValue;
										control.Combotext(strDeviceValue);
									}
								}
								else
								{
									// No command at that address, so the combo shows the bare
									// number and the item is marked hot and BadOutOfService.
									DataItem dataItem = this._DeviceWidget.GetItem(di.Name);
									control.Combotext(intMsgNumber.ToString());
									dataItem.IsHot = true;
									dataItem.Status = IOStatus.BadOutOfService;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// UpdateComboBoxTextForPV
		/// </summary>
		/// <param name="deviceWidget"></param>
		private void UpdateComboBoxTextPV(IWidgetController deviceWidget)
		{
			foreach (IDataItem di in deviceWidget.BindableItemCollection)
			{
				bool IsAvailabe = false;
				// PV slots use the device value as is, with no offset, and match its text against
				// the Value of each PVEnumeration entry.
				if (di.Name.Trim().Contains("TransmitterVarIndexSlot") || di.Name.Trim().Contains("TransmitterVariableSlot"))
				{
					ushort strDeviceValue = this.Device.ReadValue<ushort>(di.Name);
					IControl configIndex = this._DeviceWidget.GetControl(di.Name);
					if (configIndex != null)
					{
						SelectControl control = configIndex as SelectControl;
						if (control != null)
						{
							string strComboValue = string.Empty;
							DataItem dataItem = this._DeviceWidget.GetItem(di.Name);

							foreach (IConfigurationElement enumItemConfig in ((ConfigurationElement)this.Device.FDADeviceConfiguration.GetEnumeration("PVEnumeration")).Children)
							{
								EnumItemDefinition enumItemText = (EnumItemDefinition)enumItemConfig;

								EnumDataItem PvVar = dataItem as EnumDataItem;

								if (strDeviceValue.ToString() == enumItemText.Value)
								{
									// The enum's current text is used when there is one. Otherwise
									// "n - label" is built from the entry's Label resource, for
									// example "3 - <label>".
									if (PvVar.CurrentEnumDataValue != null && PvVar.Value == dataItem.Value)
									{
										strComboValue = PvVar.CurrentEnumDataValue.Text;
									}
									else
									{
										strComboValue = this.Device.ResourceProvider.GetString(enumItemText.Label);
										strComboValue = strDeviceValue.ToString() + " - " + strComboValue;
									}

									control.Combotext(strComboValue);
									IsAvailabe = true;
									// A match clears the hot flag, and the first matching entry
									// ends the search.
									dataItem.IsHot = false;
									break;
								}
							}

							// No entry matched, so the raw number stays visible and the item is
							// flagged hot and BadOutOfService.
							if (!IsAvailabe)
							{
								control.Combotext(strDeviceValue.ToString());
								dataItem.IsHot = true;
								dataItem.Status = IOStatus.BadOutOfService;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// UpdateComboBoxText
		/// </summary>
		/// <param name="valueCollection"></param>
		public void UpdateComboBoxText(ItemValueCollection valueCollection)
		{
			foreach (ItemValue itemValue in valueCollection)
			{
				if (itemValue.Name.Trim().Contains("ConfigurationIndexSlot"))
				{
					IControl configIndex = this._DeviceWidget.GetControl(itemValue.Name);
					if (configIndex != null)
					{
						SelectControl control = configIndex as SelectControl;
						if (control != null)
						{
							string strComboValue = control.GetComboText();
							Regex expr = new Regex("^[0-9]+$");

							// Only text made wholly of digits, such as a typed number, is
							// resolved. Text already in "n - label" form fails the pattern and
							// passes on unchanged.
							if (expr.IsMatch(strComboValue))
							{
								int idxvalue = 0;
								if (int.TryParse(strComboValue, out idxvalue))
								{
									// The typed number is looked up as is, without the +1 used
									// when reading, and the write loop later subtracts one from
									// it.
									ModbusCommandDefinition TheCommandItem = GetDataItemDefinitionAddress(idxvalue);

									if (TheCommandItem != null)
									{
										string strDeviceValue = string.Empty;

										VariableDefinition variableDefinition = this.Device.GetVariableDefinition(TheCommandItem.ToString());
										if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Label))
										{
											strDeviceValue = this.Device.ResourceProvider.GetString(variableDefinition.Label);
										}
										else
										{
											strDeviceValue = this.Device.ResourceProvider.GetString(TheCommandItem.ToString());
										}

										strDeviceValue = idxvalue.ToString() + " - " + strDeviceValue;
										control.Combotext(strDeviceValue);

										// Stores the number in the hot value that the write loop
										// in BeforeWriteItems parses.
										itemValue.Value = idxvalue;
									}
									else
									{
										// For an unknown address the item is flagged, but
										// DataItemStatus is not set here. ChangeToHotState sets it
										// later because the combo text is still digits.
										DataItem dataItem = this._DeviceWidget.GetItem(itemValue.Name);
										dataItem.IsHot = true;
										dataItem.Status = IOStatus.BadOutOfService;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// UpdatePVComboBoxText
		/// </summary>
		/// <param name="valueCollection"></param>
		private void UpdatePVComboBoxText(ItemValueCollection valueCollection)
		{
			int idxvalue = 0;
			foreach (ItemValue itemValue in valueCollection)
			{
				bool IsAvailabe = false;
				// Every hot item other than the two assembly type items is treated as a PV slot.
				if (itemValue.Name != "ConfigureInputAssemblyType" && itemValue.Name != "ProcessVariableAssemblyType")
				{
					IControl configIndex = this._DeviceWidget.GetControl(itemValue.Name);
					if (configIndex != null)
					{
						SelectControl control = configIndex as SelectControl;

						if (control != null)
						{
							string strComboValue = control.GetComboText();
							// Listed display strings such as "3 - Density" become "3", so picked
							// entries and typed numbers both reach the digit check. Any other
							// label is left unchanged and skipped by that check.
							strComboValue = PVComboBoxText(strComboValue);

							Regex expr = new Regex("^[0-9]+$");

							if (expr.IsMatch(strComboValue))
							{
								DataItem dataItem = this._DeviceWidget.GetItem(itemValue.Name);
								// When parsing fails, for example on a digit string too long for
								// int, TryParse leaves idxvalue at 0, and that 0 is what the else
								// branch stores.
								if (int.TryParse(strComboValue, out idxvalue))
								{
									foreach (IConfigurationElement enumItemConfig in ((ConfigurationElement)this.Device.FDADeviceConfiguration.GetEnumeration("PVEnumeration")).Children)
									{
										EnumItemDefinition enumItemText = (EnumItemDefinition)enumItemConfig;
										if (idxvalue.ToString() == enumItemText.Value)
										{
											string strDeviceValue = this.Device.ResourceProvider.GetString(enumItemText.Label);

											strDeviceValue = strComboValue + " - " + strDeviceValue;
											control.Combotext(strDeviceValue);
											// For a found entry, the combo shows "n - label" and
											// the hot value becomes the number.
											IsAvailabe = true;

											itemValue.Value = idxvalue;
											break;
										}
									}

									// The code is not in the enumeration, yet the value is still
									// stored and passed to the write. The item is flagged and
									// DataItemStatus is set so that BeforeWriteItems shows the
									// rejection dialog.
									if (!IsAvailabe)
									{
										control.Combotext(strComboValue);
										dataItem.IsHot = true;
										dataItem.Status = IOStatus.BadOutOfService;
										itemValue.Value = idxvalue;
										this.DataItemStatus = true;
									}
								}
								else
								{
									dataItem.IsHot = true;
									dataItem.Status = IOStatus.BadOutOfService;
									itemValue.Value = idxvalue;
									this.DataItemStatus = true;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Change the combobox Text to PV Variable
		/// </summary>
		/// <param name="comboText"></param>
		/// <returns></returns>
		private string PVComboBoxText(string comboText)
		{
			// Maps only the exact display strings listed back to their leading number. Any other
			// text is returned unchanged.
			string comBoVal = comboText;
			switch (comboText)
			{
				case "0 - Mass Flow Rate":
					comBoVal = "0";
					break;
				case "1 - Temperature":
					comBoVal = "1";
					break;
				case "2 - Mass Total":
					comBoVal = "2";
					break;
				case "3 - Density":
					comBoVal = "3";
					break;
				case "5 - Volume Flow Rate":
					comBoVal = "5";
					break;
				case "6 - Volume Total":
					comBoVal = "6";
					break;
				case "47 - Drive Gain":
					comBoVal = "47";
					break;
				case "53 - External Pressure":
					comBoVal = "53";
					break;
				case "55 - External Temperature":
					comBoVal = "55";
					break;
				default:
					break;
			}

			return comBoVal;
		}

		/// <summary>
		/// BeforeWriteItems
		/// </summary>
		/// <param name="source"></param>
		/// <param name="eventArgs"></param>
		public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
		{
			base.BeforeWriteItems(source, eventArgs);

			string inputAssemblyType = string.Empty;

			inputAssemblyType = this._DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget" ? "ProcessVariableAssemblyType" : "ConfigureInputAssemblyType";

			DataItem inputAssemblyItem = this._DeviceWidget.GetItem(inputAssemblyType);
			// The user's assembly type choice is pushed into the device value first, so the layout
			// update follows the selection even when there are no hot items.
			inputAssemblyItem.SetDeviceValue(new ItemValueResult { Name = inputAssemblyItem.Name, Value = inputAssemblyItem.UserValue });

			if (inputAssemblyItem != null)
			{
				EnableDisableValue(inputAssemblyItem.Value.ToString());
			}

			ItemValueCollection hotItems = this._DeviceWidget.GetHotItems();
			ItemValueCollection itemValueCollection = new ItemValueCollection();
			ItemCollection itemTotalCollection = new ItemCollection();
			StatusCode status = StatusCode.Good;

			// With no hot items there is nothing to write, but the layout change above has already
			// been applied.
			if (hotItems.Count == 0)
			{
				return;
			}

			// Screen-sourced hot flags are cleared after their values were copied into hotItems,
			// and the steps below set IsHot again on items they reject.
			this._DeviceWidget.ClearHotItemsBySource("Screen");

			// Resolves combo text into numbers in place, depending on the widget type, before the
			// write loop reads the values.
			if (this._DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget")
			{
				this.UpdatePVComboBoxText(hotItems);
			}
			else if (this._DeviceWidget.Name == "ConfigurationSlot1Widget")
			{
				this.UpdateComboBoxText(hotItems);
			}

			foreach (ItemValue itemValue in hotItems)
			{
				if (itemValue.Value != null && itemValue.Name != "ConfigureInputAssemblyType" && itemValue.Name != "ProcessVariableAssemblyType")
				{
					DataItem deviceItem = this._DeviceWidget.GetItem(itemValue.Name);

					// For command slots, the displayed one-based number is turned back into the
					// zero-based index, so 10 is written as 9. The eight listed values are written
					// unchanged.
					if (this._DeviceWidget.Name != "ProcessVariableSlotType2PropertyGridWidget")
					{
						int value;
						if (int.TryParse(itemValue.Value.ToString(), out value))
						{
							switch (value)
							{
								case 246:
								case 250:
								case 258:
								case 248:
								case 252:
								case 260:
								case 290:
								case 418:
									break;
								default:
									--value;
									itemValue.Value = value.ToString();
									break;
							}
						}
						else
						{
							// A value that is not an int is flagged, counted in DataItemStatus and
							// left out of the write.
							deviceItem.IsHot = true;
							deviceItem.Status = IOStatus.BadOutOfService;
							DataItemStatus = true;
							continue;
						}
					}

					Item item = new Item(itemValue);
					itemTotalCollection.Add(item);
					itemValueCollection.Add(itemValue);
					// The collection grows on each pass, so each call writes all items gathered so
					// far, and status holds only the result of the last call.
					status = this._DeviceWidget.WriteHotItems(itemValueCollection);
				}
			}

			// After the writes, any slot whose combo text is still bare digits is flagged and sets
			// DataItemStatus.
			this.ChangeToHotState(hotItems);
			// The dialog appears only when the last write reported good and at least one slot was
			// unresolved, and showing it resets the flag. Any other outcome refreshes the widget
			// from the device.
			if (StatusCode.IsGood(status) && DataItemStatus)
			{
				DataItemStatus = false;
				StringBuilder sb = new StringBuilder();
				sb.Append(this._DeviceWidget.ResourceProvider.GetString("res_TransmitterRejected"));
				sb.Append("\r\n");
				if (!string.IsNullOrEmpty(status.Message))
				{
					// The first message line gets a "Device: " prefix and later lines get the same
					// number of spaces. Each line is passed to the resource provider as a key.
					string prefix = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
					bool first = true;
					foreach (string value in status.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
					{
						sb.Append(prefix);
						sb.Append(this._DeviceWidget.ResourceProvider.GetString(value));
						sb.Append("\r\n");
						if (first)
						{
							prefix = new string(' ', prefix.Length);
							first = false;
						}
					}
				}
				this._DeviceWidget.Device.ShowUserDialog("res_TransmitterRejected", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1, false);
			}
			else
			{
				this._DeviceWidget.RefreshAsync();
			}

		}

		/// <summary>
		/// ChangetoComboboxHot when Invalid value typed in combobox
		/// </summary>
		/// <param name="itemValues"></param>
		public void ChangeToHotState(ItemValueCollection itemValues)
		{
			string strDeviceValue = string.Empty;
			foreach (ItemValue itemValue in itemValues.Where(p => p.Name != "ConfigureInputAssemblyType" && p.Name != "ProcessVariableAssemblyType"))
			{
				SelectControl control = (this._DeviceWidget.GetControl(itemValue.Name) as SelectControl);
				strDeviceValue = control.GetComboText();
				if (strDeviceValue != null && !string.IsNullOrEmpty(strDeviceValue))
				{
					// Text that is still only digits was not replaced by "n - label" during
					// resolution, so the slot is flagged and DataItemStatus is set.
					if (System.Text.RegularExpressions.Regex.IsMatch(strDeviceValue, "^\\d+$"))
					{
						DataItem dataItem = this._DeviceWidget.GetItem(itemValue.Name);
						dataItem.IsHot = true;
						dataItem.Status = IOStatus.BadOutOfService;
						DataItemStatus = true;
					}
				}
				else
				{
					// Empty combo text is filled with the text of the item's value.
					control.Combotext(itemValue.Value.ToString());
				}
			}
		}

		/// <summary>
		/// event fires when the user value changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			// Any user edit enables Apply on the widget definition.
			_DeviceWidget.Definition.CanApplyEnable = true;
		}

		#endregion
	}
}
