using System;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTMOrionELVABEX
{
    /// <summary>
    /// A dual interface, so the frame can call the notifications either early-bound or through
    /// IDispatch.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("9ABEB17B-AB7C-4E82-9E54-728147A471ED"),
        System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IDTMSGMActiveXControl : IDtmActiveXControl
    {
        /// <summary>
        /// Notify an ActiveX on changing of the online state
        /// </summary>
        void OnOnlineStateChanged(bool state);

        /// <summary>
        /// Passes the frame's language ID on to the UI application. It is ignored, apart from an
        /// error log, until Init has succeeded.
        /// </summary>
        void OnLanguageChanged(int languageID);

        /// <summary>
        /// Notify an ActiveX on upload finish
        /// </summary>
        void OnUploadFinished();
    }
}
