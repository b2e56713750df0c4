/*
 * Connects devices for one or more connection strings on a BackgroundWorker, so the caller returns
 * at once and learns the outcome only through events. ConnectDevice packs the server URL, the
 * strings and a flag into a dictionary for the worker. DoWork asks the connection service for one
 * connector per string, initializes them all, then connects them one by one while reporting staged
 * progress. ProgressChanged forwards each report as ConnectionInProgress, and RunWorkerCompleted
 * either sets up or disconnects the connected data sources before raising ConnectionCompleted. The
 * IsStopConnection flag is shared by the caller, the worker thread and the completion handler.
 */
namespace SOLRELIO.Infrastructure
{
    using SOLRELIO.Common;
    using SOLRELIO.Connection;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;
    using SOLRELIO.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Runs a connection attempt for one or more connection strings on a BackgroundWorker, reports
    /// progress and sets up devices for the data sources it got.
    /// </summary>
    public class DeviceConnector
    {
        /// <summary>
        /// Resolved once in the constructor; DoWork uses it to create a connector per string, and
        /// the completion handler uses it to set up each connected data source.
        /// </summary>
        protected IConnectionService _ConnectionService;
        /// <summary>
        /// Used only in the constructor, to resolve the two services.
        /// </summary>
        private SOLRELIO.UI.IDPIContainer _Container;
        /// <summary>
        /// Supplies the localized status text for every progress report, so it is called from the
        /// worker thread as well as the completion handler.
        /// </summary>
        private SOLRELIO.Localization.IResourceProvider _ResourceProvider;

        /// <summary>
        /// Backing delegate for ConnectionInProgress; it is raised only through
        /// OnConnectionInProgress, which checks it for null.
        /// </summary>
        private DeviceConnectionDelegate _ConnectionInProgress;
        public event DeviceConnectionDelegate ConnectionInProgress
        {
            add
            {
                this._ConnectionInProgress += value;
            }
            remove
            {
                this._ConnectionInProgress -= value;
            }
        }

        /// <summary>
        /// Backing delegate for ConnectionCompleted; the completion handler raises it at 100
        /// percent, once on the normal path.
        /// </summary>
        private DeviceConnectionDelegate _ConnectionCompleted;
        public event DeviceConnectionDelegate ConnectionCompleted
        {
            add
            {
                this._ConnectionCompleted += value;
            }
            remove
            {
                this._ConnectionCompleted -= value;
            }
        }

        /// <summary>
        /// Replaced on every ConnectDevice call, and DoWork reaches the worker through this field
        /// rather than through its sender.
        /// </summary>
        private BackgroundWorker _ConnectionBackgroundWorker;
        /// <summary>
        /// Cleared by ConnectDevice and set by StopDeviceConnection. The worker and the completion
        /// handler read it, so it holds the latest request and not the call that made it.
        /// </summary>
        public bool IsStopConnection { get; set; }

        /// <summary>
        /// Both services are resolved here, so the container must already provide
        /// IConnectionService and IResourceProvider when the connector is built.
        /// </summary>
        public DeviceConnector(SOLRELIO.UI.IDPIContainer container)
        {
            this._Container = container;
            this._ConnectionService = this._Container.Resolve<IConnectionService>();
            this._ResourceProvider = this._Container.Resolve<IResourceProvider>();
        }

        /// <summary>
        /// Wraps the single string in a list and runs the general overload with connectFirstDevice
        /// false.
        /// </summary>
        public StatusCode ConnectDevice(string serverUrl, string deviceConnectionString)
        {
            List<string> connections = new List<string>() { deviceConnectionString };
            return this.ConnectDevice(serverUrl, connections, false);
        }

        /// <summary>
        /// Clears any earlier stop request before starting, so that a flag left over from a
        /// previous attempt does not end this one at its first check.
        /// </summary>
        public StatusCode ConnectDevice(string serverUrl, List<string> connections, bool connectFirstDevice = false)
        {
            //ConnectDevice
            if (this.IsStopConnection == true)
                this.IsStopConnection = false;

            // The keys must match the ones DoWork reads back; ServerUrl and ConnectionStrings are
            // read there without a key check.
            Dictionary<string, object> argument = new Dictionary<string, object>();
            argument["ServerUrl"] = serverUrl;
            argument["ConnectionStrings"] = connections;
            argument["ConnectFirstDevice"] = connectFirstDevice;

            // A new worker is created on each call; StopDeviceConnection only affects the latest
            // one.
            this._ConnectionBackgroundWorker = new BackgroundWorker();
            // Progress reporting is required for the ReportProgress calls in DoWork, and
            // cancellation support is required for the CancelAsync calls. CancelAsync only marks
            // the worker as cancelling.
            this._ConnectionBackgroundWorker.WorkerReportsProgress = true;
            this._ConnectionBackgroundWorker.WorkerSupportsCancellation = true;
            // The handlers are attached before RunWorkerAsync so that no report or completion is
            // missed.
            this._ConnectionBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(_ConnectionBackgroundWorker_ProgressChanged);
            this._ConnectionBackgroundWorker.DoWork += new DoWorkEventHandler(_ConnectionBackgroundWorker_DoWork);
            this._ConnectionBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_ConnectionBackgroundWorker_RunWorkerCompleted);
            this._ConnectionBackgroundWorker.RunWorkerAsync(argument);

            // Returns at once; the outcome arrives through ConnectionCompleted.
            return StatusCode.Good;
        }

        /// <summary>
        /// Runs after DoWork has ended and turns its result into one of three outcomes: Cancelled,
        /// Completed with a device connected, or Completed with none connected.
        /// </summary>
        void _ConnectionBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // DoWork catches its own exceptions, so Result is either null or the collection it
                // built.
                DataSourceCollection dataSourceList = e.Result as DataSourceCollection;
                
                // A null result means DoWork returned early, such as empty input or a stop; a
                // non-null list is still reported as "Completed" even if stopped.
                if (dataSourceList == null)
                {
                    DeviceConnectionEventArgs args = new DeviceConnectionEventArgs(100, "Cancelled");
                    args.IsConnectionCancelled = this.IsStopConnection;
                    // Raised without a null check; with no subscriber this throws and the catch
                    // below swallows it.
                    this._ConnectionCompleted(this, args);
                    return;
                }

                // Only a non-empty list gets the 60 percent loading step, which is raised directly
                // here and not through the worker.
                if (dataSourceList.Count > 0)
                {
                    OnConnectionInProgress(new DeviceConnectionEventArgs()
                    {
                        Progress = 60,
                        IsInProgress = true,
                        Status = this._ResourceProvider.GetString("res_LoadingUserInterface")
                    });
                }
                
                // After a stop, connected data sources are disconnected instead of being set up,
                // so nothing is left open.
                if (this.IsStopConnection == false)
                {
                    foreach (IDataSource dataSource in dataSourceList)
                    {
                        // Each data source is set up on the completion thread, in the order in
                        // which its connector connected.
                        this._ConnectionService.SetupDevice(dataSource);
                    }
                }
                else
                {
                    foreach (IDataSource dataSource in dataSourceList)
                    {
                        dataSource.Disconnect();
                    }
                }
                
                // IsDeviceConnected is true when at least one source connected; for example, two
                // strings with one success give true.
                if (this._ConnectionCompleted != null)
                {
                    DeviceConnectionEventArgs args = new DeviceConnectionEventArgs(100, "Completed");
                
                    if (dataSourceList.Count == 0)
                        args.IsDeviceConnected = false;
                    else
                        args.IsDeviceConnected = true;

                    // After a stop, the args can carry IsDeviceConnected true and
                    // IsConnectionCancelled true together, even though the sources were
                    // disconnected above.
                    args.IsConnectionCancelled = this.IsStopConnection;

                    this._ConnectionCompleted(this, args);
                }
            }
            catch (Exception)
            {
                // A failure during setup or in a handler still ends in one Completed event marked
                // as not connected, and a handler that threw the first time is called again here.
                // A second failure is swallowed.
                try
                {
                    if (this._ConnectionCompleted != null)
                    {
                        DeviceConnectionEventArgs args = new DeviceConnectionEventArgs(100, "Completed");
                        args.IsDeviceConnected = false;
                        args.IsConnectionCancelled = this.IsStopConnection;
                        this._ConnectionCompleted(this, args);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread and gathers the connected data sources into a collection, which
        /// becomes e.Result.
        /// </summary>
        void _ConnectionBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DataSourceCollection dataSourceList = new DataSourceCollection();

            try
            {
                // A missing argument returns before Result is set, so completion sees null and
                // raises Cancelled.
                Dictionary<string, object> argument = e.Argument as Dictionary<string, object>;

                if (argument == null)
                    return;

                bool connectFirstDevice = false;

                // ConnectFirstDevice is the only key checked for presence; when it is absent, the
                // value is false.
                if (argument.ContainsKey("ConnectFirstDevice"))
                    connectFirstDevice = Convert.ToBoolean(argument["ConnectFirstDevice"]);

                // Convert.ToString turns a null value into an empty string.
                string serverUrl = Convert.ToString(argument["ServerUrl"]);
                List<string> connectionStrings = argument["ConnectionStrings"] as List<string>;

                if (connectionStrings == null)
                    return;

                if (connectionStrings.Count == 0)
                    return;

                // This starting percentage is used for the first two reports.
                int progressCounter = 10;

                // Unused: the estimate sent to listeners is remainingTime.
                int totalTime = 15000 * connectionStrings.Count;

                // Estimated total time in milliseconds: 30000 for "bell" strings and 10000 for any
                // other, e.g. bell plus rtu gives 40000.
                int remainingTime = 0;
                // The order of the checks matters only for a string that contains several
                // keywords. For example, "bell rtu" adds 30000, because bell is checked first.
                foreach (string connectionString in connectionStrings)
                {
                    if (connectionString.ToLower().Contains("bell"))
                    {
                        remainingTime += 30000;
                        continue;
                    }

                    if(connectionString.ToLower().Contains("rtu"))
                    {
                        remainingTime += 10000;
                        continue;
                    }

                    if (connectionString.ToLower().Contains("ascii"))
                    {
                        remainingTime += 10000;
                        continue;
                    }

                    if (connectionString.ToLower().Contains("rs485"))
                    {
                        remainingTime += 10000;
                        continue;
                    }

                    // A string that contains none of the keywords also adds 10000.
                    remainingTime += 10000;
                }

                List<ConnectionPair> connectorBuilder = new List<ConnectionPair>();

                // This is the only report that carries the overall estimate; the connecting
                // reports later on do not set TimeRemaining.
                this._ConnectionBackgroundWorker.ReportProgress(progressCounter, new DeviceConnectionEventArgs()
                {
                    IsDeviceConnected = false,
                    IsInProgress = true,
                    Status = this._ResourceProvider.GetString("res_ConnectionToServer_Message"),
                    TimeRemaining = remainingTime
                });

                // Every channel is created first, then each connector is initialized, then each
                // one connects in turn.
                foreach (string deviceConnectionString in connectionStrings)
                {
                    // A stop here returns before Result is set, so completion raises Cancelled no
                    // matter how many connectors have been created.
                    if (this.IsStopConnection == true)
                    {
                        this._ConnectionBackgroundWorker.CancelAsync();
                        return;
                    }

                    IDataSourceConnector deviceConnection;
                    // The returned status is not checked; only a non-null connector is kept.
                    StatusCode deviceConnectionStatus = this._ConnectionService.ConnectDevice(serverUrl, deviceConnectionString, out deviceConnection);

                    if (deviceConnection != null)
                    {
                        // The pair keeps the connector's own string, so that Initialize and the
                        // per-device estimate can parse it again later.
                        connectorBuilder.Add(new ConnectionPair()
                        {
                            ConnectingString = deviceConnectionString,
                            Connector = deviceConnection,
                            MaxTime = deviceConnection.GetTimeRemaining()
                        });
                    }
                }

                // Reported at the same 10 percent as the first report.
                this._ConnectionBackgroundWorker.ReportProgress(progressCounter, new DeviceConnectionEventArgs()
                {
                    IsDeviceConnected = false,
                    IsInProgress = true,
                    Status = this._ResourceProvider.GetString("res_Initializingtheconnectionparameters")
                });

                progressCounter = 30;

                // The "connected to server" step is reported only when at least one connector was
                // created.
                if (connectorBuilder != null && connectorBuilder.Count > 0)
                {
                    this._ConnectionBackgroundWorker.ReportProgress(progressCounter, new DeviceConnectionEventArgs()
                    {
                        IsDeviceConnected = false,
                        IsInProgress = true,
                        Status = this._ResourceProvider.GetString("res_ConnectedToServer_Message")
                    });
                }

                foreach (ConnectionPair connectionPair in connectorBuilder)
                {
                    // Each connector is initialized from the named properties of its own string,
                    // and all of them are initialized before any of them connects.
                    connectionPair.Connector.Initialize(NamedProperties.Split(connectionPair.ConnectingString));
                }

                foreach (ConnectionPair connectionPair in connectorBuilder)
                {
                    IDataSourceConnector deviceConnection = connectionPair.Connector;

                    if (deviceConnection != null)
                    {
                        // Same per-string estimate as above; subtracted after each attempt so the
                        // remaining time shrinks.
                        int delay = 3000;
                        if (connectionPair.ConnectingString.ToLower().Contains("bell"))
                        {
                            delay = 30000;
                        }
                        else if (connectionPair.ConnectingString.ToLower().Contains("rtu"))
                        {
                            delay = 10000;
                        }
                        else if (connectionPair.ConnectingString.ToLower().Contains("ascii"))
                        {
                            delay = 10000;
                        }
                        else if (connectionPair.ConnectingString.ToLower().Contains("rs485"))
                        {
                            delay = 10000;
                        }
                        else
                        {
                            delay = 10000;
                        }

                        if (deviceConnection != null)
                        {
                            // A stop before a device connects returns with the sources connected
                            // so far, which completion then disconnects.
                            if (this.IsStopConnection == true)
                            {
                                e.Result = dataSourceList;
                                this._ConnectionBackgroundWorker.CancelAsync();
                                return;
                            }

                            // Adds 5 per device, capped at 60, so the first device reports 35.
                            progressCounter += 5;
                            if (progressCounter > 60)
                                progressCounter = 60;

                            this._ConnectionBackgroundWorker.ReportProgress(progressCounter, new DeviceConnectionEventArgs()
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = this._ResourceProvider.GetString("res_ConnectingToDevice_Message")
                            });

                            // Connect runs synchronously on the worker thread. IsConnected, read
                            // right after, decides whether this connector's data source is kept.
                            deviceConnection.Connect();

                            if (deviceConnection.IsConnected)
                            {
                                // A data source that several connectors share is added only once,
                                // so it is set up or disconnected a single time.
                                if (deviceConnection.DataSource != null && !dataSourceList.Contains(deviceConnection.DataSource))
                                    dataSourceList.Add(deviceConnection.DataSource);

                                // A stop that arrives after a successful connect returns with this
                                // device included, so it too is disconnected on completion.
                                if (this.IsStopConnection == true)
                                {
                                    e.Result = dataSourceList;
                                    this._ConnectionBackgroundWorker.CancelAsync();
                                    return;
                                }
                            }
                        }

                        // For example, bell then rtu starts at 40000, falls to 10000 after bell,
                        // then to 0 after rtu, and the check below then sets it to 100.
                        remainingTime -= delay;

                        // Any value other than 100 becomes 80, so from the second device on
                        // progress reports show 85 after the add.
                        if (progressCounter > 100 || progressCounter < 100) progressCounter = 80;

                        // Keeps the remaining-time figure small and positive once the estimate
                        // runs out.
                        if (remainingTime <= 1000)
                        {
                            remainingTime = 100;
                        }
                    }
                }

                // Reached after every connector has been tried; an empty collection is later
                // reported as Completed with IsDeviceConnected false.
                e.Result = dataSourceList;

                if (dataSourceList.Count > 0)
                {
                    // Estimates 5000 milliseconds of loading for each connected source, so three
                    // sources give 15000.
                    this._ConnectionBackgroundWorker.ReportProgress(80, new DeviceConnectionEventArgs()
                    {
                        IsDeviceConnected = false,
                        IsInProgress = true,
                        Status = this._ResourceProvider.GetString("res_DeviceConnected") + " " + this._ResourceProvider.GetString("res_LoadingUserInterface"),
                        TimeRemaining = (dataSourceList.Count * 5000)
                    });
                }
            }
            catch (Exception)
            {
                // A failure still returns whatever data sources had connected so far, so they are
                // set up or disconnected on completion.
                e.Result = dataSourceList;
            }
        }

        /// <summary>
        /// The null check lets progress be raised when there are no subscribers. It is called from
        /// ProgressChanged and directly from the completion handler.
        /// </summary>
        protected void OnConnectionInProgress(DeviceConnectionEventArgs args)
        {
            if (_ConnectionInProgress != null)
            {
                this._ConnectionInProgress(this, args);
            }
        }

        void _ConnectionBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // When UserState is not DeviceConnectionEventArgs, the handlers still get called,
                // but with null.
                DeviceConnectionEventArgs args = e.UserState as DeviceConnectionEventArgs;
                if (args != null)
                {
                    // The worker's percentage overrides the Progress in the event args.
                    args.Progress = e.ProgressPercentage;
                }
                OnConnectionInProgress(args);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The flag is set first so that the worker's next check sees it. A Connect call already
        /// running is not interrupted, because the worker stops only at its own flag checks.
        /// </summary>
        public void StopDeviceConnection()
        {
            this.IsStopConnection = true;
            // Throws if no connection has been started, since the worker is created in
            // ConnectDevice.
            this._ConnectionBackgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Pairs each connector with the string it was made from, for the initialize and connect
        /// loops in DoWork.
        /// </summary>
        internal class ConnectionPair
        {
            internal IDataSourceConnector Connector { get; set; }
            internal string ConnectingString { get; set; }
            /// <summary>
            /// Filled from the connector's GetTimeRemaining when the pair is created.
            /// </summary>
            internal int MaxTime { get; set; }
        }
    }
}
