/*
 * Declares the COM-visible dual interface for the 5700 ActiveX control. It extends
 * IDtmActiveXControl with notifications for changes in online state, changes in language, and the
 * end of an upload.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

using SOLRELIO.UI;
using SOLRELIO.Util;
using Jigfdt.Fdt100;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700
{
    [ComVisible(true)]
    [GuidAttribute("4EF5A73E-45E5-4C26-AF88-0BA762FE183E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDTM5700ActiveXControl : IDtmActiveXControl
    {
        void OnOnlineStateChanged(bool state);
        void OnLanguageChanged(int languageID);
        void OnUploadFinished();
    }
}
