/*
 * Drives wizard pages that set up a device through asynchronous reads and writes and then choose
 * which method path the wizard follows next. The matrix-load page writes a file type and triggers
 * a restore. It then waits, reads a status item and maps its value to a named flow. The option
 * page copies a read index into another item. The two setup pages write pending hot items and,
 * after a two-second timer, hand control back to the stored Next callback on the UI thread. Each
 * asynchronous step runs in a delegate that re-checks Controller, Device and Wizard and returns
 * silently if one is null; failure paths clear the wizard's pages and add an abort or error flow
 * before calling the callback.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using DataItem = SOLRELIO.Data.DataItem;
using DataItemBase = SOLRELIO.Data.DataItemBase;
using Item = SOLRELIO.Data.Item;
using ItemCollection = SOLRELIO.Data.ItemCollection;
using ItemValue = SOLRELIO.Data.ItemValue;
using ItemValueCollection = SOLRELIO.Data.ItemValueCollection;

namespace SOLRELIO.DTM1600RALTEVIO
{	
	/// <summary>
	/// Loads a matrix configuration file from device memory when Next is pressed and routes the
	/// wizard by the ConfigFileStatus value the device reports.
	/// </summary>
	class LoadMatrixFilefromInternalMemory : MethodPage
	{
		/// <summary>
		/// Keeps the logger in _Log for the messages written from the asynchronous delegates.
		/// </summary>
		public LoadMatrixFilefromInternalMemory(Logger logger) : base(logger)
		{
			_Log = logger;
		}

		/// <summary>
		/// Chains four steps: write ConfigFileType, write RestoreConfigFile, sleep, read
		/// ConfigFileStatus. Each step starts only inside the previous step's completion delegate,
		/// so the device sees them in that order. The callback runs only after the final flow is
		/// chosen, so the wizard stays on this page meanwhile.
		/// </summary>
		public override void OnNext(LoadNextCallback callback)
		{
			// When a reference is missing this sleeps 7 seconds and returns if a Wizard or
			// Controller reference is still null.
			if (Controller == null || Controller.Device == null || Wizard == null){
				Thread.Sleep(7000);
				if (Controller == null || Controller.Device == null || Wizard == null) { return; }
			}
			 
			// Processing and then Disable are set before any I/O and stay in force for the whole
			// chain; every branch below that calls callback sets Enable first.
			Wizard.SetButtonState(MethodPageButtonState.Processing);
			Wizard.SetButtonState(MethodPageButtonState.Disable);
			// With IsDirty set, the hot items are written before the chain starts; otherwise the
			// else branch runs the same chain without that write.
			if (Controller.IsDirty)
			{
				// If this hot-item write fails, ConfigFileType is never written and
				// ErrorResponseForLoadMatrix picks the abort flow from this response.
				Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
				{
					if (Controller == null || Controller.Device == null || Wizard == null || writeCompleted == null) { return; }
					if (StatusCode.IsGood(writeCompleted.Status))
					{
						var itemValueCollection = new ItemValueCollection();
						// RestoreConfigFile is written only after this write reports a good
						// status; a bad status is routed by its error code further down.
						itemValueCollection.Add(new ItemValue("ConfigFileType", (int)ConfigFileTypeCode.InputFile));
						Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate(WriteResponse writeResponse)
						{
							if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null) { return; }
							if (StatusCode.IsGood(writeResponse.Status))
							{
								var itemValueCollection = new ItemValueCollection();
								// The status of this write only decides whether ConfigFileStatus
								// is read; the outcome of the load itself comes from that later
								// read.
								itemValueCollection.Add(new ItemValue("RestoreConfigFile", true));
								Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate(WriteResponse writeResponseDiagnostic)
								{
									if (Controller == null || Controller.Device == null || Wizard == null || writeResponseDiagnostic == null) { return; }
									if (StatusCode.IsGood(writeResponseDiagnostic.Status))
									{
										// Blocks the calling thread for 7 seconds before the
										// status read. The clean branch waits the same way.
										Thread.Sleep(7000);
										var itemCollection = new ItemCollection();
										itemCollection.Add(new Item("ConfigFileStatus"));
										Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1 }, itemCollection, delegate(ReadResponse readResponse)
										{
											if (Controller == null || Controller.Device == null || Wizard == null || readResponse == null) { return; }
											// Runs only when every guard passes; if the read fails
											// or the status value is missing, the abort flow is
											// routed.
											if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("ConfigFileStatus") && readResponse.ResultCollection["ConfigFileStatus"].Value != null)
											{
												// Values 0, 1 and 2 pick WriteSucessflow,
												// FileNotFoundErrorFlow and BusyFlow; any other
												// value, e.g. 3 or -1, falls to Process_Abort_Flow.
												// Convert.ToInt16 throws for a value that cannot be
												// converted or lies outside the Int16 range.
												if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 0) //Write Sucess
												{
													// Every branch clears the wizard's pages with
													// RemoveAllPages before adding the chosen path.
													Wizard.RemoveAllPages();
													Wizard.AddMethodPath("WriteSucessflow");
												}
												else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 1) //File Not Found Error
												{
													Wizard.RemoveAllPages();
													Wizard.AddMethodPath("FileNotFoundErrorFlow");
												}
												else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 2) // Device is Busy
												{
													Wizard.RemoveAllPages();
													Wizard.AddMethodPath("BusyFlow");
												}
												else  //Process Abort
												{
													Wizard.RemoveAllPages();
													Wizard.AddMethodPath("Process_Abort_Flow");
												}
												
												Wizard.SetButtonState(MethodPageButtonState.Enable);
												callback();
											}
											else
											{
												// A failed read, a null result collection, a missing
												// item or a null value all take Process_Abort_Flow,
												// the same as an unknown status.
												Wizard.RemoveAllPages();
												Wizard.AddMethodPath("Process_Abort_Flow");
												Wizard.SetButtonState(MethodPageButtonState.Enable);
												callback();
											}
										});
									}
									else
									{
										// The restore write failed: buttons are re-enabled and
										// ErrorResponseForLoadMatrix chooses between its two abort
										// flows from this response.
										Wizard.SetButtonState(MethodPageButtonState.Enable);
										ErrorResponseForLoadMatrix(callback, writeResponseDiagnostic);
									}
								});
							}
							else
							{
								// Handles a ConfigFileType write that did not succeed. Status code
								// 9 routes to InvalidFileNamePathFlow and 10 to
								// InvalidFilePathFlow. Any other error code, e.g. 11, routes to
								// InvalidMatrixSelectionPathFlow. A status that is neither good
								// nor an error re-enables the buttons but adds no path and does
								// not call callback.
								if (Wizard == null) { return; }
								Wizard.SetButtonState(MethodPageButtonState.Enable);
								if (StatusCode.IsError(writeResponse.Status))
								{
									if (writeResponse.Status.Code == 9)
									{
										Wizard.RemoveAllPages();
										Wizard.AddMethodPath("InvalidFileNamePathFlow");
										callback();
									}
									else if (writeResponse.Status.Code == 10)
									{
										Wizard.RemoveAllPages();
										Wizard.AddMethodPath("InvalidFilePathFlow");
										callback();
									}
									else
									{
										Wizard.RemoveAllPages();
										Wizard.AddMethodPath("InvalidMatrixSelectionPathFlow");
										callback();
									}
								}
							}
						});
					}
					else
					{
						Wizard.SetButtonState(MethodPageButtonState.Enable);
						ErrorResponseForLoadMatrix(callback, writeCompleted);	
					}
				});
				// Returns at once; the rest of the work happens in the write delegate after OnNext
				// has returned.
				return;
			}
			else
			{
				// Same chain as the dirty branch minus the hot-item write; the two copies must be
				// changed together when flow names or the status mapping change.
				var itemValueCollection = new ItemValueCollection();
				itemValueCollection.Add(new ItemValue("ConfigFileType", (int)ConfigFileTypeCode.InputFile));
				Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate(WriteResponse writeResponse)
				{
					if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null) { return; }
					if (StatusCode.IsGood(writeResponse.Status))
					{
						var itemValueCollection = new ItemValueCollection();
						itemValueCollection.Add(new ItemValue("RestoreConfigFile", true));
						Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate(WriteResponse writeResponseDiagnostic)
						{
							if (Controller == null || Controller.Device == null || Wizard == null || writeResponseDiagnostic == null) { return; }
							if (StatusCode.IsGood(writeResponseDiagnostic.Status))
							{
								Thread.Sleep(7000);
								var itemCollection = new ItemCollection();
								itemCollection.Add(new Item("ConfigFileStatus"));
								Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1 }, itemCollection, delegate(ReadResponse readResponse)
								{
									if (Controller == null || Controller.Device == null || Wizard == null || readResponse == null) { return; }
									if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("ConfigFileStatus") && readResponse.ResultCollection["ConfigFileStatus"].Value != null)
									{
										if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 0) //Write Sucess
										{
											Wizard.RemoveAllPages();
											Wizard.AddMethodPath("WriteSucessflow");
										}
										else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 1) //File Not Found Error
										{
											Wizard.RemoveAllPages();
											Wizard.AddMethodPath("FileNotFoundErrorFlow");
										}
										else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 2) // Device is Busy
										{
											Wizard.RemoveAllPages();
											Wizard.AddMethodPath("BusyFlow");
										}
										else  //Process Abort
										{
											Wizard.RemoveAllPages();
											Wizard.AddMethodPath("Process_Abort_Flow");
										}
											
										Wizard.SetButtonState(MethodPageButtonState.Enable);
										callback();
									}
									else
									{
										Wizard.RemoveAllPages();
										Wizard.AddMethodPath("Process_Abort_Flow");
										Wizard.SetButtonState(MethodPageButtonState.Enable);
										callback();
									}
								});
							}
							else
							{
								Wizard.SetButtonState(MethodPageButtonState.Enable);
								ErrorResponseForLoadMatrix(callback, writeResponseDiagnostic);
							}
						});
					}
					else
					{
						if (Wizard == null) { return; }
						Wizard.SetButtonState(MethodPageButtonState.Enable);
						if (StatusCode.IsError(writeResponse.Status))
						{
							if (writeResponse.Status.Code == 9)
							{
								Wizard.RemoveAllPages();
								Wizard.AddMethodPath("InvalidFileNamePathFlow");
								callback();
							}
							else if (writeResponse.Status.Code == 10)
							{
								Wizard.RemoveAllPages();
								Wizard.AddMethodPath("InvalidFilePathFlow");
								callback();
							}
							else
							{
								Wizard.RemoveAllPages();
								Wizard.AddMethodPath("InvalidMatrixSelectionPathFlow");
								callback();
							}
						}
					}
				});
			}
		}
		
		/// <summary>
		/// Writes ConfigFileType and RestoreConfigFile in one request, with no wait before the
		/// status read and without clearing pages. The read delegate calls callback in every case,
		/// so an unreadable or unrecognised status leaves the path list unchanged and still
		/// advances. A null status value converts to 0 under Convert.ToInt16 and so selects
		/// WriteSucessflow.
		/// </summary>
		private void HandleLoadMatrixMethod(LoadNextCallback callback)
		{
			var itemValueCollection = new ItemValueCollection();
			itemValueCollection.Add(new ItemValue("ConfigFileType", (int)ConfigFileTypeCode.InputFile));
			itemValueCollection.Add(new ItemValue("RestoreConfigFile", true));
			
			Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection,
					delegate(WriteResponse writeResponse)
					{						
						if (Controller == null || Controller.Device == null || Wizard == null)
						{
							_Log.Error("SaveMatrixFiletoInternalMemory :: OnNext : Verification value is Null");
							return;
						}
						// A null or failed write goes to ErrorResponseForLoadMatrix, which returns
						// without calling callback when writeResponse is null.
						if (writeResponse != null && Controller != null && Controller.AsyncIO != null && StatusCode.IsGood(writeResponse.Status))
						{
							var itemCollection = new ItemCollection();
							itemCollection.Add(new Item("ConfigFileStatus"));
							Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1 }, itemCollection, delegate(ReadResponse readResponse)
							{
								if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status))
								{
									if (readResponse.ResultCollection.Contains("ConfigFileStatus") && Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 0) //Write Sucess
									{
										Wizard.AddMethodPath("WriteSucessflow");
									}
									else if (readResponse.ResultCollection.Contains("ConfigFileStatus") && Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 1) //File Not Found Error
									{
										Wizard.AddMethodPath("FileNotFoundErrorFlow");
									}
									else if (readResponse.ResultCollection.Contains("ConfigFileStatus") && Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 2) // Device is Busy
									{
										Wizard.AddMethodPath("BusyFlow");
									}
								}
								callback();
							});
						}
						else
						{
							ErrorResponseForLoadMatrix(callback, writeResponse);
						}
					});
		}
		
		/// <summary>
		/// Failure handler for the load writes. HandleErrorWarningMessages is given the write
		/// response, and its boolean result picks the flow: true selects Process_Abort_Flow and
		/// false selects Process_Abort_FlowForFiveOneDoubleZero. Either way the parent window is
		/// brought forward, Leave() runs, pages are cleared and callback is called last. With a
		/// null reference or a null response it returns without calling callback.
		/// </summary>
		private void ErrorResponseForLoadMatrix(LoadNextCallback callback,WriteResponse writeResponse)
		{
			if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null) { return; }
			if (Controller.HandleErrorWarningMessages(writeResponse))
			{
				if (Controller.ParentWindow != null)
				{
					// Brings the parent window to the foreground before the wizard switches to the
					// abort flow.
					var winHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
					DTMPopupWindow.SetForegroundWindow(winHandle);
				}
				if (Wizard != null)
				{
					Leave();
					Wizard.RemoveAllPages();
					Wizard.AddMethodPath("Process_Abort_Flow");
					callback();
				}
			}
			else
			{
				if (Controller.ParentWindow != null)
				{
					var winHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
					DTMPopupWindow.SetForegroundWindow(winHandle);
				}
				if (Wizard != null)
				{
					Leave();
					Wizard.RemoveAllPages();
					Wizard.AddMethodPath("Process_Abort_FlowForFiveOneDoubleZero");
					callback();
				}
			}
			
			
		}
		
		/// <summary>
		/// Clears IsMethodAborted, drops the current method path and queues CancelFlow before
		/// handing control back; each page class here cancels with these same steps.
		/// </summary>
		public override void OnCancel(LoadCancelCallback callback)
		{
			Wizard.IsMethodAborted = false;
			Wizard.RemoveCurrentMethodPath();
			Wizard.AddMethodPath("CancelFlow");
			callback();
		}
	}
	
	/// <summary>
	/// Offers to activate the configured matrix: with the Yes radio button checked it reads
	/// ConfigFileMatrixBeingConfiguredIndex and writes that value to ActiveCalculationCurve.
	/// Otherwise it goes straight to MethodComplete.
	/// </summary>
	class LoadMatrixFilefromInternalMemoryOption : MethodPage
	{
		public LoadMatrixFilefromInternalMemoryOption(Logger logger) : base(logger)
		{
			_Log = logger;
		}

		public override void OnNext(LoadNextCallback callback)
		{
			if (Controller == null)
			{
				_Log.Error("LoadMatrixFilefromInternalMemoryOption :: OnNext : Verification is failed.");
				return;
			}
			
			var radioButton = Controller.GetControl("Yes") as SOLRELIORadioButton;
			var dataItem = Controller.GetItem("Yes") as DataItem;
			
			// Both the Yes control and the Yes data item must exist and the button must be
			// checked; a missing control is treated like an unchecked one.
			if (radioButton != null && dataItem != null && radioButton.IsChecked())
			{
				var itemCollection = new ItemCollection();
				// Created outside the read delegate and captured by it; it later holds only the
				// ActiveCalculationCurve value.
				var itemValueCollection = new ItemValueCollection();
			
				itemCollection.Add(new Item("ConfigFileMatrixBeingConfiguredIndex"));
				
				Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1 }, itemCollection, delegate (ReadResponse readResponse)
				{					
					if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("ConfigFileMatrixBeingConfiguredIndex"))
					{
						// The index passes through Int16, so a value such as 3 is written
						// unchanged as an int, while one beyond 32767 throws.
						int readData = Convert.ToInt16(readResponse.ResultCollection["ConfigFileMatrixBeingConfiguredIndex"].Value);
						if (Controller == null || Controller.Device == null)
						{
							_Log.Error("LoadMatrixFilefromInternalMemoryOption :: OnNext : Verification is failed.");
							return;
						}
						// The enumeration must exist and have at least one child. Its entries are
						// never compared with readData, so this is only a presence check. On
						// failure it logs and returns without calling callback.
						var enumDefinition = Controller.Device.GetEnumeration("ConfigFileMatrixBeingEnumeration");
						if (enumDefinition == null || enumDefinition.Children == null || enumDefinition.Children.Count <= 0)
						{
							_Log.Error("LoadMatrixFilefromInternalMemoryOption :: OnNext : Verification value is Null");
							return;
						}
						itemValueCollection.Add(new ItemValue("ActiveCalculationCurve", readData));
						Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection,
						delegate(WriteResponse writeResponse)
						{						
							if (Controller == null || Controller.Device == null || Wizard == null)
							{
								_Log.Error("SaveMatrixFiletoInternalMemory :: OnNext : Verification value is Null");
								return;
							}
							// Success appends MethodComplete without clearing pages; failure
							// clears them, sets IsCustomMethodAbort and adds Process_Abort_Flow.
							// Both outcomes reach callback().
							if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsGood(writeResponse.Status))
							{
								Wizard.AddMethodPath("MethodComplete");
							}
							else
							{
								// Only an error status is passed to HandleErrorWarningMessages,
								// and the window is brought forward only when that returns true. A
								// null response or a non-error failure goes to the abort flow
								// without either step.
								if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
								{
									if (Controller.HandleErrorWarningMessages(writeResponse))
									{
										if (Controller.ParentWindow != null)
										{
											var winHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
											DTMPopupWindow.SetForegroundWindow(winHandle);
										}
									}		
								}
								Wizard.RemoveAllPages();
								Wizard.IsCustomMethodAbort = true;
								Wizard.AddMethodPath("Process_Abort_Flow");
							}
							callback();
						});
					}
					else
					{
						// A failed read only logs at debug level and returns, so callback is not
						// called from this page.
						_Log.Debug("LoadMatrixFilefromInternalMemoryOption :: Enter : Failed to get verification value");
						return;
					}
				});
			}
			else
			{
				// Unchecked Yes: no device I/O is done and the method completes directly.
				Wizard.AddMethodPath("MethodComplete");
				callback();
			}
		}
		
		public override void OnCancel(LoadCancelCallback callback)
		{
			Wizard.IsMethodAborted = false;
			Wizard.RemoveCurrentMethodPath();
			Wizard.AddMethodPath("CancelFlow");
			callback();
		}
	}
	/// <summary>
	/// Writes any pending hot items, then hides SetupEventTriggerLayout and shows ProgressText. Two
	/// seconds later a timer event calls the Next callback stored in _Callback.
	/// </summary>
	class SetupEventTriggerMethod : MethodPage
	{
		/// <summary>
		/// Used once per page: created in HandleVisible, then stopped, disposed and cleared in its
		/// first Elapsed event.
		/// </summary>
		private System.Timers.Timer _Timer;
		/// <summary>
		/// Holds the callback from OnNext so the timer handler can finish the step after OnNext has
		/// returned.
		/// </summary>
		private LoadNextCallback _Callback;
		/// <summary>
		/// ProgressText control, looked up when the timer fires; its Dispatcher is used to reach
		/// the UI thread.
		/// </summary>
		private StaticTextBlock _TextControl;
		
		public SetupEventTriggerMethod(Logger logger) : base(logger)
		{
			_Log = logger;
		}
		
		/// <summary>
		/// A null or empty GetHotItems result skips the write and goes straight to HandleVisible.
		/// On a write error the page aborts through Process_Abort_Flow with IsCustomMethodAbort
		/// set; a null response only logs.
		/// </summary>
		public override void OnNext(LoadNextCallback callback)
		{
			_Callback = callback;
			var itemValueCollection = Controller.GetHotItems();
			if (itemValueCollection != null && itemValueCollection.Count > 0)
			{
				Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCallback)
				{
					if (writeCallback == null)
					{
						_Log.Error("SetupEventTriggerMethod :: OnNext : writeCallback value is Null");
						return;
					}
					if (StatusCode.IsError(writeCallback.Status))
					{
						if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
						{
							_Log.Error("SetupEventTriggerMethod :: OnNext : Verification value is Null");
							return;
						}
						Controller.HandleErrorWarningMessages(writeCallback);
						Leave();
						if (Wizard != null)
						{
							Wizard.RemoveAllPages();
							Wizard.IsCustomMethodAbort = true;
							Wizard.AddMethodPath("Process_Abort_Flow");
							callback();
						}
					}
					else
					{
						HandleVisible();
					}
				});
			}
			else
			{
				HandleVisible();
			}
		}
		
		public override void OnCancel(LoadCancelCallback callback)
		{
			Wizard.IsMethodAborted = false;
			Wizard.RemoveCurrentMethodPath();
			Wizard.AddMethodPath("CancelFlow");
			callback();
		}
		
		/// <summary>
		/// Disables the buttons, swaps the layout for the progress text and starts a 2000 ms timer.
		/// If SetupEventTriggerLayout is missing, it logs and returns without a timer, so _Callback
		/// is never called. Here the Wizard calls come before the Controller check.
		/// </summary>
		private void HandleVisible()
		{
			Wizard.SetButtonState(MethodPageButtonState.Processing);
			Wizard.SetButtonState(MethodPageButtonState.Disable);
			
			if (Controller == null)
			{
				_Log.Error("SetupEventTriggerMethod :: HandleVisible : Verification is failed.");
				return;
			}
			
			var control = Controller.GetControl("SetupEventTriggerLayout");
			if (control != null)
			{
				control.Visible = false;
				var textControl = Controller.GetControl("ProgressText");
				if ( textControl != null)
				{
					textControl.Visible = true;
				}
			}
			else
			{
				_Log.Error("SetupEventTriggerMethod :: HandleVisible : Verification is failed.");
				return;
			}
			
			_Timer = new System.Timers.Timer();
			_Timer.Interval = 2000d;
			_Timer.Enabled = true;
			_Timer.Start();
			// Elapsed is attached after Start; with a 2000 ms interval the handler is in place
			// well before the first tick.
			_Timer.Elapsed += OnTimerElapsed;
		}
		
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
		/// is set, which is why the callback is sent through the control's Dispatcher. The timer is
		/// stopped and disposed first so it does not tick again.
		/// </summary>
		private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Wizard.SetButtonState(MethodPageButtonState.Complete);
			_Timer.Stop();
			_Timer.Dispose();
			_Timer = null;
			
			if (Controller == null)
			{
				_Log.Error("SetupEventTriggerMethod :: OnTimerElapsed : Controller is Null.");
				return;
			}
			
			_TextControl = Controller.GetControl("ProgressText") as StaticTextBlock;
			if (_TextControl == null)
			{
				_Log.Error("SetupEventTriggerMethod :: OnTimerElapsed : ProgressText value is Null");
				return;
			}
			
			// CheckAccess is true only on the Dispatcher's own thread; otherwise Invoke runs
			// _Callback synchronously on that thread and blocks the timer thread until it returns.
			if (_TextControl.Dispatcher.CheckAccess())
			{
				_Callback();
			}
			else
			{
				_TextControl.Dispatcher.Invoke(new Action(() => { _Callback(); }));
			}
		}
	}
	
	/// <summary>
	/// Follows the same pattern as SetupEventTriggerMethod using SetupLayout, adding a range check
	/// of FRFMVRecurringTime after a successful hot-item write.
	/// </summary>
	class SetupMethod : MethodPage
	{
		private System.Timers.Timer _Timer;
		private LoadNextCallback _Callback;
		private StaticTextBlock _TextControl;
		
		public SetupMethod(Logger logger) : base(logger)
		{
			_Log = logger;
		}
		
		public override void OnNext(LoadNextCallback callback)
		{
			_Callback = callback;
			if (Controller == null)
			{
				_Log.Error("SetupEventTriggerMethod :: OnNext : Controller is Null.");
				return;
			}
			var itemValueCollection = Controller.GetHotItems();
			if (itemValueCollection != null && itemValueCollection.Count > 0)
			{
				Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCallback)
				{
					if (writeCallback == null)
					{
						_Log.Error("SetupMethod :: OnNext : writeCallback value is Null");
						return;
					}
					if (StatusCode.IsError(writeCallback.Status))
					{
						if (Controller == null || Wizard == null)
						{
							_Log.Error("SetupMethod :: OnNext : Verification value is Null");
							return;
						}
						Controller.HandleErrorWarningMessages(writeCallback);
						Leave();
						Wizard.RemoveAllPages();
						Wizard.IsCustomMethodAbort = true;
						Wizard.AddMethodPath("Process_Abort_Flow");
						callback();
					}
					else
					{
						// A missing item or a null value logs and returns without calling
						// callback, leaving the page waiting.
						var frfmv = Controller.GetItem("FRFMVRecurringTime");
						if (frfmv == null || frfmv.Value == null)
						{
							_Log.Error("SetupMethod :: OnNext : FRFMVRecurringTime value is Null");
							return;
						}
						int readData = Convert.ToInt16(frfmv.Value);
						// Together the two tests accept 0 through 1000 inclusive. For example, 0
						// or 500 show progress and start the timer, while 1001 or -5 leave the
						// page and route to MethodProgressFlow with IsCustomMethodAbort set.
						// Convert.ToInt16 throws for values beyond the Int16 range, such as 40000.
						if (readData == 0 || (readData >= 1 && readData <= 1000) )
						{
							HandleVisible();
						}
						else {
							if (Wizard != null)
							{
								Leave();
								Wizard.RemoveAllPages();
								Wizard.IsCustomMethodAbort = true;
								Wizard.AddMethodPath("MethodProgressFlow");
								callback();
							}
						}				
					}
				});
			}
			else
			{
				HandleVisible();
			}
		}
		
		public override void OnCancel(LoadCancelCallback callback)
		{
			Wizard.IsMethodAborted = false;
			Wizard.RemoveCurrentMethodPath();
			Wizard.AddMethodPath("CancelFlow");
			callback();
		}
		
		private void HandleVisible()
		{
			// Unlike the trigger page, Controller and Wizard are both checked before any button
			// state changes.
			if (Controller == null || Wizard == null)
			{
				_Log.Error("SetupEventTriggerMethod :: OnNext : Controller is Null.");
				return;
			}

			Wizard.SetButtonState(MethodPageButtonState.Processing);
			Wizard.SetButtonState(MethodPageButtonState.Disable);
			var control = Controller.GetControl("SetupLayout");
			if (control != null)
			{
				control.Visible = false;
				var textControl = Controller.GetControl("ProgressText");
				if ( textControl != null)
				{
					textControl.Visible = true;
				}
			}
			else
			{
				_Log.Error("SetupMethod :: HandleVisible : Verification is failed.");
				return;
			}
			
			_Timer = new System.Timers.Timer();
			_Timer.Interval = 2000d;
			_Timer.Enabled = true;
			_Timer.Start();
			_Timer.Elapsed += OnTimerElapsed;
		}
		
		/// <summary>
		/// Works like SetupEventTriggerMethod.OnTimerElapsed: it sets the Complete state, releases
		/// the timer and then runs _Callback on the ProgressText dispatcher thread.
		/// </summary>
		private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Wizard.SetButtonState(MethodPageButtonState.Complete);
			_Timer.Stop();
			_Timer.Dispose();
			_Timer = null;
			_TextControl = Controller.GetControl("ProgressText") as StaticTextBlock;
			if (_TextControl == null)
			{
				_Log.Error("SetupMethod :: OnTimerElapsed : ProgressText value is Null");
				return;
			}
			
			if (_TextControl.Dispatcher.CheckAccess())
			{
				_Callback();
			}
			else
			{
				_TextControl.Dispatcher.Invoke(new Action(() => { _Callback(); }));
			}
		}
		
		/// <summary>
		/// Sets Processing as soon as the page is entered, after base.Enter has run; HandleVisible
		/// later sets Disable and the timer handler sets Complete.
		/// </summary>
		public override void Enter()
		{
			base.Enter();
			Wizard.SetButtonState(MethodPageButtonState.Processing);
		}
	}
}
