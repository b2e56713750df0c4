using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;


namespace SOLRELIO.Util
{
    /// <summary>
    /// Summary description for HiPerfTimer.
    /// </summary>
    public class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]

        private static extern bool QueryPerformanceCounter(

            out long lpPerformanceCount);



        [DllImport("Kernel32.dll")]

        private static extern bool QueryPerformanceFrequency(

            out long lpFrequency);



        private long _StartTime;
        private long _ExpiryTime;

        // expiry time in ticks

        private long _Frequency;
        // number of ticks per second

        private bool _TimerSet;
        //bool actually running


        public HiPerfTimer()
        {
            _StartTime = 0;
            // The frequency is fixed at boot, so reading it once here is enough.
            if (QueryPerformanceFrequency(out _Frequency) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception();
            }
        }


        /// <summary>
        /// Starts the counter without setting an expiry, so IsExpired keeps the expiry from any
        /// earlier Start(int) call, or 0 if there was none.
        /// </summary>
        public void Start()
        {
            Thread.Sleep(0);
            // let waiting threads near an opportunity to execute
            QueryPerformanceCounter(out _StartTime);
            _TimerSet = true;
        }

        public void Stop()
        {
            _TimerSet = false;
        }

        public void Start(int milliSeconds)
        {
            QueryPerformanceCounter(out _StartTime);
            // Converts milliseconds to counter ticks. Example: a 10 MHz frequency and 50 ms give
            // 500000 ticks. Multiplying before dividing keeps precision.
            _ExpiryTime = _StartTime + (_Frequency * (long)milliSeconds / 1000);
            _TimerSet = true;
        }

        /// <summary>

        /// Returns false until millSeconds has passed since Start(milliSeconds)

        /// was called

        /// </summary>
        public bool IsExpired
        {
            get
            {
                // A stopped or never-started timer counts as expired.
                if (!_TimerSet) { return true; }

                long curTime;
                QueryPerformanceCounter(out curTime);

                if (_ExpiryTime <= curTime)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
