/*
 * Runs a device connection attempt on a BackgroundWorker and reports its progress and outcome
 * through two events. ConnectDevice packs the server URL and connection strings into an argument
 * dictionary and starts the worker. DoWork then runs three phases on the worker thread: it asks
 * the connection service for one connector per string, initializes every connector, and connects
 * each one while collecting the data sources that came up. Progress reports pass through
 * ProgressChanged to ConnectionInProgress. RunWorkerCompleted turns the collected data sources
 * into devices through the connection service, or disconnects them if a stop was requested, and
 * then raises ConnectionCompleted. IsStopConnection is the flag shared between the caller and the
 * worker thread.
 */
using SOLRELIO.Common;
using SOLRELIO.Connection;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLRELIO.Infrastructure
{
    public class DeviceConnector
    {
        /// <summary>
        /// The container's connection service. DoWork calls its ConnectDevice and
        /// RunWorkerCompleted calls its SetupDevice.
        /// </summary>
        protected IConnectionService _ConnectionService;
        private IDPIContainer _Container;
        private IResourceProvider _ResourceProvider;

        /// <summary>
        /// Fires when a connection is in progress.
        /// </summary>
        public event DeviceConnectionDelegate ConnectionInProgress
        {
            add { this._ConnectionInProgress += value; }
            remove { this._ConnectionInProgress -= value; }
        }
        /// <summary>
        /// Fires when the connection is completed.
        /// </summary>
        public event DeviceConnectionDelegate ConnectionCompleted
        {
            add { this._ConnectionCompleted += value; }
            remove { this._ConnectionCompleted -= value; }
        }

        /// <summary>
        /// Replaced by a new worker on each ConnectDevice call. StopDeviceConnection uses whichever
        /// worker was created last, so ConnectDevice must have run first.
        /// </summary>
        private BackgroundWorker _ConnectionBackgroundWorker;

        /// <summary>
        /// Written by StopDeviceConnection on the caller's thread and read by DoWork on the worker
        /// thread. ConnectDevice resets it to false.
        /// </summary>
        public bool IsStopConnection { get; set; }
        public DeviceConnector(IDPIContainer container)
        {
            _Container = container;
            this._ConnectionService = _Container.Resolve<IConnectionService>();
            _ResourceProvider = _Container.Resolve<IResourceProvider>();
        }


        /// <summary>
        /// Makes a connection to the specified server an discovers Slave a device connected to server.
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="deviceConnectionString"></param>
        public StatusCode ConnectDevice(string serverUrl, string deviceConnectionString)
        {
            // Wraps the single string in a list and never requests first-device-only mode.
            var connections = new List<string>();
            connections.Add(deviceConnectionString);
            return ConnectDevice(serverUrl, connections, false);
        }

        /// <summary>
        /// Connects to a Slave device in the background.
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="connections"></param>
        public StatusCode ConnectDevice(string serverUrl, List<string> connections, bool connectFirstDevice = false)
        {
            // Cleared so that a stop from an earlier run does not end this run immediately.
            IsStopConnection = false;
            // These keys must match the ones DoWork reads: ServerUrl, ConnectionStrings and
            // ConnectFirstDevice.
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["ServerUrl"] = serverUrl;
            args["ConnectionStrings"] = connections;
            args["ConnectFirstDevice"] = connectFirstDevice;

            this._ConnectionBackgroundWorker = new BackgroundWorker();
            this._ConnectionBackgroundWorker.WorkerReportsProgress = true;
            this._ConnectionBackgroundWorker.WorkerSupportsCancellation = true;

            this._ConnectionBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(_ConnectionBackgroundWorker_ProgressChanged);
            this._ConnectionBackgroundWorker.DoWork += new DoWorkEventHandler(_ConnectionBackgroundWorker_DoWork);
            this._ConnectionBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_ConnectionBackgroundWorker_RunWorkerCompleted);
            this._ConnectionBackgroundWorker.RunWorkerAsync(args);

            // Good only means the worker was started; the result of the connection arrives through
            // ConnectionCompleted.
            return StatusCode.Good;
        }
        /// <summary>
        /// Sets up the connected devices, or disconnects them when the connection was stopped.
        /// </summary>
        private void _ConnectionBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // e.Result is null when DoWork returned before assigning it: null arguments, a
                // missing or empty list, or a stop during the server connection loop. That case is
                // reported as Cancelled, and IsConnectionCancelled tells whether a stop was
                // requested.
                var dataSources = e.Result as DataSourceCollection;
                if (dataSources == null)
                {
                    var args = new DeviceConnectionEventArgs(100, "Cancelled");
                    args.IsConnectionCancelled = IsStopConnection;
                    this._ConnectionCompleted(this, args);
                    return;
                }

                // The 60% stage is announced only when at least one data source connected.
                if (dataSources.Count > 0)
                {
                    this.OnConnectionInProgress(new DeviceConnectionEventArgs {
                        Progress = 60, IsInProgress = true, Status = _ResourceProvider.GetString("res_LoadingUserInterface")
                    });
                }
                // Each connected data source is either turned into a device or, if a stop was
                // requested, disconnected so it is not left open. SetupDevice registers the device
                // in the application container; its return value is not kept here.
                if (!IsStopConnection)
                {
                    foreach (IDataSource dataSource in dataSources)
                    {
                        _ConnectionService.SetupDevice(dataSource);
                    }
                }
                else
                {
                    foreach (IDataSource ds in dataSources)
                    {
                        ds.Disconnect();
                    }
                }
                if (this._ConnectionCompleted != null)
                {
                    var args = new DeviceConnectionEventArgs(100, "Completed");
                    // Connected means at least one data source came back, even if the run was
                    // stopped.
                    if(dataSources.Count == 0)
                    {
                        args.IsDeviceConnected = false;
                    }
                    else
                    {
                        args.IsDeviceConnected = true;
                    }
                    args.IsConnectionCancelled = IsStopConnection;
                    this._ConnectionCompleted(this, args);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // If anything above throws, listeners still receive a Completed event with
                    // IsDeviceConnected false. An exception from that handler is swallowed.
                    if (this._ConnectionCompleted != null)
                    {
                        var args = new DeviceConnectionEventArgs(100, "Completed");
                        args.IsDeviceConnected = false;
                        args.IsConnectionCancelled = IsStopConnection;
                        this._ConnectionCompleted(this, args);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// scan a device using a background thread
        /// </summary>
        private void _ConnectionBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Created before the try block so the catch can return whatever was collected.
            var dataSources = new DataSourceCollection();
            try
            {
                var args = e.Argument as Dictionary<string, object>;
                if (args == null)
                {
                    return;
                }
                bool connectFirstDevice = false;
                // This key is optional and defaults to false when absent.
                if (args.ContainsKey("ConnectFirstDevice"))
                {
                    connectFirstDevice = Convert.ToBoolean(args["ConnectFirstDevice"]);
                }
                string serverUrl = Convert.ToString(args["ServerUrl"]);
                var connections = args["ConnectionStrings"] as List<string>;
                if (connections == null)
                {
                    return;
                }
                if (connections.Count == 0)
                {
                    return;
                }
                // The estimate adds 30000 ms for each connection string containing "bell"
                // (case-insensitive) and 10000 ms for any other. For example, one Bell string and
                // one RTU string give 40000.
                int progress = 10;
                int totalTime = 15000 * connections.Count;
                int TimeRemaining = 0;
                foreach (var con in connections)
                {
                    if (con.ToLower().Contains("bell"))
                    {
                        TimeRemaining += 30000;
                    }
                    else if (con.ToLower().Contains("rtu"))
                    {
                        TimeRemaining += 10000;
                    }
                    else if (con.ToLower().Contains("ascii"))
                    {
                        TimeRemaining += 10000;
                    }
                    else if (con.ToLower().Contains("rs485"))
                    {
                        TimeRemaining += 10000;
                    }
                    else
                    {
                        TimeRemaining += 10000;
                    }
                }
                var connectors = new List<ConnectionPair>();

                var eventArgs = new DeviceConnectionEventArgs();
                 eventArgs.IsDeviceConnected = false;
                eventArgs.IsInProgress = true;
                eventArgs.Status = _ResourceProvider.GetString("res_ConnectionToServer_Message");
                eventArgs.TimeRemaining = TimeRemaining;
                // The first progress report is at 10% and carries the time estimate.
                _ConnectionBackgroundWorker.ReportProgress(progress, eventArgs);


                // Phase one asks the connection service for a connector per string. The returned
                // status is not examined; only strings that produce a non-null connector go on to
                // the later phases.
                foreach (var connectionString in connections)
                {
                    // Returning here leaves e.Result null, so the completed handler reports
                    // Cancelled.
                    if (IsStopConnection)
                    {
                        _ConnectionBackgroundWorker.CancelAsync();
                        return;
                    }
                    IDataSourceConnector deviceConnection = null;
                    var status = _ConnectionService.ConnectDevice(serverUrl, connectionString, out deviceConnection);

                    if (deviceConnection != null)
                    {
                        var connector = new ConnectionPair { ConnectingString = connectionString, Connector = deviceConnection, MaxTime = deviceConnection.GetTimeRemaining() };
                        connectors.Add(connector);
                    }

                }
                _ConnectionBackgroundWorker.ReportProgress(progress,
                                                           new DeviceConnectionEventArgs {
                                                                                             IsDeviceConnected = false, 
                                                                                             IsInProgress = true,
                                                                                             Status = _ResourceProvider.GetString("res_Initializingtheconnectionparameters")
                                                                                         });
                progress = 30;
                if(connectors != null && connectors.Count > 0)
                {
                    _ConnectionBackgroundWorker.ReportProgress(progress,
                                   new DeviceConnectionEventArgs {
                                                                    IsDeviceConnected = false,
                                                                    IsInProgress = true,
                                                                    Status=  _ResourceProvider.GetString("res_ConnectedToServer_Message")
                                                                });
                }
                // Phase two initializes every connector with the properties parsed from its own
                // connection string, before any connector connects.
                foreach (var con in connectors)
                {
                    con.Connector.Initialize(NamedProperties.Split(con.ConnectingString));
                }
                var availableTime = TimeRemaining;
                foreach (var con in connectors)
                {
                    var deviceConnection = con.Connector;
                    if (deviceConnection != null)
                    {
                        // The per-connection time uses the same keyword rule as the estimate:
                        // 30000 ms for "bell" and 10000 ms for anything else.
                        int connectionTime = 3000;
                        if (con.ConnectingString.ToLower().Contains("bell"))
                        {
                            connectionTime = 30000;
                        }
                        else if (con.ConnectingString.ToLower().Contains("rtu"))
                        {
                            connectionTime = 10000;
                        }
                        else if (con.ConnectingString.ToLower().Contains("ascii"))
                        {
                            connectionTime = 10000;
                        }
                        else if (con.ConnectingString.ToLower().Contains("rs485"))
                        {
                            connectionTime = 10000;
                        }
                        else
                        {
                            connectionTime = 10000;
                        }

                        if (deviceConnection != null)
                        {
                            // A stop before connecting returns the sources gathered so far, so the
                            // completed handler can disconnect them.
                            if (IsStopConnection)
                            {
                                e.Result = dataSources;
                                _ConnectionBackgroundWorker.CancelAsync();
                                return;
                            }
                            // Progress advances 5 points per connector up to a cap of 60; the
                            // first connector moves it from 30 to 35.
                            progress += 5;
                            if(progress >= 60)
                            {
                                progress = 60;
                            }
                            _ConnectionBackgroundWorker.ReportProgress(progress,
                                                                       new DeviceConnectionEventArgs {
                                                                                                         IsDeviceConnected = false,
                                                                                                         IsInProgress = true,
                                                                                                         Status = _ResourceProvider.GetString("res_ConnectingToDevice_Message")
                            });
                            // Phase three calls Connect on the worker thread. Only a connector
                            // that then reports IsConnected contributes its DataSource.
                            deviceConnection.Connect();
                            if (deviceConnection.IsConnected)
                            {
                                // A data source shared by several connectors is collected only
                                // once.
                                if (deviceConnection.DataSource != null && !dataSources.Contains(deviceConnection.DataSource))
                                {
                                    dataSources.Add(deviceConnection.DataSource);
                                }
                                // The source that just connected is already in the result, so it
                                // is disconnected along with the others.
                                if (IsStopConnection)
                                {
                                    e.Result = dataSources;
                                    _ConnectionBackgroundWorker.CancelAsync();
                                    return;
                                }

                            }
                        }
                        // Counts down the estimate. Once it reaches 1000 or less it is pinned at
                        // 100; for example, 40000 minus 30000 and then 10000 reaches 0 and becomes
                        // 100.
                        TimeRemaining -= connectionTime;
                        if(progress > 100 || progress <100)
                        {
                            progress = 80;
                        }
                        if (TimeRemaining <= 1000)
                        {
                            TimeRemaining = 100;
                        }

                    }
                }

                e.Result = dataSources;
                if (dataSources.Count > 0)
                {
                    // The final report is at 80% and estimates 5000 ms of interface loading per
                    // data source, so two sources give 10000.
                    _ConnectionBackgroundWorker.ReportProgress(80,
                                                               new DeviceConnectionEventArgs(){
                                                                                                 IsDeviceConnected = false, 
                                                                                                 IsInProgress = true,
                                                                                                 Status=  _ResourceProvider.GetString("res_DeviceConnected") + " "+ _ResourceProvider.GetString("res_LoadingUserInterface"),
                                                                                                 TimeRemaining = dataSources.Count * 5000
                                                                                             });
                }


            }
            catch (Exception ex)
            {
                // Keeps the partial results so connected sources still reach the completed
                // handler. Catching here also keeps the worker's Error empty, which
                // RunWorkerCompletedEventArgs.Result requires before it can be read.
                e.Result = dataSources;
            }
        }

        /// <summary>
        /// Ties each connector to the string it came from. Phase two needs that string for
        /// Initialize and phase three for the timing keywords.
        /// </summary>
        internal class ConnectionPair
        {
            internal IDataSourceConnector Connector { get; set; }
            internal string ConnectingString { get; set; }
            internal int MaxTime { get; set; }
        }

        /// <summary>
        /// Called from ProgressChanged and RunWorkerCompleted, which the BackgroundWorker raises on
        /// the context that called RunWorkerAsync.
        /// </summary>
        protected void OnConnectionInProgress(DeviceConnectionEventArgs args)
        {
            if (this._ConnectionInProgress != null)
            {
                this._ConnectionInProgress(this, args);
            }
        }

        /// <summary>
        /// Backing delegates for the two public events. ConnectionCompleted is invoked directly
        /// from RunWorkerCompleted.
        /// </summary>
        private DeviceConnectionDelegate _ConnectionInProgress;
        private DeviceConnectionDelegate _ConnectionCompleted;
        /// <summary>
        /// Updates progress bar during connection.
        /// </summary>
        private void _ConnectionBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                var args = e.UserState as DeviceConnectionEventArgs;
                if (args != null)
                {
                    // The percentage passed to ReportProgress is copied into the event args so
                    // listeners can see it.
                    args.Progress = e.ProgressPercentage;
                }
                this.OnConnectionInProgress(args);
            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Requires a prior ConnectDevice call, which creates the worker. CancelAsync only sets
        /// CancellationPending, which DoWork does not read, so the stop takes effect at DoWork's
        /// next IsStopConnection check.
        /// </summary>
        public void StopDeviceConnection()
        {
            IsStopConnection = true;
            _ConnectionBackgroundWorker.CancelAsync();
        }
    }
}
