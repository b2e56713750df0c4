using System;
using SOLRELIO.Common;

namespace SOLRELIO.Connection
{
    /// <summary>
    /// State of a running poll: the devices found so far, the device being polled, progress in
    /// percent and the estimated time remaining.
    /// </summary>
    public class DevicePollEventArgs : EventArgs
    {
        public DeviceIdentifierList DeviceList { get; set; }

        public string CurrentPollDevice { get; set; }

        public int Progress { get; set; }

        public bool IsInProgress { get; set; }

        public bool IsPollStoped { get; set; }

        public int TimeRemaining { get; set; }
    }
}
