using System;

namespace SOLRELIO.Connection
{
    /// <summary>
    /// State of a running connection: progress in percent, a status text and the estimated time
    /// remaining in milliseconds.
    /// </summary>
    public class DeviceConnectionEventArgs : EventArgs
    {
        public DeviceConnectionEventArgs()
        {
            Status = string.Empty;
        }

        public DeviceConnectionEventArgs(int progress, string status)
        {
            Progress = progress;
            Status = status;
        }

        public int Progress { get; set; }

        public string Status { get; set; }

        public bool IsInProgress { get; set; }

        public bool IsDeviceConnected { get; set; }

        public bool IsConnectionCancelled { get; set; }

        public int TimeRemaining { get; set; }
    }
}
