/*
 * Two mediators that put the device's totalizer names on seven text controls, and one of them also
 * enables or disables each totalizer's start and stop controls. Names come from seven
 * "TotalizerNDevicelabel" items, each read asynchronously at low priority in the widget's session,
 * and every name is trimmed and written to the "ConfigTotalizerN" text control with the same
 * number. TotalizerMediator also fills the names from items already held by the widget after
 * subscription. It refreshes the start/stop controls after subscription and after every completed
 * read, so they follow each "StartStopTotalizerN" value.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;
using System;
using SOLRELIO.Controls;
namespace SOLRELIO.DTM5700BL
{
	/// <summary>
	/// Mediator for the totalizer page: sets the seven totalizer names and keeps the seven
	/// start/stop control pairs in step with the device's running state.
	/// </summary>
	class TotalizerMediator : WidgetMediatorBase
	{
		#region Construction
		public TotalizerMediator(string name,
						   IWidgetController dataConfiguration,
						   WidgetDefinition widgetDefinition,
						   ILogger logger)
			: base(name, dataConfiguration, widgetDefinition, logger)
		{
			// Stores the logger in _Log, which every null check below writes to.
			_Log = logger;
		}
		#endregion
		#region public methods
		/// <summary>
		/// Event that gets fired after the ReadAsync call on Subscribed items has completed.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="eventArgs"></param>
		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			// The base handling runs first so the widget's items hold the values just read before
			// ShowProgressOfInventory looks at them.
			base.AfterReadItems(source, eventArgs);
			// Re-evaluates all seven start/stop pairs on every completed read, so the controls
			// track a totalizer starting or stopping on the device.
			ShowProgressOfInventory();
		}
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
			// Each call copies the named item's device value into the text control with the same
			// number, for example Totalizer3Devicelabel to ConfigTotalizer3. A call that finds a
			// missing item, control or non-text control logs the problem and leaves that label
			// unchanged.
			SetDeviceDynamicLabel("Totalizer1Devicelabel", "ConfigTotalizer1");
			SetDeviceDynamicLabel("Totalizer2Devicelabel", "ConfigTotalizer2");
			SetDeviceDynamicLabel("Totalizer3Devicelabel", "ConfigTotalizer3");
			SetDeviceDynamicLabel("Totalizer4Devicelabel", "ConfigTotalizer4");
			SetDeviceDynamicLabel("Totalizer5Devicelabel", "ConfigTotalizer5");
			SetDeviceDynamicLabel("Totalizer6Devicelabel", "ConfigTotalizer6");
			SetDeviceDynamicLabel("Totalizer7Devicelabel", "ConfigTotalizer7");
			// Sets the start/stop controls once right after subscribing instead of waiting for the
			// first read to finish.
			ShowProgressOfInventory();

		}

		/// <summary>
		/// Pairs each StartStopTotalizerN item with its StartTotalizerN and StopTotalizerN
		/// controls, numbered 1 to 7.
		/// </summary>
		private void ShowProgressOfInventory()
		{
			ShowInProgress("StartStopTotalizer1", "StartTotalizer1", "StopTotalizer1");
			ShowInProgress("StartStopTotalizer2", "StartTotalizer2", "StopTotalizer2");
			ShowInProgress("StartStopTotalizer3", "StartTotalizer3", "StopTotalizer3");
			ShowInProgress("StartStopTotalizer4", "StartTotalizer4", "StopTotalizer4");
			ShowInProgress("StartStopTotalizer5", "StartTotalizer5", "StopTotalizer5");
			ShowInProgress("StartStopTotalizer6", "StartTotalizer6", "StopTotalizer6");
			ShowInProgress("StartStopTotalizer7", "StartTotalizer7", "StopTotalizer7");
		}

		/// <summary>
		/// Treats variableName as a running flag. A value that converts to 1 disables the start
		/// control, and the stop control is enabled unless the device reports secure mode. Any
		/// other value, a null value or a missing item enables start and disables stop. For
		/// example, 1 with secure mode off gives start disabled and stop enabled, 1 with secure
		/// mode on disables both, and 0 or 2 gives start enabled and stop disabled.
		/// </summary>
		private void ShowInProgress(string variableName, string enableControl, string disableControl)
		{
			// Both the widget and Device are used below, so a missing one leaves every control
			// unchanged.
			if (_DeviceWidget == null || Device == null)
			{
				_Log.Error("TotalizerMediator :: ShowInProgress : DeviceWidget is Null");
				return;
			}
			DataItem item = _DeviceWidget.GetItem(variableName);
			// Convert.ToInt16 throws for a value that is not numeric text or is outside the range
			// of a short, so such a value does not reach the else branch.
			if (item != null && item.Value != null && Convert.ToInt16(item.Value) == 1)
			{
				EnableOrDisableControl(enableControl, false);

				// With secure mode on, a running totalizer gets no usable start or stop control on
				// this page.
				if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
				{
					EnableOrDisableControl(disableControl, false);
				}
				else
				{
					EnableOrDisableControl(disableControl, true);
				}
			}
			else
			{
				// A stopped totalizer, or one whose state cannot be read, can be started but not
				// stopped.
				EnableOrDisableControl(enableControl, true);
				EnableOrDisableControl(disableControl, false);
			}
		}

		/// <summary>
		/// Sets Enabled on a named control and logs when the widget has no such control. It does
		/// not check _DeviceWidget itself; ShowInProgress checks it before calling.
		/// </summary>
		private void EnableOrDisableControl(string controlName, bool value)
		{
			IControl control = _DeviceWidget.GetControl(controlName);
			if (control == null)
			{
				_Log.Error("TotalizerMediator :: EnableOrDisableControl :verification value is NULL");
				return;
			}
			control.Enabled = value;
		}

		/// <summary>
		/// Takes the label text from the item's DeviceValue. The item must also have a non-null
		/// Value, or the label is left unchanged.
		/// </summary>
		private void SetDeviceDynamicLabel(string deviceLabelName, string controlName)
		{
			if (_DeviceWidget == null)
			{
				_Log.Error("TotalizerMediator :: ShowInProgress : DeviceWidget is Null");
				return;
			}
			DataItem item = _DeviceWidget.GetItem(deviceLabelName);
			// A missing item, a null device value or a null value all end the method with one
			// logged error.
			if (item == null || item.DeviceValue == null || item.Value == null)
			{
				_Log.Error("TotalizerMediator :: SetDeviceDynamicLabel :verification value is NULL");
				return;
			}
			// Trimming drops padding around the device's text, so a value of "  Flow  " shows as
			// "Flow".
			string TotalizerLable =  item.DeviceValue.ToString().Trim();
			IControl control = _DeviceWidget.GetControl(controlName);
			if (control == null)
			{
				_Log.Error("TotalizerMediator :: SetDeviceDynamicLabel :verification value is NULL");
				return;
			}
			// Only a TextControl can show a label. Any other control type is logged and skipped.
			TextControl tControl = control as TextControl;
			if (tControl == null)
			{
				_Log.Error("TotalizerMediator :: SetDeviceDynamicLabel :verification value is NULL");
				return;
			}
			tControl.SetLabel(TotalizerLable);
			
		}
		
		/// <summary>
		/// Besides the base subscription setup, starts a one-off read of the seven device label
		/// items so that the name controls are filled from fresh device values.
		/// </summary>
		public override void InitializeSubscription()
		{
			// Runs first so the base setup is in place before _DeviceWidget and its AsyncIO are
			// used.
			base.InitializeSubscription();
			
			// The read needs a widget with a device and a session, so nothing is requested without
			// one.
			if (_DeviceWidget == null || _DeviceWidget.Device == null)
			{
				_Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
				return;
			}

			ItemCollection itemCollection = new ItemCollection();
			itemCollection.Add(new Item("Totalizer1Devicelabel"));
			itemCollection.Add(new Item("Totalizer2Devicelabel"));
			itemCollection.Add(new Item("Totalizer3Devicelabel"));
			itemCollection.Add(new Item("Totalizer4Devicelabel"));
			itemCollection.Add(new Item("Totalizer5Devicelabel"));
			itemCollection.Add(new Item("Totalizer6Devicelabel"));
			itemCollection.Add(new Item("Totalizer7Devicelabel"));

			// Low priority and the widget's own SessionID for this label read.
			OperationContext context = new OperationContext();
			context.Priority = OperationPriority.Low;
			context.SessionID = _DeviceWidget.SessionID;

			// Read the totalizer labels from the device
			_DeviceWidget.AsyncIO.ReadAsync(context, itemCollection, readResponse =>
			{
				// The callback runs after the read completes, so the widget and device are checked
				// again at that point.
				if (_DeviceWidget == null || _DeviceWidget.Device == null)
				{
					_Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
					return;
				}
				// Labels are applied only when the status is good and all seven items came back.
				// If even one is missing, none of the seven labels change, and this branch writes
				// no log.
				if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel") 
					&& readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel") && readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
				{
					// The fixed order of this array decides the order in which the seven controls
					// are updated.
					string[] deviceLabelArray = new string[7];
					deviceLabelArray[0] = "Totalizer1Devicelabel";
					deviceLabelArray[1] = "Totalizer2Devicelabel";
					deviceLabelArray[2] = "Totalizer3Devicelabel";
					deviceLabelArray[3] = "Totalizer4Devicelabel";
					deviceLabelArray[4] = "Totalizer5Devicelabel";
					deviceLabelArray[5] = "Totalizer6Devicelabel";
					deviceLabelArray[6] = "Totalizer7Devicelabel";

					foreach (string deviceLabel in deviceLabelArray)
					{
						// A single null entry is logged and skipped, and the other labels are
						// still applied.
						if (readResponse.ResultCollection[deviceLabel].Value == null)
						{
							_Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
							continue;
						}
						// Each case maps item N to control ConfigTotalizerN and trims the text
						// before setting it.
						switch (deviceLabel)
						{
							case "Totalizer1Devicelabel":
								// The Contains check above confirms the entry exists, and an
								// entry with a null Value is skipped before this switch.
								string totalizer1Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer1Lable, "ConfigTotalizer1");
								break;
							case "Totalizer2Devicelabel":
								string totalizer2Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer2Lable, "ConfigTotalizer2");
								break;
							case "Totalizer3Devicelabel":
								string totalizer3Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer3Lable, "ConfigTotalizer3");
								break;
							case "Totalizer4Devicelabel":
								string totalizer4Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer4Lable, "ConfigTotalizer4");
								break;
							case "Totalizer5Devicelabel":
								string totalizer5Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer5Lable, "ConfigTotalizer5");
								break;
							case "Totalizer6Devicelabel":
								string totalizer6Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer6Lable, "ConfigTotalizer6");
								break;
							case "Totalizer7Devicelabel":
								string totalizer7Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer7Lable, "ConfigTotalizer7");
								break;						
						}
					}
				}
			});
		

		}

		/// <summary>
		/// Writes text to a named TextControl. It is called only from the read callback after
		/// _DeviceWidget has been checked, so it does not check the widget again.
		/// </summary>
		private void SetDynamicLabel(string label, string controlName)
		{
            
			IControl control = _DeviceWidget.GetControl(controlName);

			if (control == null)
			{
				_Log.Error("TotalizerMediator :: SetDynamicLabel :verification value is NULL");
				return;
			}

			// A control that exists but is not a TextControl is logged and left unchanged.
			TextControl tControl = control as TextControl;
			if (tControl == null)
			{
				_Log.Error("TotalizerMediator :: SetDynamicLabel :verification value is NULL");
				return;
			}
			tControl.SetLabel(label);
			
		}

		#endregion

        

	}

    /// <summary>
    /// Mediator that only names the seven totalizers. It reads the label items from the device both
    /// when the subscription is set up and again after subscribing, and logs at Debug level rather
    /// than Error.
    /// </summary>
    class TotalizerDynamicLabelMediator : WidgetMediatorBase
    {
        #region Construction
        public TotalizerDynamicLabelMediator(string name,
                           IWidgetController dataConfiguration,
                           WidgetDefinition widgetDefinition,
                           ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Stores the logger in _Log, which every log call in this class writes to.
            _Log = logger;
        }
        #endregion
        /// <summary>
        /// Reads the seven label items again once the subscription exists, so the names reflect the
        /// device at that moment.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and device there is no session or AsyncIO to read through, so the
            // method stops here.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("TotalizerDynamicLabelMediator :: AfterSubscribe :verification value is NULL");
                return;
            }
           
            // Requests the same seven items as InitializeSubscription.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("Totalizer1Devicelabel"));
            itemCollection.Add(new Item("Totalizer2Devicelabel"));
            itemCollection.Add(new Item("Totalizer3Devicelabel"));
            itemCollection.Add(new Item("Totalizer4Devicelabel"));
            itemCollection.Add(new Item("Totalizer5Devicelabel"));
            itemCollection.Add(new Item("Totalizer6Devicelabel"));
            itemCollection.Add(new Item("Totalizer7Devicelabel"));	

			// The label read runs at low priority within the widget's session.
			OperationContext context = new OperationContext();
			context.Priority = OperationPriority.Low;
            context.SessionID = _DeviceWidget.SessionID;
			
			// Read the totalizer labels from the device
			_DeviceWidget.AsyncIO.ReadAsync(context, itemCollection, readResponse =>
			{
				// Rechecked inside the callback because it runs only when the read completes.
				if (_DeviceWidget == null || _DeviceWidget.Device == null)
				{
					_Log.Error("TotalizerDynamicLabelMediator :: AfterSubscribe :verification value is NULL");
					return;
				}
				// Every label is applied only on a good status with all seven items present.
				// Otherwise one Debug message is written and no label changes.
				if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel") 
					&& readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel") && readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
				{
					string[] deviceLabelArray = new string[7];
					deviceLabelArray[0] = "Totalizer1Devicelabel";
					deviceLabelArray[1] = "Totalizer2Devicelabel";
					deviceLabelArray[2] = "Totalizer3Devicelabel";
					deviceLabelArray[3] = "Totalizer4Devicelabel";
					deviceLabelArray[4] = "Totalizer5Devicelabel";
					deviceLabelArray[5] = "Totalizer6Devicelabel";
					deviceLabelArray[6] = "Totalizer7Devicelabel";

					// Walks the seven names in order and sends the trimmed value of item N to
					// ConfigTotalizerN.
					foreach (string deviceLabel in deviceLabelArray)
					{
						switch (deviceLabel)
						{
							case "Totalizer1Devicelabel":
								string totalizer1Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer1Lable, "ConfigTotalizer1");
								break;
							case "Totalizer2Devicelabel":
								string totalizer2Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer2Lable, "ConfigTotalizer2");
								break;
							case "Totalizer3Devicelabel":
								string totalizer3Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer3Lable, "ConfigTotalizer3");
								break;
							case "Totalizer4Devicelabel":
								string totalizer4Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer4Lable, "ConfigTotalizer4");
								break;
							case "Totalizer5Devicelabel":
								string totalizer5Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer5Lable, "ConfigTotalizer5");
								break;
							case "Totalizer6Devicelabel":
								string totalizer6Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer6Lable, "ConfigTotalizer6");
								break;
							case "Totalizer7Devicelabel":
								string totalizer7Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
								SetDynamicLabel(totalizer7Lable, "ConfigTotalizer7");
								break;
						}
					}
				}
				else
				{
					// Covers a null response, a missing result collection, a bad status or any of
					// the seven items absent.
					_Log.Debug("TotalizerDynamicLabelMediator :: AfterSubscribe : Failed to get verification value");
				}
			});

        }

        /// <summary>
        /// Starts the first read of the totalizer names as soon as the base subscription setup has
        /// run. AfterSubscribe reads them again later.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Logged at Debug level, and no read is issued.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Debug("TotalizerDynamicLabelMediator :: InitializeSubscription : verification value is NULL");
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("Totalizer1Devicelabel"));
            itemCollection.Add(new Item("Totalizer2Devicelabel"));
            itemCollection.Add(new Item("Totalizer3Devicelabel"));
            itemCollection.Add(new Item("Totalizer4Devicelabel"));
            itemCollection.Add(new Item("Totalizer5Devicelabel"));
            itemCollection.Add(new Item("Totalizer6Devicelabel"));
            itemCollection.Add(new Item("Totalizer7Devicelabel"));

            OperationContext context = new OperationContext();
            context.Priority = OperationPriority.Low;
            context.SessionID = _DeviceWidget.SessionID;

            // Read the totalizer labels from the device
            _DeviceWidget.AsyncIO.ReadAsync(context, itemCollection, readResponse =>
            {
                // The widget may be gone when the read completes, so it is checked again before
                // any control is touched.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Debug("TotalizerDynamicLabelMediator :: InitializeSubscription : verification value is NULL");
                    return;
                }
                // Same rule as in AfterSubscribe: all seven items and a good status, or no label
                // changes.
                if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel")
                    && readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel") && readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {
                    string[] deviceLabelArray = new string[7];
                    deviceLabelArray[0] = "Totalizer1Devicelabel";
                    deviceLabelArray[1] = "Totalizer2Devicelabel";
                    deviceLabelArray[2] = "Totalizer3Devicelabel";
                    deviceLabelArray[3] = "Totalizer4Devicelabel";
                    deviceLabelArray[4] = "Totalizer5Devicelabel";
                    deviceLabelArray[5] = "Totalizer6Devicelabel";
                    deviceLabelArray[6] = "Totalizer7Devicelabel";

                    foreach (string deviceLabel in deviceLabelArray)
                    {
                        switch (deviceLabel)
                        {
                            case "Totalizer1Devicelabel":
                                string totalizer1Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer1Lable, "ConfigTotalizer1");
                                break;
                            case "Totalizer2Devicelabel":
                                string totalizer2Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer2Lable, "ConfigTotalizer2");
                                break;
                            case "Totalizer3Devicelabel":
                                string totalizer3Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer3Lable, "ConfigTotalizer3");
                                break;
                            case "Totalizer4Devicelabel":
                                string totalizer4Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer4Lable, "ConfigTotalizer4");
                                break;
                            case "Totalizer5Devicelabel":
                                string totalizer5Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer5Lable, "ConfigTotalizer5");
                                break;
                            case "Totalizer6Devicelabel":
                                string totalizer6Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer6Lable, "ConfigTotalizer6");
                                break;
                            case "Totalizer7Devicelabel":
                                string totalizer7Lable = readResponse.ResultCollection[deviceLabel].Value.ToString().Trim();
                                SetDynamicLabel(totalizer7Lable, "ConfigTotalizer7");
                                break;
                        }
                    }
                }
                else
                {
                    // A single Debug entry covers every reason the labels were not applied.
                    _Log.Debug("TotalizerDynamicLabelMediator :: InitializeSubscription : Failed to get verification value");
                }
            });
        }



        /// <summary>
        /// Sets the text of a named TextControl. A missing or non-text control is logged at Debug
        /// level and left unchanged.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {

            IControl control = _DeviceWidget.GetControl(controlName);

            if (control == null)
            {
                _Log.Debug("TotalizerDynamicLabelMediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            // The as-cast yields null for any other control type, which the next check handles.
            TextControl tControl = control as TextControl;
            if (tControl == null)
            {
                _Log.Debug("TotalizerDynamicLabelMediator :: SetDynamicLabel : verification value is NULL");
                return;
            }
            tControl.SetLabel(label);

        }

    }
}
