/*
 * Reads all subscribed items asynchronously on each Execute call and raises the subscription event
 * with the full result set, whether or not any value changed. The results update the device's
 * variables before the event fires, so handlers see the new variable values.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using System;
using System.Threading;
namespace SOLRELIO.Client
{
public class DeviceDataIntervalSubscription : DeviceDataSubscription, IDeviceDataSubscription, IDisposable
{
	private DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;

	public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
	{
		add
		{
			this._DeviceSubscriptionEvent += value;
		}
		remove
		{
			this._DeviceSubscriptionEvent -= value;
		}
	}

	public DeviceDataIntervalSubscription(IDevice device) : base(device)
	{
	}

	public DeviceDataIntervalSubscription(string name, IDevice device) : base(name, device)
	{
	}

	public DeviceDataIntervalSubscription(string name, IDevice device, string sessionID) : base(name, device)
	{
		base._SessionID = sessionID;
	}

	public void Execute()
	{
		if (base._ItemsToSubscribeCollection.Count < 1)
		{
			return;
		}
		if (base._IsActive && this._DeviceSubscriptionEvent != null)
		{
			OperationContext context = new OperationContext();
			context.Priority = base.Priority;
			// The session ID lets the base Unsubscribe cancel this read through CancelRequests.
			context.SessionID = base._SessionID;
			IAsyncResult asyncResult = base._Device.ReadAsync(context, base._ItemsToSubscribeCollection, new DeviceReadCallback((response) =>
			{
				// A response that arrives after Unsubscribe has cleared the active flag is
				// dropped.
				if (base._Device == null || response == null || !base._IsActive || this._DeviceSubscriptionEvent == null || response.ResultCollection == null)
				{
					return;
				}
				base.UpdatedOnce = true;
				base.UpdateVariableCollection(response.ResultCollection);
				SubscriptionEvent subscriptionEvent = new SubscriptionEvent(response, base._Device);
				this._DeviceSubscriptionEvent(this, subscriptionEvent);
			}));
			// Execute blocks, polling every 5 ms, until the read completes, so the read time below
			// marks completion rather than start.
			while (!asyncResult.IsCompleted)
			{
				Thread.Sleep(5);
			}
			base._lastReadTime = DateTime.Now;
		}
	}
}
}
