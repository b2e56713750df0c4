/*
 * Runs the wizard page for a meter verification that continues measuring. Next ignores the device:
 * it clears the queued pages and routes to MethodCompleteFlow. Cancel takes AlgorithmProgress from
 * the controller's cached item or, when that item is missing, from an asynchronous read. It then
 * either writes EnableFCFVerification 5 and routes to MVAbortFlow once the write reports good
 * status, or routes to MVCancelFlow. On the asynchronous paths the routing and the cancel callback
 * run inside device callbacks, so OnCancel can return before the wizard moves. The class declares
 * no fields of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Timers;


using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;

using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Page shown while verification runs with measurement continuing. Next ends the method, and
    /// Cancel aborts or reroutes, using the same 0 to 100 progress rule as the held-at-fault page.
    /// </summary>
    class RunMeterVerificationContinueMeasuringMethod : MethodPage
    {
        #region Constructor
        public RunMeterVerificationContinueMeasuringMethod(ILogger logger)
            : base(logger)
        {
            // _Log is set here as well as being passed to the base constructor; every error branch
            // in OnCancel logs through it.
            _Log = logger;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Next does not wait for the verification to finish. The wizard is rerouted straight to
        /// MethodCompleteFlow.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // base.OnNext is not called here. IsCustomMethodAbort is set even on this normal
            // finish, and MethodCompleteFlow is added after the queued pages are dropped, before
            // the callback lets the wizard move on.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("MethodCompleteFlow");
            callback();

        }

        #endregion

        #region Private Events
       
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // The base cancel handling runs first, before the progress check decides where the
            // wizard goes.
            base.OnCancel(callback);
            // canAbort is captured by the read callback below; both branches assign it before
            // reading it, so its initial false is never the deciding value.
            bool canAbort = false;
            // The cached progress is used when present. Otherwise it is read from the device and
            // the same decision runs in the callback. A cached item that has no device value does
            // nothing at all.
            DataItem item = Controller.GetItem("AlgorithmProgress");
            if (item != null)
            {
                if (item.DeviceValue != null)
                {
                    // A value strictly between 0 and 100 means a run is in progress, so the abort
                    // value 5 is written. Any other value cancels without touching the device.
                    int currentProgress = Convert.ToInt16(item.DeviceValue);
                    // For example, a cached value of 42 sets canAbort and sends the abort write,
                    // while 0 or 100 goes to MVCancelFlow. Convert.ToInt16 throws for values
                    // outside the Int16 range, which leaves OnCancel before any routing.
                    if (currentProgress > 0 && currentProgress < 100)
                    {
                        canAbort = true;
                    }
                    else
                    {
                        canAbort = false;
                    }
                    if (canAbort)
                    {
                        SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
                        itemValues.Add(new SOLRELIO.Data.ItemValue("EnableFCFVerification", 5));
                        // Returning here never calls the cancel callback, so the wizard stays on
                        // this page.
                        if (Controller.AsyncIO == null)
                        {
                            _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : Verification value is Null");
                            return;
                        }
                        // The write completes asynchronously; OnCancel returns at once and the
                        // routing below runs only when the device answers.
                        Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, itemValues,
                           new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                           {
                               // The controller is checked again because this callback runs after
                               // OnCancel has returned and may find it gone.
                               if (Controller == null || Controller.Device == null)
                               {
                                   _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : Verification value is Null");
                                   return;
                               }
                               if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                               {
                                   _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : writeResponse value is Null");
                                   return;
                               }

                               if (StatusCode.IsGood(writeResponse.Status))
                               {
                                   // The wizard moves to MVAbortFlow only after a good write
                                   // status. A failed write leaves the page in place.
                                   Wizard.IsCustomMethodAbort = true;
                                   Wizard.RemoveAllPages();
                                   Wizard.AddMethodPath("MVAbortFlow");
                                   // Unlike the held-at-fault page, no subscription is removed
                                   // here, because this page never creates one.
                                   callback();
                               }
                           }));
                    }
                    else
                    {
                        // The control is only checked to be a StaticTextBlock and is not used. If
                        // that check fails, the cancel stops here.
                        IControl control = Controller.GetControl("SmartVerificationStarted");
                        if (control == null)
                        {
                            _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : SmartVerificationStarted value is Null");
                            return;
                        }
                        // A null Wizard also ends the cancel here, without calling the callback.
                        if (!(control is StaticTextBlock) || Wizard == null)
                        {
                            _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : Verification value is Null");
                            return;
                        }
                        // Progress outside 1 to 99 means nothing is aborted on the device; the
                        // page only swaps the wizard's pages for MVCancelFlow.
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("MVCancelFlow");
                        callback();
                    }
                }
            }
            else
            {
                // Only a missing AlgorithmProgress item leads here. The read carries the
                // controller's SessionID and asks for that single item.
                SOLRELIO.Data.ItemCollection _subList = new SOLRELIO.Data.ItemCollection();

                _subList.Add(new SOLRELIO.Data.Item("AlgorithmProgress"));
                // If the read status is bad or no progress value comes back, the cancel callback
                // is never invoked.
                Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 0, SessionID = Controller.SessionID }, _subList,
                new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (Controller == null || Controller.Device == null || readResponse == null)
                    {
                        _Log.Error("Algorithm Progress :: OnNext : Controller is Null");
                        return;
                    }

                    // Contains is checked before the indexer, and the value is checked for null,
                    // so the conversion below gets a non-null value.
                    if (StatusCode.IsGood(readResponse.Status) &&
                        readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("AlgorithmProgress") &&
                        readResponse.ResultCollection["AlgorithmProgress"].Value != null)
                    {
                        // A freshly read value of 100, for example, leaves canAbort false and
                        // routes to MVCancelFlow without writing to the device.
                        int currentProgress = Convert.ToInt16(readResponse.ResultCollection["AlgorithmProgress"].Value);
                        if (currentProgress > 0 && currentProgress < 100)
                        {
                            canAbort = true;
                        }
                        else
                        {
                            canAbort = false;
                        }
                        // This branch repeats the cached-value branch step for step; a change to
                        // one needs the same change in the other to keep both cancel routes alike.
                        if (canAbort)
                        {
                            SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
                            itemValues.Add(new SOLRELIO.Data.ItemValue("EnableFCFVerification", 5));
                            if (Controller.AsyncIO == null)
                            {
                                _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : Verification value is Null");
                                return;
                            }
                            Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, itemValues,
                               new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                               {
                                   if (Controller == null || Controller.Device == null)
                                   {
                                       _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : Verification value is Null");
                                       return;
                                   }

                                   if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                                   {
                                       _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : writeResponse value is Null");
                                       return;
                                   }

                                   if (StatusCode.IsGood(writeResponse.Status))
                                   {
                                       Wizard.IsCustomMethodAbort = true;
                                       Wizard.RemoveAllPages();
                                       Wizard.AddMethodPath("MVAbortFlow");
                                       // callback is the cancel callback captured from OnCancel,
                                       // invoked here from inside two nested device callbacks.
                                       callback();
                                   }
                               }));
                        }
                        else
                        {
                            IControl control = Controller.GetControl("SmartVerificationStarted");
                            if (control == null)
                            {
                                _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : SmartVerificationStarted value is Null");
                                return;
                            }
                            if (!(control is StaticTextBlock) || Wizard == null)
                            {
                                _Log.Error("RunMeterVerificationContinueMeasuringMethod :: OnCancel : Verification value is Null");
                                return;
                            }
                            // IsCustomMethodAbort is set on every route this handler takes, abort
                            // or cancel, before the pages are replaced.
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("MVCancelFlow");
                            callback();
                        }
                    }
                }));
            }
        }



        #endregion
    }
}
