using System;
using System.Collections.Generic;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The application behind a device DTM: its package, device registry and device definition, the
    /// device it reads and writes and the communication the frame gave it. DeviceDTMBase drives it:
    /// Initialize when the DTM is created, SetCommunication, Connect and ValidateDevice when it goes
    /// online, Disconnect when it goes offline.
    /// </summary>
    public interface IDPIDTMApplication : IDPIApplication, IDisposable
    {
        IDPIPackage Package { get; }

        IResourceProvider ResourceProvider { get; }

        IChannel Channel { get; }

        DeviceDTMBase DeviceDTMBase { get; set; }

        bool Initialize();

        DeviceValidationCallBackResult ValidateDevice();

        DTMDeviceDefinition GetDefaultDeviceDefinition();

        IEnumerable<DTMDeviceDefinition> GetDeviceDefinitions();

        bool SetCommunication(IFdtCommunication communication);

        StatusCode Connect(out DiagnosticInfo diagnosticInfo);

        void Disconnect();

        void SetLanguage(string culture);
    }
}
