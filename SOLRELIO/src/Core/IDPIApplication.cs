using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// The hosting application: its container, type loader, device registry and current device.
    /// </summary>
    public interface IDPIApplication
    {
        IDPIContainer Container { get; }

        ITypeLoader TypeLoader { get; }

        DeviceRegistry DeviceRegistry { get; }

        IDevice Device { get; }

        bool ExpireAllCachedData();

        string GetApplicationData(string key);

        void SetApplicationData(string key, string value);
    }
}
