/*
 * Reads the Stopwatch timestamp counter and works as a countdown. Start(milliseconds) records the
 * current count and an expiry count, and IsExpired compares the live count with that expiry. Stop
 * clears the set flag, which makes IsExpired report true.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace SOLRELIO.Util
{
    public class HiPerfTimer
    {
        private long _StartTime;
        
        private long _ExpiryTime;

        /// <summary>
        /// Counter ticks per second, read once in the constructor and used to turn milliseconds
        /// into counts.
        /// </summary>
        private long _Frequency;

        private bool _TimerSet;
        
        // The performance counter through Stopwatch, which reads it on Windows and has it elsewhere too.
        private static bool QueryPerformanceCounter(out long lpPerformanceCount) { lpPerformanceCount = Stopwatch.GetTimestamp(); return true; }
        
        private static bool QueryPerformanceFrequency(out long lpFrequency) { lpFrequency = Stopwatch.Frequency; return true; }
        
        public HiPerfTimer()
        {
            this._StartTime = 0L;
            if (!HiPerfTimer.QueryPerformanceFrequency(out this._Frequency))
            {
                throw new Win32Exception();
            }
        }
        
        /// <summary>
        /// This Start sets the flag but leaves _ExpiryTime as it was, which is 0 on a new timer, so
        /// IsExpired is then true at once.
        /// </summary>
        public void Start()
        {
            Thread.Sleep(0);
            HiPerfTimer.QueryPerformanceCounter(out this._StartTime);
            this._TimerSet = true;
        }

        public void Stop()
        {
            this._TimerSet = false;
        }

        public void Start(int milliSeconds)
        {
            HiPerfTimer.QueryPerformanceCounter(out this._StartTime);
            // Multiplying before dividing keeps fractions of a second; for example, a frequency of
            // 10,000,000 and 250 ms give 10,000,000 * 250 / 1000 = 2,500,000 counts.
            this._ExpiryTime = this._StartTime + this._Frequency * milliSeconds / 1000L;
            this._TimerSet = true;
        }

        public bool IsExpired
        {
            get
            {
                bool result;
                if (!this._TimerSet)
                {
                    result = true;
                }
                else
                {
                    long currentCount;
                    HiPerfTimer.QueryPerformanceCounter(out currentCount);
                    if (this._ExpiryTime <= currentCount)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }
        }
    }
}
