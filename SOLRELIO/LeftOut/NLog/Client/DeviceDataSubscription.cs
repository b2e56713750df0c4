using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using System;
namespace SOLRELIO.Client
{
/// <summary>
/// Definition for a DeviceDataSubscription which allows to subscribe to a set of Variables of a defice and read them on changes to the values or a timeinterval.
/// </summary>
public class DeviceDataSubscription : IDisposable
{
	/// <summary>
	/// Session ID associated with this request which is helpful to cancel the already initiated request and postponed to be executed.
	/// </summary>
	protected string _SessionID;

	/// <summary>
	/// The device reference which will be used to invoke the read operations.
	/// </summary>
	protected IDevice _Device;

	/// <summary>
	/// The control variable which is used to either discard or process this subscription request.
	/// </summary>
	protected bool _IsActive;

	/// <summary>
	/// The set of variables which context of the subscription.
	/// </summary>
	protected ItemCollection _ItemsToSubscribeCollection;

	/// <summary>
	/// Priority 
	/// </summary>
	private int _SubscriptionPriority;

	/// <summary>
	/// This represents the last time read initiated to read the variables contained inthis subscription.
	/// </summary>
	protected DateTime _lastReadTime;

	/// <summary>
	/// Indicates the state of the Subscription. True if the subscription has been updated once to the client.
	/// </summary>
	public bool UpdatedOnce
	{
		get;
		set;
	}

	/// <summary>
	/// Indicates the name of the Subscription.
	/// </summary>
	public string Name
	{
		get;
		protected set;
	}

	/// <summary>
	/// Indicates the Publishing Interval of the Subscription.
	/// </summary>
	public int PublishingInterval
	{
		get;
		set;
	}

	/// <summary>
	/// Indicates whether the subscription to be discarded after updating once.
	/// </summary>
	public bool isUpdateOnce
	{
		get;
		set;
	}

	/// <summary>
	/// Indicates whether the Subscription is active.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return this._IsActive;
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="T:SOLRELIO.Client.DeviceDataSubscription"/> class.
	/// </summary>
	/// <param name="device">The IDevice.</param>
	public DeviceDataSubscription(IDevice device)
	{
		// Overwritten a few lines below by a new GUID; every subscription gets its own session ID
		// unless a subclass sets one.
		this._SessionID = Guid.Empty.ToString();
		this._ItemsToSubscribeCollection = new ItemCollection();
		// Defaults to DataUpdate; the interval subscription copies this into each read context.
		this._SubscriptionPriority = (int)SOLRELIO.Network.Priority.DataUpdate;
		this._lastReadTime = DateTime.MinValue;
		this.Name = Guid.NewGuid().ToString();
		this._SessionID = Guid.NewGuid().ToString();
		this._Device = device;
		// Default interval is 10 seconds, and a new subscription is expired at once because
		// _lastReadTime is MinValue.
		this.isUpdateOnce = false;
		this.UpdatedOnce = false;
		this.PublishingInterval = 10;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="T:SOLRELIO.Client.DeviceDataSubscription"/> class.
	/// </summary>
	/// <param name="name">The name of this subscription.</param>
	/// <param name="device">The IDevice.</param>
	public DeviceDataSubscription(string name, IDevice device) : this(device)
	{
		this.Name = name;
	}

	/// <summary>
	/// Indicates the priority of the Subscription. This will be default to DataUpdate but can be overriden.
	/// </summary>
	public int Priority
	{
		get
		{
			return this._SubscriptionPriority;
		}
		set
		{
			this._SubscriptionPriority = value;
		}
	}

	/// <summary>
	/// Add the given Item to the subscription
	/// </summary>
	/// <param name="item">SOLRELIO.Data.Item to be added.</param>
	public void AddItem(Item item)
	{
		// Duplicate names are ignored, so the first Item with a given name is kept.
		if (ContainsItem(item.Name) == false)
		{
			this._ItemsToSubscribeCollection.Add(item);
		}
	}

	/// <summary>
	/// Hides rather than overrides object.ToString, so calls through a base or object reference do
	/// not use it; the result is "A;B;" with a trailing ';'.
	/// </summary>
	public new string ToString()
	{
		string buildStr = string.Empty;
		if (_ItemsToSubscribeCollection != null)
		{
			foreach (Item item in _ItemsToSubscribeCollection)
			{
				buildStr += item.Name + ";";
			}
		}
		return buildStr;
	}

	/// <summary>
	/// Adds a list of Items to subscription.
	/// </summary>
	/// <param name="items">The items to be added</param>
	public void AddItems(ItemCollection items)
	{
		foreach (Item item in items)
		{
			AddItem(item);
		}
	}

	/// <summary>
	/// Determines whether the subscription contains item with the specified itemName.
	/// </summary>
	/// <param name="itemName">The Name of the variable to check for.</param>
	public bool ContainsItem(string itemName)
	{
		return this._ItemsToSubscribeCollection.Contains(itemName);
	}

	/// <summary>
	/// Removes the specified item from the subscription.
	/// </summary>
	/// <param name="itemName">The name of the Item to be removed.</param>
	public void RemoveItem(string itemName)
	{
		if (ContainsItem(itemName))
		{
			this._ItemsToSubscribeCollection.Remove(itemName);
		}
	}

	/// <summary>
	/// Removes all the items availabe in this subscription.
	/// </summary>
	public void RemoveAllItems()
	{
		this._ItemsToSubscribeCollection.Clear();
	}

	/// <summary>
	/// Subscribes the items to the device.
	/// </summary>
	public void Subscribe()
	{
		// Resetting UpdatedOnce makes the subscription count as not yet delivered after every
		// resubscribe.
		this._IsActive = true;
		this.UpdatedOnce = false;
	}

	/// <summary>
	/// Unsubscribes the items from the corresponding device.
	/// </summary>
	public void Unsubscribe()
	{
		this._IsActive = false;
		// Pending device requests tagged with this session ID are cancelled, which relies on each
		// subscription having a distinct session.
		this._Device.CancelRequests(this._SessionID);
	}

	/// <summary>
	/// Determines whether this instance is expired. Subscription is considered to be expired if it has not been updated in the give publishing interval.
	/// This property will be useful for the caller to re-subscribe the items again.
	/// </summary>
	/// <value>
	/// 	<c>true</c> if this instance is expired; otherwise, <c>false</c>.
	/// </value>
	public bool IsExpired
	{
		get
		{
			// With PublishingInterval 10 and a last read at 12:00:00, the subscription expires at
			// 12:00:10; the time comes from local DateTime.Now.
			DateTime dateTime = this._lastReadTime.AddSeconds((double)this.PublishingInterval);
			return dateTime.Ticks <= DateTime.Now.Ticks;
		}
	}

	/// <summary>
	/// Gets the collection of all the available items in the subscription.
	/// </summary>
	/// <returns>Returns the collection of items.</returns>
	public ItemCollection GetItems()
	{
		return this._ItemsToSubscribeCollection;
	}

	/// <summary>
	/// Updates the variable collection based upon the given list of Results.
	/// </summary>
	/// <param name="resultCollection">Collection of Results to be updated.</param>
	protected void UpdateVariableCollection(ItemValueResultCollection resultCollection)
	{
		foreach (ItemValueResult itemValueResult in resultCollection)
		{
			if (itemValueResult != null && !string.IsNullOrEmpty(itemValueResult.Name))
			{
				// Variables are created on first sight, so any name returned by the device gets a
				// variable.
				IVariable orCreateVariable = this._Device.GetOrCreateVariable(itemValueResult.Name);
				if (orCreateVariable != null)
				{
					orCreateVariable.UpdateValue(itemValueResult);
					orCreateVariable.FireValueChanged();
				}
			}
		}
	}

	/// <summary>
	/// Performs the dispose.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Dispose on the required member objects.
	/// </summary>
	/// <param name="disposable">Indicate to dispose or not.</param>
	protected virtual void Dispose(bool disposable)
	{
		if (disposable && this._ItemsToSubscribeCollection != null)
		{
			// The collection is disposed but the field keeps the reference, so later calls reach a
			// disposed collection.
			this._ItemsToSubscribeCollection.Dispose();
		}
	}
}
}
