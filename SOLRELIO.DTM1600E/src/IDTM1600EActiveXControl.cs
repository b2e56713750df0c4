/*
 * COM-visible dual ActiveX control interface adding callbacks for online state changes, language
 * changes and upload completion to IDtmActiveXControl.
 */
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using System.Runtime.InteropServices;


namespace SOLRELIO.DTM1600E
{
    [ComVisible(true)]
    [Guid("82A0D345-DD84-40D4-A51C-8CFF85B2CC7C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDTM1600EActiveXControl : IDtmActiveXControl
    {
        void OnOnlineStateChanged(bool state);
        void OnLanguageChanged(int languageID);
        void OnUploadFinished();
    }
}
