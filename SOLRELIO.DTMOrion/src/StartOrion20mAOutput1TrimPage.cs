/*
 * Drives the wizard step that trims the primary analog output at its 20 mA point. On entry it
 * presets the mASetOutputTo2 item to 20, asks a TrimHelper to fix the primary output at 20 mA, and
 * makes sure the loop-current setting is cached in the wizard container under LOOP_CURRENT. On
 * Next it checks edited items, reads the user's measured value, confirms loop current is enabled
 * and, if the controller holds changes, writes that value to TrimMAOPrimary_20mA asynchronously.
 * The write response either advances the wizard or resets the item and redirects the wizard to
 * Process_Abort_Flow. Cancelling or closing the widget asks the helper to fix the output at 0.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using LoadCancelCallback = SOLRELIO.UI.LoadCancelCallback;
using MethodPage = SOLRELIO.Controls.MethodPage;
using MethodPageButtonState = SOLRELIO.UI.MethodPageButtonState;

namespace SOLRELIO.DTMOrion
{
	#region Classes : StartOrion20mAOutput1TrimPage

	/// <summary>
	/// Method page for the 20 mA trim step; its state is only the helper and the stored Next
	/// callback, both set during the page's own calls.
	/// </summary>
	internal class StartOrion20mAOutput1TrimPage : MethodPage
	{
		#region Fields

		/// <summary>
		/// Created in Enter and then used by ReEnter, the Next path, WidgetClosing and OnCancel
		/// without a null check, so Enter has to run before any of them.
		/// </summary>
		TrimHelper _TrimHelper;
		#endregion

		#region Properties
		/// <summary>
		/// Keeps the callback handed to OnNext so the asynchronous write handler, which runs after
		/// OnNext has returned, can still advance the wizard.
		/// </summary>
		private LoadNextCallback NextCallback { get; set; }
		#endregion

		#region Constructors

		public StartOrion20mAOutput1TrimPage(ILogger logger)
			: base(logger)
		{
			_Log = logger;
		}

		#endregion

		#region Methods : Enter

		/// <summary>
		/// This method will be called when user from previous page try to select this
		/// page.
		/// </summary>
		public override void Enter()
		{
			base.Enter();
			// Presets the field the user edits to the nominal 20 mA target;
			// DoMaTrim20NextOperation later reads whatever value the user left here.
			base.Controller.SetValue("mASetOutputTo2", 20.0);
			base.Wizard.SetButtonState(MethodPageButtonState.Back_Next_Cancel);

			// The helper is built before UpdateLoopCurrentStatus runs, because that method may
			// need it to query the device.
			_TrimHelper = new TrimHelper(base.Controller, _Log);
			_TrimHelper.FixUnFixPrimaryMA(20.0f,(fixresult) =>
			{
			});
			UpdateLoopCurrentStatus();
		}

		public override void ReEnter()
		{
			base.ReEnter();
			// Repeats the 20 mA fix when the page is shown again, reusing the helper built in
			// Enter.
			_TrimHelper.FixUnFixPrimaryMA(20.0f, (fixresult) =>
			{
			});
			base.Wizard.SetButtonState(MethodPageButtonState.Back_Next_Cancel);
			UpdateLoopCurrentStatus();

		}
		#endregion

		#region Methods : OnNext

		public override void OnNext(LoadNextCallback callback)
		{
			// Without a controller or device nothing can be checked or written, so the method
			// returns and the Next callback is never invoked.
			if ((base.Controller == null) || (base.Controller.Device == null))
			{
				return;
			}
			//check for any invalid hot items
			bool result = Controller.IsInValidHotItemsExist();
			// Invalid hot items block the trim: the user gets a warning, the parent window is
			// brought forward and only Cancel stays enabled; the callback is not stored.
			if (result)
			{

				Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
				SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);  //sets forefront of both the window

				if (Controller.ParentWindow != null)
				{
					System.IntPtr popupHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
					SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(popupHandle); 
				}

				Wizard.SetButtonState(MethodPageButtonState.Cancel);
				return;
			}
			// Stored before the asynchronous work starts, because only the write handler or the
			// no-change branch in Trim20MA1 calls it.
			NextCallback = callback;
			// All buttons stay disabled while the loop-current lookup and the write are pending;
			// Trim20MA1 re-enables Cancel on its stop paths.
			Wizard.SetButtonState(MethodPageButtonState.Disabled);
			DoMaTrim20NextOperation();
		}

		/// <summary>
		/// Gathers the measured value and the loop-current state, then hands both to Trim20MA1,
		/// either at once from the cached value or later inside the helper's callback.
		/// </summary>
		private void DoMaTrim20NextOperation()
		{
			bool EnableLoopCurrentModeValue = false;
			float userOutputvalue=0.0f;
			if ((base.Controller == null) || (base.Controller.Device == null))
			{
				return;
			}
			DataItem item = base.Controller.GetItem("mASetOutputTo2");
			if ((item != null && item.Value != null))
			{
				// The item value is turned into text and parsed, so "20.35" becomes 20.35f; when
				// parsing fails TryParse leaves 0, the item is rewritten as 0 and 0 is passed on.
				if (!float.TryParse(item.Value.ToString(), out userOutputvalue))
				{
					base.Controller.SetValue("mASetOutputTo2", userOutputvalue);
				}
			}
			// UpdateLoopCurrentStatus fills this cache; if it is still empty the helper is asked
			// again here, and that answer is not stored back.
			object value = base.WizardContainer.GetValue("LOOP_CURRENT");
			if (value != null)
			{
				EnableLoopCurrentModeValue = System.Convert.ToBoolean(value);
				Trim20MA1(userOutputvalue, EnableLoopCurrentModeValue);
			}
			else
			{
				_TrimHelper.IsLoopCurrentEnabled(loopCallback =>
				{
					EnableLoopCurrentModeValue = System.Convert.ToBoolean(loopCallback);
					Trim20MA1(userOutputvalue, EnableLoopCurrentModeValue);

				});
			}

		}

		/// <summary>
		/// Writes the measured value as the 20 mA trim point when loop current is enabled and the
		/// controller has changes, and handles the device's answer.
		/// </summary>
		private void Trim20MA1(float measuredOutput, bool EnableLoopCurrentModeValue)
		{

			// With loop current disabled no write happens: an information dialog is shown, only
			// Cancel is enabled and NextCallback is not called.
			if (!EnableLoopCurrentModeValue)
			{

				Controller.Device.ShowUserDialog("LoopCurrentDisabled", "res_mAOutput1Trim",
				SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1, false);  //sets forefront of both the window

				if (Controller.ParentWindow != null)
				{
					System.IntPtr popupHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
					SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(popupHandle);
				}

				Wizard.SetButtonState(MethodPageButtonState.Cancel);
				return;
			}

			_Log.Debug("StartOrion20mAOutput1TrimPage :: Trim20MA1 : Start_20_MaTrim : TrimMAOPrimary_20mA WILL be written with value " + measuredOutput.ToString());

			// Variable to set the parameter
			ItemValueCollection trimValue = new ItemValueCollection();

			// Write Value20mA
			ItemValue valueItem20mA = new ItemValue() { Name = "TrimMAOPrimary_20mA", Value = measuredOutput };

			// Add the current values into the Value array
			trimValue.Add(valueItem20mA);

			// Writes only when the controller reports pending changes; otherwise it leaves Cancel
			// enabled and advances through NextCallback without touching the device.
			if (Controller.IsDirty)
			{
				// Asynchronous Write to the sensor
				IAsyncIO item = Controller.AsyncIO;
				OperationContext operationContext = new OperationContext()
				{
					Priority = OperationPriority.Normal
				};
				ItemValueCollection itemValues = trimValue;
				DeviceWriteCallback deviceWriteCallback = (writeTrimResponse =>
				{
					// The handler may run after the page's controller or device is gone, so it
					// re-checks them before using either.
					if ((base.Controller == null) || (base.Controller.Device == null))
					{
						return;
					}
					// Success needs a response, a good overall status and a result collection;
					// anything else falls to the abort path below.
					if ((writeTrimResponse != null) && SOLRELIO.Common.StatusCode.IsGood(writeTrimResponse.Status) && (writeTrimResponse.ResultCollection != null))
					{
						_Log.Debug("StartOrion20mAOutput1TrimPage :: Trim20MA1 : Start_20_MaTrim : TrimMAOPrimary_20mA WRITE Successful for value " + measuredOutput.ToString());

						DataItem dataItem = base.Controller.GetItem("mASetOutputTo2");
						if (dataItem != null)
						{
							// The item is set to its own current value and its hot mark is
							// cleared, so the edited value is no longer treated as pending input.
							base.Controller.SetValue("mASetOutputTo2", dataItem.Value);
							base.Controller.ClearHotItem("mASetOutputTo2");
						}
						// Proceed to next method Page.
						NextCallback();
					}
					// Do not proceed to next method Page.
					else
					{
						// A detailed error dialog appears only when the overall status is an error
						// and the per-item result for TrimMAOPrimary_20mA is itself an error; the
						// text joins resource strings, the item's label and the resource named by
						// its status message.
						if ((writeTrimResponse != null) && SOLRELIO.Common.StatusCode.IsError(writeTrimResponse.Status) && (writeTrimResponse.ResultCollection != null)
						&& (writeTrimResponse.ResultCollection.Contains("TrimMAOPrimary_20mA")))
						{
							ItemResult trimMaIdx20mA = writeTrimResponse.ResultCollection["TrimMAOPrimary_20mA"];
							if (trimMaIdx20mA != null && SOLRELIO.Common.StatusCode.IsError(trimMaIdx20mA.StatusCode))
							{
								string tag = Controller.Device.GetLabelForItem(trimMaIdx20mA.Name);
								String messageToDisplay = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + tag + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(trimMaIdx20mA.StatusCode.Message);
								Controller.Device.ShowUserDialog(messageToDisplay, "res_ApplicationTitle",
								SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);  //sets forefront of both the window

								if (Controller.ParentWindow != null)
								{
									System.IntPtr popupHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
									SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(popupHandle);
								}
							}
						}
						// Every non-success response, with or without the dialog, resets the field
						// to 20 and clears its hot mark.
						base.Controller.SetValue("mASetOutputTo2", 20d);
						base.Controller.ClearHotItem("mASetOutputTo2");

						// Abort current method and go for Process_Abort_Flow method
						if (Wizard != null)
						{
							// Remaining pages are dropped and Process_Abort_Flow is queued before
							// NextCallback, so advancing leads into that flow instead of the next
							// trim page.
							Wizard.RemoveAllPages();
							Wizard.AddMethodPath("Process_Abort_Flow");
							NextCallback();
						}
					}
				});

				item.WriteAsync(operationContext, itemValues, deviceWriteCallback);
			}
			else
			{
				Wizard.SetButtonState(MethodPageButtonState.Cancel);
				NextCallback();
			}
		}

		#endregion

		#region Methods : WidgetClosing

		/// <summary>
		/// On widget close the helper is asked to fix the output at 0; the result is only logged.
		/// </summary>
		public override void WidgetClosing()
		{
			base.WidgetClosing();

			_TrimHelper.FixUnFixPrimaryMA(0, (fix4Result) =>
			{
				_Log.Debug("StartOrion20mAOutput1TrimPage :: WidgetClosing : UnFixing the Value to 0" + fix4Result);
			});

		}

		#endregion

		#region Methods : Leave

		public override void Leave()
		{
			base.Leave();
			// Leaving the page reduces the buttons to Help.
			base.Wizard.SetButtonState(MethodPageButtonState.Help);
		}
		#endregion

		#region Methods : UpdateLoopcurrentStatus

		/// <summary>
		/// Queries loop current only when the wizard container has no cached value, and stores the
		/// answer so later pages and the Next path can read it without a device query.
		/// </summary>
		private void UpdateLoopCurrentStatus()
		{
			//check if LoopCurrent already fetched, use it otherwise fetch it from device
			object value = base.WizardContainer.GetValue("LOOP_CURRENT");
			if (value == null)
			{

				_TrimHelper.IsLoopCurrentEnabled((result) =>
				{
					base.WizardContainer.SetValue("LOOP_CURRENT", result);
					_Log.Debug("StartOrion20mAOutput1TrimPage :: UpdateLoopCurrentStatus : Value = " + result.ToString());
				});
			}
			else
			{
				System.Convert.ToBoolean(value);
			}
		}
		#endregion

		#region Methods : OnCancel

		/// <summary>
		/// Disables the buttons, asks the helper to fix the output at 0 and switches the wizard to
		/// CancelFlow once that request answers.
		/// </summary>
		public override void OnCancel(LoadCancelCallback callback)
		{
			if (base.Wizard != null)
			{
				Wizard.SetButtonState(MethodPageButtonState.Disabled);
			}

			_TrimHelper.FixUnFixPrimaryMA(0, (fixResult) =>
			{
				// These steps wait for the fix callback; the current method path is swapped for
				// CancelFlow before the cancel callback runs, so the wizard continues into that
				// flow.
				Wizard.IsMethodAborted = false;
				Wizard.RemoveCurrentMethodPath();
				Wizard.AddMethodPath("CancelFlow");
				callback();

			});

		}
		#endregion

	}
	#endregion
}
