/*
 * Contract for a device as the rest of the program uses it, grouped into identity and
 * configuration, definitions and formatting, reads and writes, variables and subscriptions,
 * feature rules, and user interface. Reads and writes come in synchronous, FDA-name and callback
 * forms, in the same shapes as the IDataSource that DataSource exposes. Wizard pages reach it
 * through their controller, for example to show user dialogs.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Validators;

namespace SOLRELIO.Network
{
    /// <summary>
    /// A connected device as the application, widgets, data items and features see it: its
    /// configuration, its variables and subscriptions, reads and writes through its data source,
    /// and the rules, widgets and dialogs of its user interface.
    /// </summary>
    public interface IDevice
    {
        #region Identity and configuration

        string DeviceID { get; }

        IDataSource DataSource { get; }

        /// <summary>
        /// Two configuration paths, each paired with the read-only configuration object of the same
        /// kind below.
        /// </summary>
        string DeviceConfigurationPath { get; set; }

        string FDADeviceConfigurationPath { get; set; }

        DeviceConfiguration DeviceConfiguration { get; }

        FDADeviceConfiguration FDADeviceConfiguration { get; }

        string ResourcePath { get; set; }

        IResourceProvider ResourceProvider { get; set; }

        IDPIPackage Package { get; }

        ITypeLoader TypeLoader { get; }

        ILogger Logger { get; }

        IControlFactory ControlFactory { get; set; }

        IFeatureManager FeatureManager { get; }

        /// <summary>
        /// SoftwareVersion, UserLevel and DeviceCommunicationStatus are plain integers that callers
        /// can set.
        /// </summary>
        int SoftwareVersion { get; set; }

        int UserLevel { get; set; }

        int DeviceCommunicationStatus { get; set; }

        event OnlineStateChangeEventDelegate OnlineStateChangedEvent;

        void Initialize();

        void Stop();

        void Disconnect();

        bool IsObserver();

        #endregion

        #region Definitions, formatters and validators

        /// <summary>
        /// Lookups by name for variable definitions, enumerations, formatters and validators.
        /// </summary>
        VariableDefinition GetVariableDefinition(string name);

        EnumerationDefinition GetEnumeration(String name);

        IValueFormatter GetFormatter(string name);

        /// <summary>
        /// Formats a value with the formatter of the given type and a format string.
        /// </summary>
        string GetFormattedText(string formatterType, object value, string formatString);

        IValidator GetValidator(string name);

        string GetLabelForItem(string itemName);

        #endregion

        #region Read and write

        StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection valueResultCollection,
            out DiagnosticInfoCollection diagnosticInfoCollection);

        /// <summary>
        /// Reads by FDA name, giving the value through out and the status as the return value;
        /// Write(string, object) is the matching write.
        /// </summary>
        StatusCode Read(string FDAName, out object value);

        /// <summary>
        /// Unlike Read, returns the results directly and gives only the diagnostics through out.
        /// </summary>
        ItemValueResultCollection ReadSync(OperationContext context, ItemCollection itemsToRead,
            out DiagnosticInfoCollection diagnosticInfoCollection);

        /// <summary>
        /// T must be IConvertible, and the item is passed by name instead of in an ItemCollection.
        /// </summary>
        T ReadValue<T>(string itemName) where T : IConvertible;

        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            out ItemResultCollection resultCollection,
            out DiagnosticInfoCollection diagnosticInfoCollection);

        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo);

        StatusCode Write(string FDAName, object value);

        /// <summary>
        /// Same shape as IDataSource.ReadAsync and WriteAsync: an IAsyncResult at once, the result
        /// later through the callback.
        /// </summary>
        IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWriteCallback);

        void CancelRequests(string sessionID);

        #endregion

        #region Variables and subscriptions

        /// <summary>
        /// Variables waiting to publish a change notification.
        /// </summary>
        Queue<IVariable> PublishChangeNotificationQueue { get; }

        /// <summary>
        /// GetOrCreateVariable creates the variable when it is missing; GetVariable only looks it
        /// up.
        /// </summary>
        IVariable GetOrCreateVariable(string name);

        IVariable GetVariable(string name);

        DataItem CreateBindableDataItem(string dataItemName);

        /// <summary>
        /// CreateSubscription ties the new subscription to a session ID, while
        /// GetOrCreateSubscription takes only a name; AddSubscription and RemoveSubscription change
        /// the device's set directly.
        /// </summary>
        IDeviceDataSubscription CreateSubscription(string name, string sessionID);

        IDeviceDataSubscription GetOrCreateSubscription(string name);

        IDeviceDataSubscription GetSubscription(string name);

        void AddSubscription(IDeviceDataSubscription subscription);

        void RemoveSubscription(IDeviceDataSubscription subscription);

        #endregion

        #region Features and rules

        /// <summary>
        /// Feature checks by a single name, by a feature-set expression string, or by a named
        /// condition.
        /// </summary>
        bool IsFeatureEnabled(string name);

        bool IsFeatureSetMatch(string expressionString);

        bool IsConditionValid(string name);

        bool FRPSetLaunched { get; set; }

        void RegisterControlWithRule(IControl control);

        void RemoveControl(IControl control);

        void RefreshControl();

        #endregion

        #region User interface

        void AddWidget(IWidgetController widget);

        void RemoveWidget(IWidgetController widget);

        /// <summary>
        /// popupType defaults to None, and the method returns a bool.
        /// </summary>
        bool LaunchUseCase(string useCaseName, PopupType popupType = PopupType.None);

        /// <summary>
        /// ViscosityClickNext passes resource names with localizedString false, and a
        /// MessageBoxImage as msgImage, which is typed as object.
        /// </summary>
        SOLRELIOMessageBoxResults ShowUserDialog(string msgContent, string title,
            SOLRELIOMessageBoxButtons msgBoxBtn, object msgImage,
            SOLRELIOMessageBoxDefaultButton defaultBtn, Boolean localizedString = false);

        #endregion
    }
}
