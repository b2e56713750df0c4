using System;
using System.Linq;
using System.Runtime.InteropServices;
using SOLRELIO.Configuration;
using Jigfdt.Fdt100;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrionHFVM
{
    /// <summary>
    /// COM-visible dual interface to the device DTM, through which the UI application passes reads,
    /// writes, dialogs, audit events, dataset locks and settings to the host. Its GUID and member
    /// order are part of the COM contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("EC42289A-1930-40AC-AFB9-0AB75A93BDB4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHFVMDeviceDtm : IDeviceDtm
    {

        /// <summary>
        /// The invokeID is the key for the control. The same ID is later used by UnRegisterActiveX
        /// and CloseActiveXControlByInvokeID.
        /// </summary>
        void RegisterActiveX(string invokeID, object activeXCtrl);
        void UnRegisterActiveX(string invokeID);
        /// <summary>
        /// Returns a status code that callers cast to StatusCode. The out strings carry the result
        /// and diagnostic text.
        /// </summary>
        int ReadSync(string context, string itemsToRead, out string result, out string diagInfo);
        int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo);
        int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo);
        bool IsFeatureSetMatch(int mode, string expressionString);
        bool IsFeatureEnabled(int mode, string name);
        bool IsAllFeaturesInitialized(int mode);
        string ShowUserDialog(string msgType,string title, string msgContent, string msgButtons, string msgDefaultButton);
        
        /// <summary>
        /// To get Gui Application configuration data from HMD ApplicationConfiguration.xml for the given Parameter.
        /// </summary>
        /// <param name="parameterName">Name of the application config parameter</param>
        /// <returns>value of application config parameter if found otherwise return empty string.</returns>
        string GetApplicationData(string parameterName);

        /// <summary>
        /// To Set Application configuration data into HMD ApplicationConfiguration.xml for the given Parameter.
        /// </summary>
        /// <param name="parameterName">Name of the application config parameter</param>
        /// <param name="parameterValue">Value of the application config parameter</param>
        /// <returns>true in case of success else false</returns>
        bool SetApplicationData(string parameterName, string parameterValue);


        /// <summary>
        /// To get the channel configuration from channel.xml.
        /// </summary>
        /// <param name="parameterPath"></param>
        /// <param name="protocolId"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        string GetChannelData(string parameterPath, string protocolId, string channelName);

        /// <summary>
        /// To set the channel configuration to channel.xml.
        /// </summary>
        /// <param name="parameterPath"></param>
        /// <param name="protocolId"></param>
        /// <param name="channelName"></param>
        /// <param name="channelParamXML"></param>
        /// <returns></returns>
        bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML);       
        /// <summary>
        /// Callers use this value as the UI language ID.
        /// </summary>
        int GetLanguageID();
        /// <summary>
        /// Method to get the operator rights of the host.
        /// </summary>
        /// <returns>The operator rights of the host.</returns>
        int GetUserLevel();

        string GetSystemTag();

        IFdtContainer GetFrameContainer();

        /// <summary>
        /// pertists the device Data Set
        /// </summary>
        /// <returns></returns>
        bool SaveRequest();

        /// <summary>
        ///  gets the name of the schema file
        /// </summary>
        /// <returns></returns>
        string GetSchemaPath();

        /// <summary>
        /// get the full path of the specified file 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        string GetFileAbsolutePath(string fileName);
        /// <summary>
        /// Closes the device ActiveX window
        /// </summary>
        /// <param name="activeXID"></param>
        void CloseActiveXControlByInvokeID(string activeXID);

        /// <summary>
        /// gets the device dtm name
        /// </summary>
        /// <returns></returns>
        string GetDeviceDTMName();

        /// <summary>
        /// Unlocks the document
        /// </summary>
        /// <returns></returns>
        bool UnlockDataSet();

        /// <summary>
        /// Locks the document
        /// </summary>
        /// <returns></returns>
        bool LockDataSet();

        /// <summary>
        /// starts an audit sequence
        /// </summary>
        /// <returns></returns>
        bool StartAuditSequence();

        /// <summary>
        /// Ends the audit trail sequence
        /// </summary>
        /// <returns></returns>
        bool EndAuditSequence();

        /// <summary>
        /// Anoutes and audit trail event
        /// </summary>
        /// <param name="logEntry"></param>
        void AuditTrailEvent(string logEntry);

        /// <summary>
        /// This method is used to notify the DTM activeX control that device communication is lost or established.
        /// </summary>
        /// <param name="state">true if device is online else false.</param>
        void NotifyActiveXOnOnlineStateChanged(bool state);

        /// <summary>
        /// The host calls this after an upload from the device has finished.
        /// </summary>
        void OnUploadFinished();
        /// <summary>
        ///logs a file the file can be user debug, warning  , error, success etc 
        /// </summary>
        /// <param name="logType">Logtype can be user debug, warning  , error, success etc</param>
        /// <param name="message"> the message to be logged</param>
        void Log(string logType, string message);

        void RefreshItem(string name, object value);

        void CancelRequests(string sessionID);

        void ExpireAllCachedAndFeatures();

        bool IsFeatureRefreshed();

        void ReadFeature(string featureName);
    }
}
