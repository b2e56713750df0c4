/*
 * Declares the COM-visible dual interface through which the UI application reaches the device
 * business object. It covers ActiveX registration, synchronous reads and writes with result and
 * diagnostic strings, feature queries, dialogs, application and channel data, dataset locking,
 * audit sequences, paths and frame container access.
 */
using SOLRELIO.Common;
using System;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using SOLRELIO.DTM;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600E
{
    /// <summary>
    /// The fixed GUID identifies this interface to COM clients, so changing it breaks existing
    /// registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("49005F22-5B5B-4123-95F8-DF54FDEFACC4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface I1600DeviceDtm: IDeviceDtm
    {
        void RegisterActiveX(string invokeID, object activeXCtrl);

        void UnRegisterActiveX(string invokeID);

        /// <summary>
        /// The application wrapper casts these integer results to StatusCode and returns its Code.
        /// </summary>
        int ReadSync(string context, string itemsToRead, out string result, out string diagInfo);

        int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo);

        int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo);

        bool IsFeatureSetMatch(int mode, string expressionString);

        bool IsFeatureEnabled(int mode, string name);

        bool IsAllFeaturesInitialized(int mode);

        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);

        /// <summary>
        /// The wrapper treats only the exact value "True" for "PrivateDialogEnabled" as enabled,
        /// and parses "SoftwareRevision" as an integer.
        /// </summary>
        string GetApplicationData(string parameterName);

        /// <summary>
        /// The wrapper's SetApplicationData discards this bool.
        /// </summary>
        bool SetApplicationData(string parameterName, string parameterValue);
        string GetChannelData(string parameterPath, string protocolId, string channelName);
        bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML);
        int GetLanguageID();

        int GetUserLevel();

        string GetSystemTag();

        IFdtContainer GetFrameContainer();

        bool SaveRequest();

        string GetSchemaPath();

        string GetFileAbsolutePath(string fileName);

        void CloseActiveXControlByInvokeID(string activeXID);

        string GetDeviceDTMName();

        bool UnlockDataSet();

        bool LockDataSet();

        bool StartAuditSequence();

        bool EndAuditSequence();

        void AuditTrailEvent(string logEntry);

        void NotifyActiveXOnOnlineStateChanged(bool state);
        void OnUploadFinished();
        void RefreshItem(string name, object value);

        void Log(string logType, string message);

        void CancelRequests(string SessionID);
    }
}
