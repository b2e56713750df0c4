/*
 * Polls a device's subscribed items synchronously and raises the subscription event with only the
 * items whose values differ from the previous poll. A private cache holds the last seen value for
 * each item name. Each new read is compared with that cache and then written into it, so a given
 * change is reported once. The item list, device, active flag and read time come from the base
 * subscription, and Execute does nothing unless the subscription is active and a handler is
 * attached.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using System;
namespace SOLRELIO.Client
{
public class DeviceDataChangeSubscription : DeviceDataSubscription, IDeviceDataSubscription, IDisposable
{
	private DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;

	private ItemValueResultCollection _CurrentValueResultCollection = new ItemValueResultCollection();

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

	public DeviceDataChangeSubscription(IDevice device) : base(device)
	{
		base.PublishingInterval = 10;
	}

	public DeviceDataChangeSubscription(string name, IDevice device) : base(name, device)
	{
		base.PublishingInterval = 10;
	}

	public void Execute()
	{
		if (base._ItemsToSubscribeCollection.Count < 1)
		{
			return;
		}
		if (base._IsActive && this._DeviceSubscriptionEvent != null)
		{
			ItemValueResultCollection itemValueResultCollection = null;
			DiagnosticInfoCollection diagnosticInfoCollection = null;
			StatusCode status = base._Device.Read(new OperationContext(), base._ItemsToSubscribeCollection, out itemValueResultCollection, out diagnosticInfoCollection);
			// The time is stamped after the blocking read returns, whatever the status, and the
			// base IsExpired property measures from it.
			base._lastReadTime = DateTime.Now;
			if (itemValueResultCollection != null)
			{
				base.UpdatedOnce = true;
				ItemValueResultCollection changedResults = new ItemValueResultCollection();
				foreach (ItemValueResult itemValueResult in itemValueResultCollection)
				{
					bool isChanged = false;
					// An item not yet cached is added and counts as changed, so the first
					// successful read reports every item, e.g. items A and B both appear in the
					// first event even if their values never change afterwards.
					if (!this._CurrentValueResultCollection.Contains(itemValueResult.Name))
					{
						this._CurrentValueResultCollection.Add(itemValueResult);
						isChanged = true;
					}
					object currentValue = this._CurrentValueResultCollection[itemValueResult.Name].Value;
					// Values are compared with Equals, so boxed types must match, as Int32 5 does
					// not equal Int64 5.
					if (!object.Equals(currentValue, itemValueResult.Value))
					{
						isChanged = true;
					}
					if (isChanged)
					{
						changedResults.Add(itemValueResult);
					}
					if (this._CurrentValueResultCollection.Contains(itemValueResult.Name))
					{
						this._CurrentValueResultCollection[itemValueResult.Name].Value = itemValueResult.Value;
					}
				}
				// No event is raised on a poll where nothing changed; the read status and
				// diagnostics are passed on together with the changed results only.
				if (changedResults.Count > 0)
				{
					ReadResponse readResponse = new ReadResponse(status, changedResults, diagnosticInfoCollection);
					SubscriptionEvent subscriptionEvent = new SubscriptionEvent(readResponse, base._Device);
					this._DeviceSubscriptionEvent(this, subscriptionEvent);
				}
			}
		}
	}

	protected override void Dispose(bool disposable)
	{
		// The value cache is disposed and nulled here, and the base then disposes the item list.
		if (disposable && this._CurrentValueResultCollection != null)
		{
			this._CurrentValueResultCollection.Dispose();
			this._CurrentValueResultCollection = null;
		}
		base.Dispose(disposable);
	}
}
}
