/*
 * Declares the two dual COM interfaces shared between the device DTM and its ActiveX user
 * interface. GeneratedDeviceDTM implements IGDMDeviceDtm, and DTMGDMUIDevice holds one through its
 * DeviceDTM property. That interface covers data reads and writes, feature queries, application
 * and channel data, dialogs, data set locking, auditing and logging. IDTMGDMActiveXControl extends
 * the FDT control interface with the HART notifications that GeneratedDeviceDTM forwards to each
 * control in its ActiveX map.
 */
using System;
using Jigfdt.Fdt100;
using System.Runtime.InteropServices;

namespace SOLRELIO.DTMOrionGDM
{
    /// <summary>
    /// As a dual interface it can be called through the vtable or by name through IDispatch. The
    /// Guid identifies it to COM clients, so changing it breaks callers bound to the old value.
    /// </summary>
    [ComVisible(true),
     Guid("A8129E99-9EC5-4152-B8E3-03D19C952F6E"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IGDMDeviceDtm : SOLRELIO.DTM.IDeviceDtm
    {
        void RegisterActiveX(string invokeID, object activeXCtrl);

        void UnRegisterActiveX(string invokeID);

        /// <summary>
        /// The synchronous read and write calls return an int status and pass results and
        /// diagnostic text back as strings through out parameters.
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

        /// <summary>
        /// GeneratedDeviceDTM overrides this and OnUploadFinished to forward them to every
        /// registered control that implements IDTMGDMActiveXControl.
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


    /// <summary>
    /// This interface is a combination of the FDT specific interface - IDtmActiveXControl and the Hart specific notifications.
    /// </summary>
    [ComVisible(true),
     Guid("A6EDB2F3-8357-40A3-8BE7-2B0B15BAA3CF"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDTMGDMActiveXControl : IDtmActiveXControl
    {

        #region Hart Specific

        /// <summary>
        /// Receives the calls that GeneratedDeviceDTM sends out. OnLanguageChanged here is driven
        /// by that class's protected OnLanguageChanged override, not by IGDMDeviceDtm.
        /// </summary>
        void OnOnlineStateChanged(bool state);

        void OnLanguageChanged(int languageID);

        void OnUploadFinished();

        #endregion

    
    }
}
