namespace SOLRELIO.UI
{
    /// <summary>
    /// A long-running device task (for example a calibration) that can be started, paused,
    /// resumed, stopped and aborted.
    /// </summary>
    public interface IDPITask
    {
        string Name { get; set; }

        string ID { get; set; }

        SOLRELIOTaskStatus Status { get; set; }

        int Priority { get; set; }

        int Address { get; set; }

        bool Start();

        bool Stop();

        void Resume();

        void Pause();

        void Abort();

        object GetData();

        SOLRELIOTaskStatus GetTaskStatus();
    }
}
