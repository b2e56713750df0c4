/*
 * Searches for devices on one or more connection strings away from the calling thread, and reports
 * progress and results through two events. PollDevices packs the server URL and the strings into a
 * dictionary for a BackgroundWorker. Its DoWork starts a poll for each string through the
 * connection service, then waits on each device finder in turn, reporting once a second until the
 * finder ends or IsStopPolling is set. The merged devices go to DevicePollCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Connection;
using SOLRELIO.Util;
using System.Threading;

namespace SOLRELIO.Infrastructure
{
    public class DeviceFinder
    {
        protected IConnectionService _ConnectionService;
        private IDPIContainer _Container;
        private DevicePollDelegate _DevicePollInProgress;
        private DevicePollDelegate _DevicePollCompleted;
        private  BackgroundWorker _PollWorker = new BackgroundWorker();
        public DeviceFinder(IDPIContainer container)
        {
            _Container = container;
            _ConnectionService = _Container.Resolve<IConnectionService>();
        }

        public void PollDevice(string serverUrl,string connectionString)
        {
            List<string> connectionStrings = new List<string>();
            connectionStrings.Add(connectionString);
            PollDevices(serverUrl, connectionStrings);
        }

        public void PollDevices(string serverUrl, List<string> connectionStrings)
        {           
            // Reset here so a stop request from an earlier run doesn't end this one at once; a
            // worker from an earlier call that is still running reads the same property and sees
            // the reset too.
            IsStopPolling = false;
            Dictionary<string, object> arguments = new Dictionary<string, object>();
            // These keys must match the ones _PollWorker_DoWork reads back.
            arguments["ServerUrl"] = serverUrl;
            arguments["PollStrings"] = connectionStrings;
            _PollWorker = new BackgroundWorker();
            _PollWorker.WorkerReportsProgress = true;
             _PollWorker.ProgressChanged+=new ProgressChangedEventHandler(_PollWorker_ProgressChanged);
            _PollWorker.DoWork+=new DoWorkEventHandler(_PollWorker_DoWork);
             _PollWorker.RunWorkerCompleted+=new RunWorkerCompletedEventHandler(_PollWorker_RunWorkerCompleted);
             _PollWorker.RunWorkerAsync(arguments);
        }

        void _PollWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DeviceIdentifierList deviceList = e.Result as DeviceIdentifierList;               
                IsStopPolling=true;
               if(_DevicePollCompleted!=null)
                {
                    // IsPollStoped is always true here because IsStopPolling is set just before,
                    // and Progress is fixed at 100. DeviceList is null when no finder was created.
                    _DevicePollCompleted(this, new DevicePollEventArgs() { DeviceList = deviceList, IsInProgress =false,Progress=100,IsPollStoped=IsStopPolling });                      
                }
            }
            catch (Exception )
            {
                
            }      
        }

        /// <summary>
        /// A caller sets it to end polling early. It is set true when a run completes and false by
        /// PollDevices, and DoWork checks it between its one-second waits.
        /// </summary>
        public bool IsStopPolling { get; set; }
        internal class PollPair
        {
            internal SOLRELIO.Network.IDeviceFinder DeviceFinder { get; set; }
            internal string ConnectingString { get; set; }
            internal int MaxTime { get; set; }
        }
        void _PollWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Dictionary<string, object> arguments = e.Argument as Dictionary<string, object>;
                // A missing argument or list ends the work with Result null, so the completed
                // event reports a null device list.
                if (arguments == null)
                    return;
                string serverUrl = arguments["ServerUrl"] as string;

                List<string> connectingStringList = arguments["PollStrings"] as List<string>;
                if (connectingStringList == null)
                    return;
                List<PollPair> DeviceFinderList = new List<PollPair>();
                foreach (string connectingString in connectingStringList)
                {
                    SOLRELIO.Network.IDeviceFinder deviceFinder = null;
                    StatusCode status = _ConnectionService.Poll(serverUrl,connectingString, out deviceFinder);
                    // Only strings for which the service handed back a finder are waited on below.
                    if(deviceFinder!=null)
                    {
                        DeviceFinderList.Add(new PollPair() { ConnectingString = connectingString, DeviceFinder = deviceFinder ,MaxTime=deviceFinder.GetTimeRemaining() });                        
                    }
                }
                float totalTime=0;
                foreach(var pollPair in DeviceFinderList)
                {
                    totalTime += pollPair.DeviceFinder.GetTimeRemaining();
                }
                // The sum of all finders' remaining times is the denominator for progress; when it
                // is zero or less it becomes 5, so the division below never divides by zero.
                if (totalTime <= 0)
                    totalTime = 5;

                int progressIncrement = 0;
                DeviceIdentifierList deviceList=null;
                DeviceIdentifierList foundDevices = new DeviceIdentifierList();
                foreach(PollPair pair in DeviceFinderList)
                {
                    var deviceFinder = pair.DeviceFinder;
                    if (deviceFinder != null)
                    {
                        float maxTime = deviceFinder.GetTimeRemaining();                                            
                        // Finders are waited on one after another. Once IsStopPolling is set, this
                        // loop is skipped for every later finder too, but each one is still
                        // stopped and its list still merged.
                        while (deviceFinder.IsInProgress() && !IsStopPolling)
                        {
                            Thread.Sleep(1000);
                            string serializedDevice = SOLRELIO.Util.Serializer<DeviceIdentifierList>.Serialize(deviceFinder.GetDeviceList());
                            deviceList = SOLRELIO.Util.Serializer<DeviceIdentifierList>.Deserialize(serializedDevice);

                            int ElapsedTime = deviceFinder.GetTimeRemaining();
                            var currentDevicePolling = deviceFinder.GetCurrentPollDevice();

                            // Share of totalTime already used, taken from this finder's remaining
                            // time: with totalTime 60 and 45 remaining, (60 - 45) / 60 * 100 gives
                            // 25.
                            progressIncrement = (int)(Convert.ToSingle(totalTime - ElapsedTime) / Convert.ToSingle(totalTime) * 100d);
                            // During polling the event carries only the current finder's list,
                            // rebuilt each second through the serializer; devices merged from
                            // earlier finders appear only after this finder ends.
                            _PollWorker.ReportProgress(progressIncrement, new DevicePollEventArgs() { DeviceList = deviceList, CurrentPollDevice = currentDevicePolling, IsInProgress = true, TimeRemaining = deviceFinder.GetTimeRemaining() });                                            
                        }
                        if (IsStopPolling)
                        {
                            deviceFinder.Stop();
                        }
                        // Each finder's devices are added to those of the finders before it.
                        foundDevices.AddRange(deviceFinder.GetDeviceList());
                        deviceList = foundDevices;
                    }
                }
                progressIncrement = 100;
                // A final report at 100 with the merged list, still flagged as in progress; the
                // completed event follows with the same list.
                _PollWorker.ReportProgress(progressIncrement, new DevicePollEventArgs() { DeviceList = deviceList, IsInProgress = true});
                e.Result = deviceList;
           
            }
            catch (System.Exception)
            {

            }
        }

        void _PollWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                DevicePollEventArgs arguments = e.UserState as DevicePollEventArgs;
                if (arguments != null)
                {
                    // ReportProgress passes the percentage separately from the args, so it is
                    // copied into them before the in-progress event is raised.
                    arguments.Progress = e.ProgressPercentage;
                    OnDevicePollInProgress(arguments);
                }
            }
            catch (System.Exception)
            {
                
            }
        }
              
        protected void OnDevicePollInProgress(DevicePollEventArgs args)
        {
            if (_DevicePollInProgress != null)
            {
                _DevicePollInProgress(this, args);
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

    }
}
