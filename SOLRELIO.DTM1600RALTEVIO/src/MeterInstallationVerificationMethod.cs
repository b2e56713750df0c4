/*
 * Routes a meter installation verification wizard by choosing which method path to load next. The
 * first page reads the FlowPresent item and branches to Flowpath or NoFlowpath. On the flow
 * branch, the next page reads the two meter factors from the device asynchronously. It picks
 * Mode8Path when both factors are exactly 1.0 and MeterVerificationStart otherwise, while the
 * no-flow page goes straight to MeterVerificationStart. Each handler calls the wizard callback
 * only after the path list is updated, and returns without calling it when Wizard or Controller is
 * null, so the wizard does not advance.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System;
using SOLRELIO.Controls;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// First branching page; its OnNext decides between the flow and no-flow paths, and its cancel
    /// goes to CancelPath.
    /// </summary>
    public class MeterInstallationVerificationMethod : MethodPage
    {
        public MeterInstallationVerificationMethod(NLog.Logger logger)
         : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard stays on this page.
            if (Wizard == null || Controller == null)
            {
                _Log.Error("MeterInstallationVerificationMethod :: OnNext : Wizard or Controller is null.");
                return;
            }

            SOLRELIO.Data.DataItem flowpresent = Controller.GetItem("FlowPresent");
            // The value is compared as text, so a boolean true (rendered "True") matches; a
            // missing item, a null value, "False" or lower-case "true" all fall through to the
            // no-flow branch.
            if (flowpresent != null && flowpresent.UserValue != null && flowpresent.UserValue.ToString() == "True")
            {
                // Flow is set to 1 only on this branch; the no-flow branch leaves it untouched.
                Controller.SetObject("Flow", 1);
                Wizard.AddMethodPath("Flowpath");
                callback();
                return;
            }
            // Only the no-flow branch drops the current method path before adding its own; the
            // flow branch appends Flowpath and keeps the current path.
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("NoFlowpath");
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                _Log.Error("MeterInstallationVerificationMethod :: OnCancel : Wizard or Controller is Null");
                return;
            }

            // Clearing every queued page first means CancelPath is the only path left to run.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelPath");
            callback();
        }
    }

    /// <summary>
    /// Flow-present page; it asks the device for both meter factors and routes on their values once
    /// the read completes.
    /// </summary>
    public class MeterInstalVerifyFlowPresent : MethodPage
    {
        public MeterInstalVerifyFlowPresent(NLog.Logger logger)
         : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            float smvLPOMeterFactor;
            float smvRPOMeterFactor;

            if (Wizard == null || Controller == null)
            {
                _Log.Error("MeterInstalVerifyFlowPresent :: OnNext : Wizard or Controller is null.");
                return;
            }

            // Both factors go into one read, so the delegate sees them together in a single
            // response.
            SOLRELIO.Data.ItemCollection timeItemCollection = new SOLRELIO.Data.ItemCollection();
            timeItemCollection.Add(new SOLRELIO.Data.Item("SMVLPOMeterFactor"));
            timeItemCollection.Add(new SOLRELIO.Data.Item("SMVRPOMeterFactor"));

            // The read is queued at high priority and OnNext returns at once; the decision and the
            // callback happen later inside the delegate.
            Controller.AsyncIO.ReadAsync(
            new SOLRELIO.Common.OperationContext()
            {
                Priority = SOLRELIO.Common.OperationPriority.High,
            },
            timeItemCollection,
            delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                // Checked again because the delegate runs after OnNext has returned.
                if (Controller == null || Wizard == null)
                {
                    _Log.Error("MeterInstalVerifyFlowPresent :: OnNext : Wizard or Controller is null.");
                    return;
                }

                // Both items must be present with non-null values; otherwise the error is logged
                // and the callback is never called.
                if (readResponse != null && readResponse.ResultCollection != null &&
                readResponse.ResultCollection.Contains("SMVLPOMeterFactor") &&
                    readResponse.ResultCollection["SMVLPOMeterFactor"].Value != null &&
                readResponse.ResultCollection.Contains("SMVRPOMeterFactor") &&
                readResponse.ResultCollection["SMVRPOMeterFactor"].Value != null)
                {
                    bool lpoFactorParsed = float.TryParse(readResponse.ResultCollection["SMVLPOMeterFactor"].Value.ToString(), out smvLPOMeterFactor);
                    bool rpoFactorParsed = float.TryParse(readResponse.ResultCollection["SMVRPOMeterFactor"].Value.ToString(), out smvRPOMeterFactor);

                    if (!lpoFactorParsed || !rpoFactorParsed)
                    {
                        _Log.Error("MeterInstalVerifyFlowPresent :: OnNext : Failed to convert the values");
                        return;
                    }
                }
                else
                {
                    _Log.Error("MeterInstalVerifyFlowPresent :: OnNext : read response or result collection is null.");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error("MeterInstalVerifyFlowPresent :: OnNext : Failed to read.");
                    return;
                }

                // The factors are compared for exact equality: 1.0 and 1.0 go to Mode8Path, while
                // 1.0 and 0.9985 go to MeterVerificationStart.
                if (smvLPOMeterFactor == 1.0f && smvRPOMeterFactor == 1.0f)
                {
                    // Both branches clear all pages first, so the chosen path replaces the queue
                    // rather than extending it.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Mode8Path");
                    callback();
                }
                else
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("MeterVerificationStart");
                    callback();
                }
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                _Log.Error("MeterInstalVerifyFlowPresent :: OnCancel : Wizard or Controller is Null");
                return;
            }

            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelPath");
            callback();
        }
    }

    /// <summary>
    /// No-flow page; it always continues to MeterVerificationStart with no device access.
    /// </summary>
    public class MeterInstalVerifyNoFlowPresent : MethodPage
    {
        public MeterInstalVerifyNoFlowPresent(NLog.Logger logger)
         : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                _Log.Error("MeterInstalVerifyNoFlowPresent :: OnNext : Wizard or Controller is Null");
                return;
            }

            // The current path is swapped out rather than appended to, as on the first page's
            // no-flow branch.
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("MeterVerificationStart");
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                _Log.Error("MeterInstalVerifyNoFlowPresent :: OnCancel : Wizard or Controller is Null");
                return;
            }

            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelPath");
            callback();
        }
    }
}
