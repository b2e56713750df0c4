using System;
using SOLRELIO.Core;
using SOLRELIO.Localization;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The user interface application of a DTM, built by the DTM's ActiveX control: it holds the UI
    /// device the screens work on and passes their reads and writes (XML) and their questions to the
    /// DTM object the control was given (through the product's interface, e.g. I5700DeviceDtm).
    /// FunctionID is the FDT function the control was opened for: the online function reads and
    /// writes the device, any other the DTM's data set.
    /// </summary>
    public interface IDTMUIApplication : IDPIApplication, IDisposable
    {
        int FunctionID { get; set; }

        IResourceProvider ResourceProvider { get; }

        bool BuildDevice();

        void OnLanguageChanged(int languageID);

        void RegisterActiveX(object activeXCtrol);

        void UnRegisterActiveX();

        void CloseActiveXControl();

        int ReadSync(string context, string itemsToRead, out string result, out string diagInfo);

        int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo);

        int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo);

        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);

        bool IsFeatureSetMatch(int mode, string expressionString);

        bool IsFeatureEnabled(int mode, string name);

        bool IsAllFeaturesInitialized(int mode);

        bool IsPrivateDialogEnabled();

        void CancelRequests(string sessionID);

        bool ExpireCache();

        int GetUserLevel();
    }
}
