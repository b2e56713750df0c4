/*
 * Sets the contract a widget's controller meets, where every data item, control, group and layout
 * is addressed by its string name. Values enter named data items through SetValue and
 * SetUserValue. Hot items can be marked one at a time or from a set of write results. They can be
 * cleared by name, by result set, by source or all at once, and are written together by
 * WriteHotItems, which answers with one StatusCode. Reads are started through RefreshSync or
 * RefreshAsync, and UpdateItemsValue takes a batch of value results, optionally with diagnostic
 * infos.
 */
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The controller behind a device widget: it holds the widget's data items and controls,
    /// tracks the items the user has changed (hot items), reads and writes them through the
    /// device and shows, hides, enables or disables items, controls, groups and layouts.
    /// </summary>
    public interface IWidgetController
    {
        #region Properties

        string Name { get; }

        WidgetDefinition Definition { get; }

        IDevice Device { get; }

        IWidget Widget { get; }

        Window ParentWindow { get; }

        IResourceProvider ResourceProvider { get; }

        string SessionID { get; }

        IAsyncIO AsyncIO { get; }

        /// <summary>
        /// Subscriptions the widget holds; CreateSubscription builds one from a
        /// SubscriptionDefinition.
        /// </summary>
        DeviceDataSubscriptionCollection WidgetSubscriptions { get; }

        DataItemCollection BindableItemCollection { get; }

        bool IsDirty { get; }

        bool IsSubscribable { get; }

        /// <summary>
        /// This is the only property with a setter, so monitoring is the one state callers switch
        /// directly.
        /// </summary>
        bool MonitoringEnabled { get; set; }

        #endregion

        #region Lifetime

        void Initialize();

        void Subscribe();

        IDeviceDataSubscription CreateSubscription(SubscriptionDefinition definition);

        void OnDeviceConfigurationChanged();

        void OnWidgetHotStateChanged();

        #endregion

        #region Data items

        DataItem GetItem(string name);

        /// <summary>
        /// The tests take this item before entering values and afterwards read its UserValue entry
        /// through the indexer.
        /// </summary>
        DataItem GetOrCreateBindableDataItem(string name);

        ItemCollection GetItemsToReadCollection();

        object GetValue(string name);

        ItemValue GetItemValue(string name);

        void SetValue(string name, object value);

        /// <summary>
        /// This is separate from SetValue; the tests pass raw text here, first text that is not a
        /// number and then its correction, before calling WriteHotItems.
        /// </summary>
        void SetUserValue(string name, object value);

        object GetObject(string key);

        void SetObject(string key, object value);

        void UpdateItemsValue(ItemValueResultCollection results);

        /// <summary>
        /// This overload also takes the diagnostic infos that belong to the results.
        /// </summary>
        void UpdateItemsValue(ItemValueResultCollection results, DiagnosticInfoCollection diagnosticInfos);

        #endregion

        #region Hot items

        ItemValueCollection GetHotItems();

        ItemValueCollection GetHotItemsBySource(string source);

        void SetHotItem(string name);

        void SetHotItems(ItemValueResultCollection results);

        void ClearHotItem(string name);

        void ClearHotItems(ItemResultCollection results);

        void ClearHotItemsBySource(string source);

        void ClearAllHotItems();

        bool IsInValidHotItemsExist();

        #endregion

        #region Read and write

        StatusCode WriteHotItems();

        /// <summary>
        /// Both overloads answer with a single StatusCode for the whole batch, which the tests
        /// check with StatusCode.IsGood; this one is given its items explicitly.
        /// </summary>
        StatusCode WriteHotItems(ItemValueCollection items);

        void WriteItem(DataItem item);

        void RefreshSync();

        void RefreshAsync();

        void RefreshAsync(ItemCollection items);

        /// <summary>
        /// The overloads add an item collection and then a priority; GetItemsToReadCollection
        /// returns the ItemCollection type these overloads take.
        /// </summary>
        void RefreshAsync(ItemCollection items, int priority);

        bool HandleErrorWarningMessages(ReadResponse response);

        bool HandleErrorWarningMessages(WriteResponse response);

        #endregion

        #region Items, controls, groups and layouts

        IControl GetControl(string name);

        void AddControl(IControl control);

        void RemoveControl(IControl control);

        void ShowControl(IControl control);

        void HideControl(IControl control);

        void EnableControl(IControl control);

        void DisableControl(IControl control);

        void ShowItem(string name);

        void HideItem(string name);

        void EnableItem(string name);

        void DisableItem(string name);

        void EnableItems(params string[] names);

        void DisableItems(params string[] names);

        /// <summary>
        /// The bool picks which action of the pair applies to every listed name.
        /// </summary>
        void EnableOrDisableItems(bool enable, params string[] names);

        void ShowOrHideItems(bool show, params string[] names);

        /// <summary>
        /// Here names is a plain array, not params, so callers must build the array themselves; T
        /// types the compared value.
        /// </summary>
        void EnableOrDisableIfValueEqualsTo<T>(string name, T value, string[] names);

        /// <summary>
        /// Same as above, but the item's value is matched against an array of values instead of
        /// one.
        /// </summary>
        void EnableOrDisableIfValueMatchOne<T>(string name, T[] values, string[] names);

        void ShowGroup(string name);

        void HideGroup(string name);

        void ShowOrHideGroups(bool show, params string[] names);

        void EnableOrDisableGroups(bool enable, params string[] names);

        void ShowLayout(string name);

        void HideLayout(string name);

        void ShowControlHelp(string text);

        void ShowControlLabel(string text);

        #endregion

        #region Operations and states

        bool ExecuteOperation(string operationName);

        void ExecuteEvent(string eventName);

        void PublishState(string stateName);

        void Print();

        void SaveToPDF();

        #endregion
    }
}
