/*
 * Polls for devices on a BackgroundWorker. PollDevices packs the server URL and connection strings
 * into a dictionary for the worker. The worker asks IConnectionService.Poll for an IDeviceFinder
 * per connection string, then waits on each finder in turn, reporting progress and a snapshot of
 * its device list once a second. ProgressChanged forwards those reports to DevicePollInProgress,
 * and RunWorkerCompleted passes the combined device list to DevicePollCompleted. IsStopPolling is
 * shared with the worker thread: PollDevices clears it, a caller may set it to end the waiting,
 * and completion sets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Connection;

namespace SOLRELIO.Infrastructure
{
    /// <summary>
    ///  Class to poll the devices
    /// </summary>
    public class DeviceFinder 
    {
        #region variables
        protected IConnectionService _ConnectionService;
        private IDPIContainer _Container;
        private DevicePollDelegate _DevicePollInProgress;
        private DevicePollDelegate _DevicePollCompleted;
        /// <summary>
        /// Replaced by a fresh worker with new handlers on each PollDevices call.
        /// </summary>
        private BackgroundWorker _PollWorker = new BackgroundWorker();
        #endregion

        #region ctor
        public DeviceFinder(IDPIContainer container)
        {
            _Container = container;
            // The connection service is resolved once here, so the container needs it registered
            // before construction.
            _ConnectionService = _Container.Resolve<IConnectionService>();
        }

        #endregion

        #region methods
        public void PollDevice(string serverUrl, string connectionString)
        {
            List<string> pollStrings = new List<string>();
            pollStrings.Add(connectionString);
            PollDevices(serverUrl, pollStrings);
        }

        public void PollDevices(string serverUrl, List<string> connectionStrings)
        {
            // Cleared first so a stop left over from an earlier poll does not end this one at
            // once.
            IsStopPolling = false;
            Dictionary<string, Object> argument = new Dictionary<string, object>();
            // These keys must match the ones _PollWorker_DoWork reads back.
            argument["ServerUrl"] = serverUrl;
            argument["PollStrings"] = connectionStrings;

            _PollWorker = new BackgroundWorker();

            _PollWorker.WorkerReportsProgress = true;
            _PollWorker.ProgressChanged+=new ProgressChangedEventHandler(_PollWorker_ProgressChanged);
            _PollWorker.DoWork += new DoWorkEventHandler(_PollWorker_DoWork);
            _PollWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_PollWorker_RunWorkerCompleted);
            _PollWorker.RunWorkerAsync(argument);
        }

        void _PollWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Result is null when DoWork returned early or caught an exception, and then
                // DeviceList is null too.
                DeviceIdentifierList deviceIdentifierList = e.Result as DeviceIdentifierList;
                // Set before the args are built, so IsPollStoped is true in every completion
                // event.
                IsStopPolling = true;
                if (_DevicePollCompleted != null)
                {
                    DevicePollEventArgs args = new DevicePollEventArgs();
                    args.DeviceList = deviceIdentifierList;
                    args.IsInProgress = false;
                    args.Progress = 100;
                    args.IsPollStoped = IsStopPolling;
                    _DevicePollCompleted(this, args);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Written by callers and read by the worker between one-second sleeps; setting it true
        /// ends the wait on the current finder.
        /// </summary>
        public bool IsStopPolling { get; set; }
        void _PollWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //Splitting arguments
                Dictionary<string, Object> argument = e.Argument as Dictionary<string, Object>;
                if (argument == null)
                { 
                    return; 
                }

                string serverUrl = argument["ServerUrl"] as string;
                List<string> pollStrings = argument["PollStrings"] as List<string>;
                if (pollStrings == null)
                {
                    return;
                }

                List<PollPair> DeviceFinderList = new List<PollPair>();
                foreach (string connectionString in pollStrings)
                {
                    IDeviceFinder dataFinder = null;
                    StatusCode statusCode =  _ConnectionService.Poll(serverUrl, connectionString, out dataFinder);

                    // A connection string takes part only when Poll hands back a finder, whatever
                    // status code it returns.
                    if (dataFinder != null)
                    {
                        DeviceFinderList.Add(new PollPair() 
                        {
                            ConnectingString = connectionString ,
                            DeviceFinder = dataFinder,
                            MaxTime = dataFinder.GetTimeRemaining(),
                        } );
                    }
                }

                // Total is the sum of all finders' remaining times; it falls back to 5 when not
                // positive, so the progress division never divides by zero.
                float totalTime = 0;
                foreach (var dataFinderPair in DeviceFinderList)
                {
                    totalTime += dataFinderPair.DeviceFinder.GetTimeRemaining();
                }
                if (totalTime <= 0)
                {
                    totalTime = 5;
                }

                int progress = 0;
                DeviceIdentifierList deviceList = null;
                DeviceIdentifierList foundDevices = new DeviceIdentifierList();

                foreach (var dataFinderPair in DeviceFinderList)
                {
                    IDeviceFinder dataFinder = dataFinderPair.DeviceFinder;

                    if (dataFinder == null)
                    {
                        continue;
                    }

                    float iTimeLimit = dataFinder.GetTimeRemaining();
                    while (dataFinder.IsInProgress() && !IsStopPolling)
                    {
                        Thread.Sleep(1000);
                        // The finder's list goes through Serializer and back, and the deserialized
                        // result is the snapshot sent with the report.
                        string text = Serializer<DeviceIdentifierList>.SerializeObject(dataFinder.GetDeviceList());
                        deviceList = Serializer<DeviceIdentifierList>.DeserializeObject(text);

                        int time = dataFinder.GetTimeRemaining();
                        string currentPollDeviceAddress = dataFinder.GetCurrentPollDevice();
                        // Progress compares the current finder's remaining time with the total: a
                        // total of 30 and a remaining 12 give (30 - 12) / 30 * 100 = 60.
                        progress = (int)(Convert.ToSingle(totalTime - time)/ Convert.ToSingle(totalTime) * 100.0);
                        _PollWorker.ReportProgress(progress, 
                            new DevicePollEventArgs() 
                            { DeviceList = deviceList, CurrentPollDevice = currentPollDeviceAddress, IsInProgress = true, TimeRemaining = dataFinder.GetTimeRemaining() });
                    }

                    // Once stop is requested, each remaining finder skips its wait loop, is
                    // stopped here, and still has its devices merged.
                    if (IsStopPolling)
                    {
                        dataFinder.Stop();
                    }

                    // Each finder's devices are added to those of the finders before it.
                    foundDevices.AddRange(dataFinder.GetDeviceList());
                    deviceList = foundDevices;
                }

                progress = 100;
                // The final report carries 100 with IsInProgress true; with no finders, deviceList
                // stays null and so does e.Result.
                _PollWorker.ReportProgress(progress, new DevicePollEventArgs() { DeviceList = deviceList, IsInProgress = true });

                e.Result = deviceList;
            }
            catch (Exception ex)
            {
            }
        }

        void _PollWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Copies the reported percentage into the args carried as UserState, then raises
                // DevicePollInProgress; other UserState types are ignored.
                DevicePollEventArgs args = e.UserState as DevicePollEventArgs;
                if (args != null)
                {
                    args.Progress = e.ProgressPercentage;
                    OnDevicePollInProgress(args);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        protected void OnDevicePollInProgress(DevicePollEventArgs args)
        {
            if (_DevicePollInProgress != null)
            {
                _DevicePollInProgress(this,args);
            }
        }

        public event DevicePollDelegate DevicePollInProgress
        {
            add { _DevicePollInProgress += value; }
            remove { _DevicePollInProgress -= value; }
        }

        public event DevicePollDelegate DevicePollCompleted
        {
            add { _DevicePollCompleted += value; }
            remove { _DevicePollCompleted -= value; }
        }
        #endregion

        #region local subclasses
        /// <summary>
        /// Pairs a finder with its connection string and the remaining time read when the pair was
        /// created.
        /// </summary>
        internal class PollPair
        {
            internal IDeviceFinder DeviceFinder { get; set; }
            internal string ConnectingString { get; set; }
            internal int MaxTime { get; set; }
        }
        #endregion
    }
}
