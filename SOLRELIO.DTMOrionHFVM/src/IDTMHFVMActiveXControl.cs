using System;
using System.Linq;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTMOrionHFVM
{
    [ComVisible(true)]
    [Guid("FF61162B-EB52-4E2F-8B61-E25F6C6D3E53")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]

    public interface IDTMHFVMActiveXControl : IDtmActiveXControl
    {
        /* 
         * This Function will be called from the Device UI(DeviceDtmUi.dll).
         * */
        void OnOnlineStateChanged(bool state);
        /// <summary>
        /// The host calls this when its language changes. The languageID uses the same numbering as
        /// IHFVMDeviceDtm.GetLanguageID.
        /// </summary>
        void OnLanguageChanged(int languageID);
        /* 
            * This Function will be called from the Host  
            * when the UploadFromDevice is exectued.
        */
        void OnUploadFinished();
    }
}
