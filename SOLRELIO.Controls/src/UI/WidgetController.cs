using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The controller behind a widget. It holds the widget's bindable data items (created through
    /// the device by name), its controls (added by the control factory), its mediators and its
    /// subscriptions. Items the user changed are hot until written; reads and writes go through
    /// the device, and values read (by a refresh or a subscription) are put into the items. What
    /// the device answers reaches the widget on its dispatcher (the thread the controller was made
    /// on, the widget's), and the mediators are told at each point: subscription set up, user and
    /// device changes, before and after a write, after a read, widget activated and closing.
    /// </summary>
    public class WidgetController : IWidgetController, IAsyncIO, IDisposable
    {
        private readonly IDevice _Device;
        private readonly string _SessionID = Guid.NewGuid().ToString();
        private readonly DataItemCollection _BindableItemCollection = new DataItemCollection();
        private readonly ControlCollection _Controls = new ControlCollection();
        private readonly MediatorCollection _Mediators = new MediatorCollection();
        private readonly DeviceDataSubscriptionCollection _WidgetSubscriptions = new DeviceDataSubscriptionCollection();
        private readonly Dictionary<string, object> _Objects = new Dictionary<string, object>();
        private readonly object _ItemLock = new object();
        private readonly UIDispatcher _Dispatcher = new UIDispatcher(null);
        private IDeviceDataSubscription _Subscription;
        private bool _Disposed;

        public WidgetController(IDevice device)
        {
            _Device = device;
        }

        #region Properties

        public WidgetDefinition Definition { get; set; }

        public IWidget Widget { get; set; }

        public string Name
        {
            get { return Definition != null ? Definition.Name : string.Empty; }
        }

        public IDevice Device
        {
            get { return _Device; }
        }

        public Window ParentWindow
        {
            get
            {
                DependencyObject widget = Widget as DependencyObject;
                return widget != null ? Window.GetWindow(widget) : null;
            }
        }

        public IResourceProvider ResourceProvider
        {
            get { return _Device != null ? _Device.ResourceProvider : null; }
        }

        public string SessionID
        {
            get { return _SessionID; }
        }

        public DataItemCollection BindableItemCollection
        {
            get { return _BindableItemCollection; }
        }

        public DeviceDataSubscriptionCollection WidgetSubscriptions
        {
            get { return _WidgetSubscriptions; }
        }

        /// <summary>
        /// Reads and writes that put what they read into the items and clear what they wrote.
        /// </summary>
        public IAsyncIO AsyncIO
        {
            get { return this; }
        }

        /// <summary>
        /// True while any item holds a change of the user that is not written yet.
        /// </summary>
        public bool IsDirty
        {
            get { return HotItems().Any(); }
        }

        /// <summary>
        /// The controller can read, write and subscribe as long as it has a device and is not
        /// disposed.
        /// </summary>
        public bool IsSubscribable
        {
            get { return _Device != null && !_Disposed; }
        }

        public bool MonitoringEnabled { get; set; }

        /// <summary>
        /// The last help text and label a control asked the widget to show.
        /// </summary>
        public string ControlHelpText { get; private set; }

        public string ControlLabelText { get; private set; }

        private ILogger DeviceLogger
        {
            get { return _Device != null ? _Device.Logger : null; }
        }

        #endregion

        #region Lifetime

        /// <summary>
        /// Builds the mediators named in the definition's "Mediators" element.
        /// </summary>
        public virtual void Initialize()
        {
            WidgetMediatorsDefinition mediators = ChildElement(Definition, "Mediators") as WidgetMediatorsDefinition;
            if (mediators == null)
            {
                return;
            }
            foreach (IConfigurationElement element in mediators.Children)
            {
                WidgetMediatorDefinition mediatorDefinition = element as WidgetMediatorDefinition;
                if (mediatorDefinition != null && !_Mediators.Contains(mediatorDefinition.Name))
                {
                    RegisterMediator(mediatorDefinition);
                }
            }
        }

        /// <summary>
        /// Subscribes the widget's items (after the mediators' InitializeSubscription): the device
        /// reads them again and again and OnSubscribe puts the values into the items. Items created
        /// later join this subscription.
        /// </summary>
        public void Subscribe()
        {
            if (_Device == null || _Subscription != null)
            {
                return;
            }
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.InitializeSubscription();
            }
            IDeviceDataSubscription subscription = _Device.CreateSubscription(Name + ":" + _SessionID, _SessionID);
            foreach (Item item in GetItemsToReadCollection())
            {
                subscription.AddItem(item);
            }
            _Subscription = subscription;
            Subscribe(subscription);
        }

        public void Subscribe(IDeviceDataSubscription subscription)
        {
            if (_Device == null || subscription == null)
            {
                return;
            }
            subscription.DeviceSubscriptionEvent -= OnDeviceSubscriptionEvent;
            subscription.DeviceSubscriptionEvent += OnDeviceSubscriptionEvent;
            if (!_WidgetSubscriptions.Contains(subscription.Name))
            {
                _WidgetSubscriptions.Add(subscription);
            }
            _Device.AddSubscription(subscription);
            subscription.Subscribe();
        }

        public void UnSubscribe(IDeviceDataSubscription subscription)
        {
            if (subscription == null)
            {
                return;
            }
            subscription.DeviceSubscriptionEvent -= OnDeviceSubscriptionEvent;
            if (_WidgetSubscriptions.Contains(subscription))
            {
                _WidgetSubscriptions.Remove(subscription);
            }
            if (_Device != null)
            {
                _Device.RemoveSubscription(subscription);
            }
            else
            {
                subscription.Unsubscribe();
            }
            if (subscription == _Subscription)
            {
                _Subscription = null;
            }
        }

        /// <summary>
        /// A subscription of the items named by the definition's children, at its update rate
        /// (seconds) when it gives one. It is subscribed by Subscribe(subscription).
        /// </summary>
        public IDeviceDataSubscription CreateSubscription(SubscriptionDefinition definition)
        {
            if (_Device == null || definition == null)
            {
                return null;
            }
            IDeviceDataSubscription subscription = _Device.CreateSubscription(definition.Name + ":" + _SessionID, _SessionID);
            if (definition.UpdateRate > 0)
            {
                subscription.PublishingInterval = definition.UpdateRate;
            }
            foreach (IConfigurationElement element in definition.Children)
            {
                subscription.AddItem(new Item(element.Name));
            }
            return subscription;
        }

        private void OnDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            OnWidgetThread(() => OnSubscribe(eventArgs));
        }

        /// <summary>
        /// Puts the values a subscription read into the items, then tells the mediators.
        /// </summary>
        public virtual void OnSubscribe(SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null)
            {
                return;
            }
            if (eventArgs.Response.ResultCollection != null)
            {
                UpdateItemsValue(eventArgs.Response.ResultCollection, eventArgs.Response.DiagnosticInfoColleciton);
            }
            foreach (WidgetMediatorBase mediator in _Mediators.OfType<WidgetMediatorBase>().ToList())
            {
                mediator.AfterSubscribe(this, eventArgs);
            }
        }

        public virtual void OnDeviceConfigurationChanged()
        {
            RefreshAsync();
        }

        public virtual void OnWidgetHotStateChanged()
        {
        }

        /// <summary>
        /// The widget came on top.
        /// </summary>
        public void OnWidgetActivate()
        {
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.OnWidgetActivate();
            }
        }

        /// <summary>
        /// The widget is about to close.
        /// </summary>
        public void BeforeCloseWidget()
        {
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.BeforeCloseWidget();
            }
        }

        #endregion

        #region Mediators

        /// <summary>
        /// Creates the mediator of the definition's type (constructor name, controller, widget
        /// definition, logger), initializes it, tells it of the widget's items added so far and
        /// keeps it.
        /// </summary>
        public IWidgetMediator RegisterMediator(WidgetMediatorDefinition definition)
        {
            if (_Device == null || _Device.TypeLoader == null || definition == null || string.IsNullOrEmpty(definition.Type))
            {
                return null;
            }
            Type type = _Device.TypeLoader.LoadType(definition.Type);
            if (type == null)
            {
                return null;
            }
            object created = LoggedInstance.Create(type, DeviceLogger, definition.Name, this, Definition);
            WidgetMediatorBase mediatorBase = created as WidgetMediatorBase;
            if (mediatorBase != null)
            {
                mediatorBase.Device = _Device;
                mediatorBase.Initialize();
                foreach (DataItem item in DataItems())
                {
                    mediatorBase.DataItemAdded(this, new DataItemEventArgs(item));
                }
            }
            IWidgetMediator mediator = created as IWidgetMediator;
            RegisterMediator(mediator);
            return mediator;
        }

        public void RegisterMediator(IWidgetMediator mediator)
        {
            if (mediator != null && !_Mediators.Contains(mediator) && (mediator.Name == null || !_Mediators.Contains(mediator.Name)))
            {
                _Mediators.Add(mediator);
            }
        }

        public void UnRegisterMediator(IWidgetMediator mediator)
        {
            if (mediator != null && _Mediators.Contains(mediator))
            {
                _Mediators.Remove(mediator);
            }
        }

        private IEnumerable<WidgetMediatorBase> Mediators()
        {
            return _Mediators.OfType<WidgetMediatorBase>().ToList();
        }

        /// <summary>
        /// Runs what the device answered on the widget's dispatcher, unless the widget is gone by then.
        /// </summary>
        private void OnWidgetThread(Action action)
        {
            _Dispatcher.Invoke(() =>
            {
                if (!_Disposed)
                {
                    action();
                }
            });
        }

        #endregion

        #region Data items

        public DataItem GetItem(string name)
        {
            lock (_ItemLock)
            {
                return !string.IsNullOrEmpty(name) && _BindableItemCollection.Contains(name) ? _BindableItemCollection[name] as DataItem : null;
            }
        }

        /// <summary>
        /// The widget's item of that name; the first call creates it through the device and, once
        /// the widget is subscribed, adds it to the widget's subscription, then tells the mediators.
        /// </summary>
        public DataItem GetOrCreateBindableDataItem(string name)
        {
            DataItem item;
            lock (_ItemLock)
            {
                item = GetItem(name);
                if (item != null || _Device == null || string.IsNullOrEmpty(name))
                {
                    return item;
                }
                item = _Device.CreateBindableDataItem(name);
                if (item == null)
                {
                    return null;
                }
                _BindableItemCollection.Add(item);
                item.UserChangedDataItem += OnUserChangedDataItem;
                item.DeviceValueChanged += OnDeviceValueChanged;
                if (_Subscription != null && item.IsDeviceItem && !_Subscription.ContainsItem(name))
                {
                    _Subscription.AddItem(item.GetItemToRead());
                }
            }
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.DataItemAdded(this, new DataItemEventArgs(item));
            }
            return item;
        }

        private void OnUserChangedDataItem(object sender, DataItemEventArgs e)
        {
            foreach (WidgetMediatorBase mediator in _Mediators.OfType<WidgetMediatorBase>().ToList())
            {
                mediator.UserValueChanged(this, e);
            }
        }

        private void OnDeviceValueChanged(object sender, DataItemEventArgs e)
        {
            foreach (WidgetMediatorBase mediator in _Mediators.OfType<WidgetMediatorBase>().ToList())
            {
                mediator.DeviceValueChanged(this, e);
            }
        }

        /// <summary>
        /// The widget's items that come from the device.
        /// </summary>
        public ItemCollection GetItemsToReadCollection()
        {
            ItemCollection items = new ItemCollection();
            foreach (DataItem item in DataItems())
            {
                if (item.IsDeviceItem && !items.Contains(item.Name))
                {
                    items.Add(item.GetItemToRead());
                }
            }
            return items;
        }

        public object GetValue(string name)
        {
            DataItem item = GetItem(name);
            return item != null ? item.Value : null;
        }

        public ItemValue GetItemValue(string name)
        {
            DataItem item = GetItem(name);
            return item != null ? new ItemValue(name, item.Value) : null;
        }

        public void SetValue(string name, object value)
        {
            DataItem item = GetItem(name);
            if (item != null)
            {
                item.Value = value;
            }
        }

        /// <summary>
        /// Sets the value as the user's entry: the item turns hot when it differs from the device.
        /// </summary>
        public void SetUserValue(string name, object value)
        {
            DataItem item = GetItem(name);
            if (item != null)
            {
                item.SetUserValue(value);
            }
        }

        public object GetObject(string key)
        {
            object value;
            _Objects.TryGetValue(key, out value);
            return value;
        }

        public void SetObject(string key, object value)
        {
            _Objects[key] = value;
        }

        public void UpdateItemsValue(ItemValueResultCollection results)
        {
            UpdateItemsValue(results, null);
        }

        /// <summary>
        /// Puts each value read into the item of the same name, if the widget has one.
        /// </summary>
        public void UpdateItemsValue(ItemValueResultCollection results, DiagnosticInfoCollection diagnosticInfos)
        {
            if (results == null)
            {
                return;
            }
            foreach (ItemValueResult result in results.ToList())
            {
                DataItem item = GetItem(result.Name);
                if (item != null && StatusCode.IsGood(result.StatusCode))
                {
                    item.SetDeviceValue(result);
                }
            }
        }

        #endregion

        #region Hot items

        private IEnumerable<DataItem> DataItems()
        {
            lock (_ItemLock)
            {
                return _BindableItemCollection.OfType<DataItem>().ToList();
            }
        }

        private IEnumerable<DataItem> HotItems()
        {
            return DataItems().Where(item => item.IsHot);
        }

        public ItemValueCollection GetHotItems()
        {
            return ToItemValues(HotItems());
        }

        /// <summary>
        /// What a write sends: the items but the widget's screen and application items, which stay off the device.
        /// </summary>
        private ItemValueCollection DeviceItems(ItemValueCollection items)
        {
            ItemValueCollection values = new ItemValueCollection();
            foreach (ItemValue value in items)
            {
                DataItem item = GetItem(value.Name);
                if (item == null || item.IsDeviceItem)
                {
                    values.Add(value);
                }
            }
            return values;
        }

        public ItemValueCollection GetHotItemsBySource(string source)
        {
            return ToItemValues(HotItems().Where(item => item.Definition != null && item.Definition.Source == source));
        }

        private static ItemValueCollection ToItemValues(IEnumerable<DataItem> items)
        {
            ItemValueCollection values = new ItemValueCollection();
            foreach (DataItem item in items)
            {
                values.Add(item.GetWritableValue());
            }
            return values;
        }

        public void SetHotItem(string name)
        {
            DataItem item = GetItem(name);
            if (item != null)
            {
                item.IsHot = true;
            }
        }

        public void SetHotItems(ItemValueResultCollection results)
        {
            if (results == null)
            {
                return;
            }
            foreach (ItemValueResult result in results.ToList())
            {
                DataItem item = GetItem(result.Name);
                if (item != null)
                {
                    item.Value = result.Value;
                    item.IsHot = true;
                }
            }
        }

        public void ClearHotItem(string name)
        {
            DataItem item = GetItem(name);
            if (item != null)
            {
                item.IsInvalidData = false;
                item.IsHot = false;
            }
        }

        /// <summary>
        /// Clears the items whose write succeeded; the others stay hot.
        /// </summary>
        public void ClearHotItems(ItemResultCollection results)
        {
            if (results == null)
            {
                return;
            }
            foreach (ItemResult result in results.ToList())
            {
                if (StatusCode.IsGood(result.StatusCode))
                {
                    ClearHotItem(result.Name);
                }
            }
        }

        public void ClearHotItemsBySource(string source)
        {
            foreach (DataItem item in HotItems().Where(i => i.Definition != null && i.Definition.Source == source).ToList())
            {
                ClearHotItem(item.Name);
            }
        }

        public void ClearAllHotItems()
        {
            foreach (DataItem item in HotItems().ToList())
            {
                ClearHotItem(item.Name);
            }
        }

        /// <summary>
        /// Drops the user's changes: each hot item takes the device value again.
        /// </summary>
        public void RestoreHotItems()
        {
            foreach (DataItem item in HotItems().ToList())
            {
                if (item.DeviceValue != null)
                {
                    item.Value = item.DeviceValue;
                }
                item.ValidationError = null;
                ClearHotItem(item.Name);
            }
        }

        /// <summary>
        /// True when an entry of the user was rejected (by its data type or a validator).
        /// </summary>
        public bool IsInValidHotItemsExist()
        {
            return HotItems().Any(item => item.IsInvalidData);
        }

        #endregion

        #region Read and write

        public StatusCode WriteHotItems()
        {
            return WriteHotItems(GetHotItems());
        }

        /// <summary>
        /// Writes the values (the mediators see them all, the device gets its items); the items written
        /// with success are no longer hot. Nothing is written while an entry is invalid.
        /// </summary>
        public StatusCode WriteHotItems(ItemValueCollection items)
        {
            if (_Device == null || items == null || items.Count == 0)
            {
                return StatusCode.Good;
            }
            if (IsInValidHotItemsExist())
            {
                return StatusCode.Bad;
            }
            return Write(items);
        }

        /// <summary>
        /// Writes one item (e.g. a control with AutoWrite); it is no longer hot once written.
        /// </summary>
        public void WriteItem(DataItem item)
        {
            if (_Device == null || item == null || item.IsInvalidData)
            {
                return;
            }
            ItemValueCollection items = new ItemValueCollection();
            items.Add(item.GetWritableValue());
            Write(items);
        }

        /// <summary>
        /// Writes through the device, the mediators told before and after; only the device items are
        /// sent, and with none left nothing is sent and the answer is good.
        /// </summary>
        private StatusCode Write(ItemValueCollection items)
        {
            BeforeWriteItems(items);
            items = DeviceItems(items);
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfos;
            StatusCode status = items.Count == 0 ? StatusCode.Good : _Device.Write(new OperationContext() { SessionID = _SessionID }, items, out results, out diagnosticInfos);
            AfterWriteItems(results);
            return status;
        }

        /// <summary>
        /// The mediators may change what is written.
        /// </summary>
        private void BeforeWriteItems(ItemValueCollection items)
        {
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.BeforeWriteItems(this, new WriteItemsEventArgs(items));
            }
        }

        /// <summary>
        /// The items written with success are no longer hot; then the mediators are told.
        /// </summary>
        private void AfterWriteItems(ItemResultCollection results)
        {
            ClearHotItems(results);
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.AfterWriteItems(this, new ResultItemsEventArgs(results));
            }
        }

        /// <summary>
        /// Puts the values read into the items, then tells the mediators.
        /// </summary>
        private void AfterReadItems(ReadResponse response)
        {
            if (response == null)
            {
                return;
            }
            UpdateItemsValue(response.ResultCollection, response.DiagnosticInfoColleciton);
            foreach (WidgetMediatorBase mediator in Mediators())
            {
                mediator.AfterReadItems(this, new ResultValueItemsEventArgs(response));
            }
        }

        public void RefreshSync()
        {
            ItemCollection items = GetItemsToReadCollection();
            if (_Device == null || items.Count == 0)
            {
                return;
            }
            ItemValueResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;
            StatusCode status = _Device.Read(new OperationContext() { SessionID = _SessionID }, items, out results, out diagnosticInfos);
            AfterReadItems(new ReadResponse(status, results, diagnosticInfos));
        }

        public void RefreshAsync()
        {
            RefreshAsync(GetItemsToReadCollection());
        }

        public void RefreshAsync(ItemCollection items)
        {
            RefreshAsync(items, 0);
        }

        public void RefreshAsync(ItemCollection items, int priority)
        {
            if (_Device == null || items == null || items.Count == 0)
            {
                return;
            }
            _Device.ReadAsync(new OperationContext() { Priority = priority, SessionID = _SessionID }, items, response => OnWidgetThread(() => AfterReadItems(response)));
        }

        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            if (context.SessionID == null)
            {
                context.SessionID = _SessionID;
            }
            return _Device.ReadAsync(context, items, response => OnWidgetThread(() =>
            {
                AfterReadItems(response);
                if (callback != null)
                {
                    callback(response);
                }
            }));
        }

        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback)
        {
            if (context.SessionID == null)
            {
                context.SessionID = _SessionID;
            }
            BeforeWriteItems(items);
            items = DeviceItems(items);
            DeviceWriteCallback written = response => OnWidgetThread(() =>
            {
                if (response != null)
                {
                    AfterWriteItems(response.ResultCollection);
                }
                if (callback != null)
                {
                    callback(response);
                }
            });
            if (items.Count == 0)
            {
                written(new WriteResponse(StatusCode.Good, new ItemResultCollection(), new DiagnosticInfoCollection()));
                return null;
            }
            return _Device.WriteAsync(context, items, written);
        }

        /// <summary>
        /// Writes the hot items as WriteAsync does (the mediators see them all, the device gets its
        /// items); the callback gets the response (a good one at once when none is hot). Nothing is
        /// written while an entry is invalid.
        /// </summary>
        public void WriteHotItemsAsync(int priority, DeviceWriteCallback callback)
        {
            ItemValueCollection items = GetHotItems();
            if (items.Count == 0 || IsInValidHotItemsExist())
            {
                if (callback != null)
                {
                    callback(new WriteResponse(items.Count == 0 ? StatusCode.Good : StatusCode.Bad, new ItemResultCollection(), new DiagnosticInfoCollection()));
                }
                return;
            }
            WriteAsync(new OperationContext() { Priority = priority }, items, callback);
        }

        /// <summary>
        /// Tells the user that a read failed; true when a message was shown.
        /// </summary>
        public bool HandleErrorWarningMessages(ReadResponse response)
        {
            return response != null && ShowError(response.Status);
        }

        public bool HandleErrorWarningMessages(WriteResponse response)
        {
            return response != null && ShowError(response.Status);
        }

        private bool ShowError(StatusCode status)
        {
            if (_Device == null || !StatusCode.IsError(status))
            {
                return false;
            }
            _Device.ShowUserDialog("res_CommunicationError", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, false);
            return true;
        }

        #endregion

        #region Items, controls, groups and layouts

        public IControl GetControl(string name)
        {
            return !string.IsNullOrEmpty(name) && _Controls.Contains(name) ? _Controls[name] : null;
        }

        /// <summary>
        /// Keeps the control under its definition's name; the first control of a name is kept.
        /// </summary>
        public virtual void AddControl(IControl control)
        {
            if (control != null && control.Definition != null && !string.IsNullOrEmpty(control.Definition.Name) && !_Controls.Contains(control.Definition.Name))
            {
                _Controls.Add(control);
            }
        }

        public void RemoveControl(IControl control)
        {
            if (control != null && _Controls.Contains(control))
            {
                _Controls.Remove(control);
            }
            if (control != null && _Device != null)
            {
                _Device.RemoveControl(control);
            }
        }

        public void ShowControl(IControl control)
        {
            if (control != null)
            {
                control.Visible = true;
            }
        }

        public void HideControl(IControl control)
        {
            if (control != null)
            {
                control.Visible = false;
            }
        }

        public void EnableControl(IControl control)
        {
            if (control != null)
            {
                control.Enabled = true;
            }
        }

        public void DisableControl(IControl control)
        {
            if (control != null)
            {
                control.Enabled = false;
            }
        }

        /// <summary>
        /// The item's Visible flag (which its data controls follow), else the control of that
        /// name.
        /// </summary>
        public void ShowItem(string name)
        {
            ShowOrHideItems(true, name);
        }

        public void HideItem(string name)
        {
            ShowOrHideItems(false, name);
        }

        public void EnableItem(string name)
        {
            EnableOrDisableItems(true, name);
        }

        public void DisableItem(string name)
        {
            EnableOrDisableItems(false, name);
        }

        public void EnableItems(params string[] names)
        {
            EnableOrDisableItems(true, names);
        }

        public void DisableItems(params string[] names)
        {
            EnableOrDisableItems(false, names);
        }

        public void EnableOrDisableItems(bool enable, params string[] names)
        {
            foreach (string name in names)
            {
                DataItem item = GetItem(name);
                if (item != null)
                {
                    item.Enabled = enable;
                }
                else
                {
                    IControl control = GetControl(name);
                    if (control != null)
                    {
                        control.Enabled = enable;
                    }
                }
            }
        }

        public void ShowOrHideItems(bool show, params string[] names)
        {
            foreach (string name in names)
            {
                DataItem item = GetItem(name);
                if (item != null)
                {
                    item.Visible = show;
                }
                else
                {
                    IControl control = GetControl(name);
                    if (control != null)
                    {
                        control.Visible = show;
                    }
                }
            }
        }

        public void EnableOrDisableIfValueEqualsTo<T>(string name, T value, string[] names)
        {
            EnableOrDisableIfValueMatchOne<T>(name, new T[] { value }, names);
        }

        /// <summary>
        /// Enables the named items when the item's value (as T) is one of the values, else disables
        /// them.
        /// </summary>
        public void EnableOrDisableIfValueMatchOne<T>(string name, T[] values, string[] names)
        {
            object current = GetValue(name);
            bool match = false;
            if (current != null)
            {
                try
                {
                    T typed = (T)Convert.ChangeType(current, typeof(T));
                    match = values.Any(v => EqualityComparer<T>.Default.Equals(v, typed));
                }
                catch (Exception)
                {
                    match = false;
                }
            }
            EnableOrDisableItems(match, names);
        }

        public void ShowGroup(string name)
        {
            ShowControl(GetControl(name));
        }

        public void HideGroup(string name)
        {
            HideControl(GetControl(name));
        }

        public void ShowOrHideGroups(bool show, params string[] names)
        {
            foreach (string name in names)
            {
                if (show)
                {
                    ShowGroup(name);
                }
                else
                {
                    HideGroup(name);
                }
            }
        }

        public void EnableOrDisableGroups(bool enable, params string[] names)
        {
            foreach (string name in names)
            {
                if (enable)
                {
                    EnableControl(GetControl(name));
                }
                else
                {
                    DisableControl(GetControl(name));
                }
            }
        }

        public void ShowLayout(string name)
        {
            ShowControl(GetControl(name));
        }

        public void HideLayout(string name)
        {
            HideControl(GetControl(name));
        }

        public void ShowControlHelp(string text)
        {
            ControlHelpText = text;
        }

        public void ShowControlLabel(string text)
        {
            ControlLabelText = text;
        }

        #endregion

        #region Operations and states

        /// <summary>
        /// Runs the operation of that name from the definition's "Operations" element: an object of
        /// its type (constructor controller, logger) that is given the device and its definition.
        /// False when there is no such operation or it fails.
        /// </summary>
        public bool ExecuteOperation(string operationName)
        {
            OperationDefinition definition = ChildElement(ChildElement(Definition, "Operations"), operationName) as OperationDefinition;
            if (definition == null || _Device == null || _Device.TypeLoader == null || string.IsNullOrEmpty(definition.Type))
            {
                return false;
            }
            Type type = _Device.TypeLoader.LoadType(definition.Type);
            if (type == null)
            {
                return false;
            }
            object created = LoggedInstance.Create(type, DeviceLogger, this);
            IOperation operation = created as IOperation;
            SOLRELIO.DeviceUI.OperationBase operationBase = created as SOLRELIO.DeviceUI.OperationBase;
            if (operationBase != null)
            {
                operationBase.Device = _Device;
                operationBase.Name = definition.Name;
                operationBase.OperationDefinition = definition;
            }
            // An operation on OperationBase that does not list IOperation runs through its public Execute().
            return operation != null ? operation.Execute() : operationBase != null && (bool)type.GetMethod("Execute", Type.EmptyTypes).Invoke(created, null);
        }

        /// <summary>
        /// An event of a control (ButtonDefinition action type "Event") runs the operation of the
        /// same name.
        /// </summary>
        public void ExecuteEvent(string eventName)
        {
            ExecuteOperation(eventName);
        }

        public void PublishState(string stateName)
        {
            ExecuteEvent(stateName);
        }

        /// <summary>
        /// Prints the widget as shown, on the printer the user picks.
        /// </summary>
        public void Print()
        {
            System.Windows.Media.Visual visual = Widget as System.Windows.Media.Visual;
            if (visual == null)
            {
                return;
            }
            System.Windows.Controls.PrintDialog dialog = new System.Windows.Controls.PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintVisual(visual, Name);
            }
        }

        /// <summary>
        /// The widget goes to a PDF file through a PDF printer the user picks in the print dialog.
        /// </summary>
        public void SaveToPDF()
        {
            Print();
        }

        #endregion

        private static IConfigurationElement ChildElement(IConfigurationElement parent, string name)
        {
            ElementDefinition element = parent as ElementDefinition;
            return element != null && !string.IsNullOrEmpty(name) && element.ContainsElement(name) ? element.GetElement(name) : null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_Disposed)
            {
                _Disposed = true;
                foreach (IDeviceDataSubscription subscription in _WidgetSubscriptions.ToList())
                {
                    UnSubscribe(subscription);
                }
                foreach (DataItem item in DataItems())
                {
                    item.UserChangedDataItem -= OnUserChangedDataItem;
                    item.DeviceValueChanged -= OnDeviceValueChanged;
                }
                _Mediators.Dispose();
                _Controls.Clear();
                _BindableItemCollection.Dispose();
                _Objects.Clear();
            }
        }
    }
}
