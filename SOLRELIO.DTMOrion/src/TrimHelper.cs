/*
 * Wraps asynchronous device reads and writes used while trimming the current output. Two methods
 * write an AnalogOutValue selector and a FixCurrentFromPrimaryMAO value together in one batch, and
 * one method reads the Bell202HARTLoopCurrentMode item. Each operation goes through the
 * controller's AsyncIO and reports its outcome through the supplied ResultCallback from inside the
 * response delegate, so callers must continue their work in that callback rather than after the
 * call returns. When a write is rejected, the FixCurrentFromPrimaryMAO item error is built from
 * localized resource strings and shown in an error dialog, and then the parent window is brought
 * to the foreground.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

using System.Text;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    public class TrimHelper : IDisposable
    {
        /// <summary>
        /// Logger supplied by the constructor and used for Info-level traces of write outcomes and
        /// read values.
        /// </summary>
        protected ILogger _Log;
        /// <summary>
        /// Gives access to AsyncIO, Device and ParentWindow. Dispose sets it to null, and the
        /// response delegates test for null before touching it.
        /// </summary>
        IWidgetController Controller { set; get; }
        public TrimHelper(IWidgetController controller, ILogger logger)
        {
            Controller = controller;
            _Log = logger;
        }


        /// <summary>
        /// Writing FixCurrentFromPrimaryMAO and AnaLogOutValue 
        /// </summary>
        public void FixUnFixPrimaryMA(Object fixValue,ResultCallback callback)
        {
            // AnalogOutValue is written as 0 here and as 1 in FixUnfixSecondaryMA. Both methods
            // write the same fix item alongside it.
            int analogoutValue = 0;
            ItemValueCollection paramCollection = new ItemValueCollection();
            ItemValue analogValue = new ItemValue { Name = "AnalogOutValue", Value = analogoutValue };
            paramCollection.Add(analogValue);
            ItemValue fixMAValue = new ItemValue { Name = "FixCurrentFromPrimaryMAO", Value = fixValue };
            paramCollection.Add(fixMAValue);
            // fixValue must be non-null, because ToString is called on it here and again in the
            // failure log.
            _Log.Info("TrimHelper :: FixUnFixPrimaryMA :  " + fixValue.ToString());

            // Both items go out in a single request, and the delegate runs when the response
            // arrives.
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 0 }, paramCollection, delegate(WriteResponse writeResponse)
            {

                // When the controller is disposed or the response is incomplete, the delegate
                // returns here without invoking the callback, so the caller receives no answer at
                // all.
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    return;
                
                // Only a good overall status reports true, and the return skips the failure path
                // below.
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status) && writeResponse.ResultCollection != null)
                {
                    callback(true);
                    return;
                }

                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    // One dialog is shown for each failing FixCurrentFromPrimaryMAO result. An
                    // AnalogOutValue error alone produces no dialog, only the false result.
                    foreach (ItemResult result in writeResponse.ResultCollection)
                    {
                        if (result.Name == "FixCurrentFromPrimaryMAO" && StatusCode.IsError(result.StatusCode))
                        {
                            string ItemLabel = Controller.Device.GetLabelForItem(result.Name);

                            // The message has three lines: the rejection text, the parameter
                            // label, and the localized text looked up using the item status
                            // message as a resource key.
                            string statusCode = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" +
                            Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + ItemLabel + " \n" +
                            Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);

                            Controller.Device.ShowUserDialog(statusCode, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button3, true);

                            // After the modal dialog, the parent window is pulled back to the
                            // front through its native handle.
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr windowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                        }
                    }

                }

               // Reached for an error status and also for a status that is neither good nor error,
               // so both cases report false before the failure is logged.
               callback(false);
                    
                _Log.Info("TrimHelper :: FixUnFixPrimaryMA FAILED : PrimaryMaOutputFixed WRITE for value " + fixValue.ToString());
            });
        }


        /// <summary>
        /// Writing FixCurrentFromPrimaryMAO and AnaLogOutValue
        /// </summary>
        public void FixUnfixSecondaryMA(Object fixValue,ResultCallback callback)
        {
            int analogoutValue = 1;
            ItemValueCollection paramCollection = new ItemValueCollection();
            ItemValue analogValue = new ItemValue { Name = "AnalogOutValue", Value = analogoutValue };
            paramCollection.Add(analogValue);
            ItemValue fixMAValue = new ItemValue { Name = "FixCurrentFromPrimaryMAO", Value = fixValue };
            paramCollection.Add(fixMAValue);
            Controller.IsInValidHotItemsExist();
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 0 }, paramCollection, delegate(WriteResponse writeResponse)
            {

                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    return;

                // The delegate performs the same null guard first. Success logs both written
                // values and reports true.
                if (StatusCode.IsGood(writeResponse.Status) && writeResponse.ResultCollection != null)
                {
                    _Log.Info("TrimHelper :: FixUnfixSecondaryMA SUCCESS : AnalogOutValue WRITE for value 1 ");
                    _Log.Info("TrimHelper :: FixUnfixSecondaryMA SUCCESS : FixCurrentFromPrimaryMAO WRITE for value " + fixValue.ToString());
                    callback(true);
                    return;
                }
                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    
                    // Unlike the primary variant, item messages are added to one text block, and a
                    // single dialog is shown. If no fix item failed, the dialog holds only the
                    // rejection header.
                    string AnalogOutstatusCode = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";
                    foreach (ItemResult result in writeResponse.ResultCollection)
                        if (result.Name == "FixCurrentFromPrimaryMAO" && StatusCode.IsError(result.StatusCode))
                        {
                            string ItemLabel = Controller.Device.GetLabelForItem(result.Name);
                            string FixStatusCode = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + ItemLabel + " \n" +
                            Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message); 

                            AnalogOutstatusCode  += FixStatusCode;

                        }

                    Controller.Device.ShowUserDialog(AnalogOutstatusCode, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button3, true);

                    if (Controller.ParentWindow != null)
                    {
                        IntPtr windowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }
                }

               // Every non-good response that passes the null guard ends here with false, whether
               // or not a dialog was shown.
               callback(false);
                
                _Log.Info("TrimHelper :: FixUnfixSecondaryMA Failed : AnalogOutValue WRITE for value 1 ");
                _Log.Info("TrimHelper :: FixUnfixSecondaryMA Failed : FixCurrentFromPrimaryMAO WRITE for value " + fixValue.ToString());
            });
        }



        public void IsLoopCurrentEnabled(ResultCallback callback)
        {
            // If the device configuration has no definition for this item, no read is issued and
            // the callback is never invoked.
            FDAVariableDefinition fdaDataItem = Controller.Device.FDADeviceConfiguration.GetDataItemTag("Bell202HARTLoopCurrentMode");
            // Captured by the response delegate, which assigns the read value to it.
            Object value = null;
            if (fdaDataItem != null)
            {
                var items = new ItemCollection();
                items.Add(new Item("Bell202HARTLoopCurrentMode"));
                // Issued at low priority, unlike the priority-0 writes above.
                Controller.AsyncIO.ReadAsync(
                        new OperationContext { Priority = OperationPriority.Low, },
                        items,
                        delegate(ReadResponse readResponse)
                        {
                            if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                                return;

                            // Requires a good status and an entry for the item. Otherwise the else
                            // branch reports false.
                            if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("Bell202HARTLoopCurrentMode"))
                            {
                                value = readResponse.ResultCollection["Bell202HARTLoopCurrentMode"].Value;
                                // A null value on a good read falls through without calling the
                                // callback.
                                if (value != null)
                                {
                                    // The check compares the value's string form, so any value
                                    // whose text is not "0" counts as enabled. For example, 0
                                    // gives false and 3 gives true.
                                    if (value.ToString() == "0")
                                    {
                                        _Log.Info("TrimHelper :: IsLoopCurrentEnabled : value is 0");
                                        callback(false);
                                        return;
                                    }
                                    else
                                    {
                                        _Log.Info("TrimHelper :: IsLoopCurrentEnabled : value is " + value.ToString());
                                        callback(true);
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Here the callback runs before the log line, which is the reverse
                                // of the order in the write methods.
                                callback(false);
                                _Log.Info("TrimHelper :: FAILED reading IsLoopCurrentEnabled ");
                            }

                        });
            }
        }



        /// <summary>
        /// Runs the shared cleanup and then suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the controller reference is released; the logger is kept. Writes or reads started
        /// after this call will reach Controller.AsyncIO through a null reference.
        /// </summary>
        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (Controller != null)
                {
                    Controller = null;
                }
            }
        }
    }

}
