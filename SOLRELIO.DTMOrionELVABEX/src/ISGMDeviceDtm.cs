/*
 * Declares the dual COM interface a device DTM must implement before the ActiveX control's Init
 * accepts it, and the same object is then passed to the logger and the UI application. It extends
 * IDeviceDtm with synchronous reads and writes that return an int and hand back result and
 * diagnostic strings through out parameters, feature checks keyed by mode, application and channel
 * data access, user dialogs, queries for language, user level, tag and paths, data-set locking,
 * audit-trail calls, and ActiveX registration and closing by invoke id.
 */
using System;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using SOLRELIO.DTM;
using IIdtm = Jigfdt.Fdt100.IDtm;

namespace SOLRELIO.DTMOrionELVABEX
{
    /// <summary>
    /// Fixed interface GUID; a dual interface can be called both through its vtable and through
    /// IDispatch.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("2D7F2104-1012-4207-A11B-FB84079E4F5D"),
    System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]

    public interface ISGMDeviceDtm : IDeviceDtm
    {
        void RegisterActiveX(string invokeID, object activeXCtrl);

        void UnRegisterActiveX(string invokeID);

        /// <summary>
        /// Items to read go in as one string, and the results and diagnostic text come back as
        /// strings next to the int return value.
        /// </summary>
        int ReadSync(string context, string itemsToRead, out string result, out string diagInfo);

        int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo);

        int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo);

        bool IsFeatureSetMatch(int mode, string expressionString);

        bool IsFeatureEnabled(int mode, string name);

        bool IsAllFeaturesInitialized(int mode);

        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);

        string GetApplicationData(string parameterName);

        bool SetApplicationData(string parameterName, string parameterValue);

        string GetChannelData(string parameterPath, string protocolId,string channelName);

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

        /// <summary>
        /// These have the same names and parameters as the online-state and upload notifications of
        /// the ActiveX control interface.
        /// </summary>
        void NotifyActiveXOnOnlineStateChanged(bool state);

        void OnUploadFinished();

        void Log(string logType, string message);

        void RefreshItem(string name, object value);

        void CancelRequests(string sessionID);

        void ExpireAllCachedAndFeatures();

        bool IsFeatureRefreshed();

        void ReadFeature(string featureName);
    }
}
