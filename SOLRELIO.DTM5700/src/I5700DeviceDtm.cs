/*
 * Defines the COM-visible dual interface through which the 5700 UI application reaches the device
 * DTM. It covers synchronous reads and writes, feature queries, user dialogs, audit sequences,
 * data-set locking, cache expiry and ActiveX control registration.
 */
using System.Runtime.InteropServices;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.HARTDTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTM5700
{
    /// <summary>
    /// The fixed GUID and the dual interface type let COM clients bind through both the vtable and
    /// IDispatch. Changing the GUID or reordering members breaks clients already built against it.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("692A1FE9-E2B1-4B93-A009-C6D9CB3C173E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface I5700DeviceDtm : IDeviceDtm
    {
        void RegisterActiveX(string invokeID, object activeXCtrl);
        void UnRegisterActiveX(string invokeID);
        /// <summary>
        /// The int returned by the read and write methods is a status value; DTM5700UIApplication
        /// casts it to StatusCode and returns its Code.
        /// </summary>
        int ReadSync(string context, string itemsToRead, out string result, out string diagInfo);
        int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo);
        int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo);
        bool IsFeatureSetMatch(int mode, string expressionString);
        bool IsFeatureEnabled(int mode, string name);
        bool IsAllFeaturesInitialized(int mode);
        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);
        /// <summary>
        /// Returns a named string value. DTM5700UIApplication reads "SoftwareRevision" and
        /// "PrivateDialogEnabled" through it.
        /// </summary>
        string GetApplicationData(string parameterName);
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
        /// <summary>
        /// The new keyword shows that this parameterless member hides a member of the same name
        /// inherited from IDeviceDtm.
        /// </summary>
        new void OnUploadFinished();
        void Log(string logType, string message);
        void RefreshItem(string name, object value);
        void CancelRequests(string sessionID);
        bool ExpireCache();
        bool ExpireCacheParameters(string parameters);
    }

}
