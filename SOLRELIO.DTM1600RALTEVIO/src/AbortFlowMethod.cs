/*
 * Implements a wizard page that keeps navigation locked while a meter verification run is active.
 * It polls the device until verification reports it is no longer enabled. Enter locks the buttons
 * and starts an interval subscription on the MeterVerificationEnabled item. Each publish reaches
 * the event handler through a UIDispatcher wrapper, and the handler either keeps the lock or
 * enables Cancel and tears the subscription down. OnCancel works only after Enter has created that
 * subscription; it then flags the abort, removes the subscription and sends the wizard to the
 * CancelFlow path.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using NLog;
using System;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class AbortFlowMethod : MethodPage
    {
        /// <summary>
        /// Interval subscription created by SubscribeWidgetParameters. It stays null until Enter
        /// gets past its device check, and OnCancel refuses to continue while it is null.
        /// </summary>
        IDeviceDataSubscription _MVInProgressSubscriptionAbort;
        /// <summary>
        /// Result collection of the latest good publish, overwritten on each one.
        /// </summary>
        ItemValueResultCollection _Results;

        /// <summary>
        ///  Initializes a new instance of the <see cref="AbortFlowMethod"/> class.
        /// </summary>
        /// <param name="logger">Logger associated with this instance.</param>
        public AbortFlowMethod(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Handles entering the method page.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            if (Wizard == null)
            {
                return;
            }
            // Navigation is locked before subscribing; the event handler later re-enables Cancel
            // once verification is reported off.
            Wizard.SetButtonState(MethodPageButtonState.NextAndCancelDisabled);
            Wizard.SetButtonState(MethodPageButtonState.Save);
            // Without a device there is nothing to poll, so the buttons stay disabled and no
            // subscription is made.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("AbortFlowMethod :: OnNext : Verification value is Null");
                return;
            }
            SubscribeWidgetParameters();
        }

        /// <summary>
        /// Called when the user select the Cancel button
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("AbortFlowMethod :: OnCancel : Controller or Controller.Device or Wizard is Null");
                return;
            }
            if (_MVInProgressSubscriptionAbort == null)
            {
                _Log.Error("AbortFlowMethod :: OnCancel :_MVInProgressSubscriptionAbort is Null");
                return;
            }
            // The abort is flagged and the subscription is stopped and removed before the pages
            // are replaced. After the wizard switches to CancelFlow, no further publish reaches
            // the handler.
            Wizard.IsCustomMethodAbort = true;
            _MVInProgressSubscriptionAbort.Unsubscribe();
            Controller.Device.RemoveSubscription(_MVInProgressSubscriptionAbort);
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
        ///<summary>
        ///This Method is used to handle event received from MeterVerification Subscription
        ///</summary>
        ///<param name="sender">The object that generated the event.</param>
        ///<param name="eventArgs">The event arguments for the event.</param>
        private void MVInProgressDeviceSubscriptionEventAbort(object sender, SubscriptionEvent eventArgs)
        {
            if (Controller == null || Controller.Device == null)
            {
                _MVInProgressSubscriptionAbort.Unsubscribe();
                _Log.Error("AbortFlowMethod :: MVInProgressDeviceSubscriptionEventAbort : Verification value is Null");
                return;
            }
            // A malformed publish ends polling completely and leaves the buttons in whatever state
            // they already had.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _MVInProgressSubscriptionAbort.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVInProgressSubscriptionAbort);
                _Log.Error("AbortFlowMethod :: MVInProgressDeviceSubscriptionEventAbort : Response value is Null");
                return;
            }
            // Publishes whose status is not good are ignored, and polling continues with the next
            // one.
            if (StatusCode.IsGood(eventArgs.Response.Status))
            {
                _Results = eventArgs.Response.ResultCollection;
                if (_Results.Contains("MeterVerificationEnabled"))
                {
                    var connectionStatus = Convert.ToInt16(_Results["MeterVerificationEnabled"].Value);
                    // A value of 1 keeps the page locked and polling. Any other value, for example
                    // 0, enables Cancel and stops and removes the subscription.
                    if (connectionStatus == 1)
                    {
                        Wizard.SetButtonState(MethodPageButtonState.NextAndCancelDisabled);
                        Wizard.SetButtonState(MethodPageButtonState.Save);
                    }
                    else
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Cancel);
                        _MVInProgressSubscriptionAbort.Unsubscribe();
                        Controller.Device.RemoveSubscription(_MVInProgressSubscriptionAbort);
                    }
                }
            }
        }

        private void SubscribeWidgetParameters()
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("AbortFlowMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }
            // A new GUID gives each subscription a unique id. The handler is attached to the
            // UIDispatcher wrapper, not to the subscription itself.
            _MVInProgressSubscriptionAbort = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            var UiDispatcher = new UIDispatcher(_MVInProgressSubscriptionAbort);
            _MVInProgressSubscriptionAbort.AddItem(new Item("MeterVerificationEnabled"));
            UiDispatcher.DeviceSubscriptionEvent += MVInProgressDeviceSubscriptionEventAbort;
            // All configuration is done before the subscription is registered with the device and
            // started. This includes the item, the handler, interval 1 and low priority.
            _MVInProgressSubscriptionAbort.PublishingInterval = 1;
            _MVInProgressSubscriptionAbort.Priority = (ushort)SubscriptionPriority.Low;
            Controller.Device.AddSubscription(_MVInProgressSubscriptionAbort);
            _MVInProgressSubscriptionAbort.Subscribe();
        }
    }
}
