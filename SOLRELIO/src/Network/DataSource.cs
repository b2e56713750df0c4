#region using directives
using C5;
using SOLRELIO.Cache;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DataAccess;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
#endregion

namespace SOLRELIO.Network
{
    /// <summary>
    /// This is the base class for all the device data sources and it implements
    /// <see cref="SOLRELIO.Network.IDataSource">IDataSource</see>.
    /// In addition to implementing the IDataSource methods, this class contains other methods
    /// required to communicate with the device
    /// </summary>
    public partial class DataSource : IDataSource, IDisposable
    {
        protected int _CommunicationStatus;

        protected bool _Isstopped;

        private Thread _ReadWriteThread;

        /// <summary>
        /// _Log : Holds the current Log object
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// _CacheMap : All the parameters which are cached will be stored in this collection
        /// If there are any data available in this Map , before we actually communicates with device
        /// data from this map is used. 
        /// </summary>
        protected CachedParameterCollection _CacheMap;

        /// <summary>
        /// Refrenece to SOLRELIOApplication
        /// </summary>
        protected IDPIApplication _SOLRELIOApplication;

        /// <summary>
        /// _Channel - This holds the reference of current Channel object
        /// which is useful to write/Read to device
        /// </summary>
        protected IChannel _Channel = null;

        /// <summary>
        /// _RequestQueueLock - Object which acts as locking object to access
        ///  RequestQueue
        /// </summary>
        protected object _RequestQueueLock;

        /// <summary>
        /// RequestQueue - This is used for asynchronous write/read
        /// operations
        /// </summary>
        protected IPriorityQueue<Prio<Request>> _RequestQueue;

        /// <summary>
        ///Device specific task class instances are stored here
        ///then stored in this list
        /// </summary>
        protected List<SOLRELIOTask> _Tasks;

        /// <summary>
        /// This object is used for storing all the device connection levels of properties
        /// Example: TCP client will have  tcp serever ip address, tcp client ip address etc
        /// </summary>
        public NamedProperties ConnectionProperties
        {
            get;
            set;
        }

        /// <summary>
        /// Device Definition object reference. Definition contains FDA3.0 Addin assemblies, connection levels etc.
        /// </summary>
        public DeviceDefinition Definition { get; set; }

        /// <summary>
        /// DeviceDefinition for this device.
        /// DataSource requires Definition,DeviceDefinition and DataSourceDefinition
        /// DeviceDefinition class defines which addin will be used when application starts
        /// Example:EmailNotification,AppVersions,Device,Controller
        /// </summary>
        public DeviceDefinition DeviceDefinition
        {
            get;
            set;
        }

        /// <summary>
        /// DataSourceDefinition : Definintion which are required for creating DataSource.
        /// Example: For tcp device - Connect,Write,Read addin names and their configuration files
        /// </summary>
        public DataSourceDefinition DataSourceDefinition
        {
            get;
            set;
        }

        /// <summary>
        /// This property holds configuration information from Device configuration xml file 
        /// Example: Settings,Variable and Command sections.
        /// </summary>
        public IConfiguration DeviceConfiguration
        {
            get;
            protected set;
        }

        /// <summary>
        /// Device specific implmentation can create a unique device id
        /// for each dataSource
        /// For example: Ethernet datasource can have Serial Port + IP Address support
        /// So a unique id can be created by adding both of these values
        /// </summary>
        public string DeviceID
        {
            get { return Identity.DeviceID; }
            set { Identity.DeviceID = value; }
        }

        /// <summary>
        /// Device Identity object. It has all the information related to the device
        /// Example: DeviceType,DeviceID,ConnectionTpye,ConnectionLevels
        /// </summary>
        public DeviceIdentity Identity
        {
            get;
            set;
        }

        /// <summary>
        /// This property holds information about DeviceConfiguration loaded from FDA file
        /// </summary>
        protected FDADeviceConfiguration FDAConfiguration
        {
            get
            {
                return DeviceConfiguration as FDADeviceConfiguration;
            }
        }

        /// <summary>
        /// Refernce to ApplicationClass object
        /// </summary> 
        public IDPIApplication SOLRELIOApplication
        {
            get { return _SOLRELIOApplication; }
            set { _SOLRELIOApplication = value; }
        }

        /// <summary>
        /// Reference to Channel object. All device communications are delegated to channel object
        /// </summary>
        public IChannel Channel
        {
            get { return _Channel; }
        }

        /// <summary>
        /// Set by a data source after it wrote to the device itself.
        /// </summary>
        public bool IsSameHost { get; set; }

        /// <summary>
        /// Time interval between two successive read calls in milli seconds
        /// </summary>
        public int ReadDelay { get; set; }

        /// <summary>
        /// Time interval between two successive write calls in milli seconds
        /// </summary>
        public int WriteDelay { get; set; }

        /// <summary>
        /// Time interval between two retries in milli seconds
        /// </summary>
        public int RetryDelay { get; set; }

        /// <summary>
        /// Device Specific Task/function class instances are stored in this collection
        /// and can be used by each device to create its own functions/Task
        /// and store in these collectionss
        /// </summary>
        public List<SOLRELIOTask> Tasks
        {
            get
            {
                return _Tasks;
            }
            set
            {
                _Tasks = value;
            }
        }




        #region Constructors


        /// <summary>
        /// Start() runs here, before the rest of the constructor. The worker thread is already
        /// polling when the retry delay, task list and cache are assigned. _Channel is still null
        /// at that point, so the channel itself is not started here.
        /// </summary>
        public DataSource(ILogger logger)
        {
            _Log = logger;

            _RequestQueueLock = new object();
            // An IntervalHeap is a min-heap. DeleteMin takes the request with the lowest Priority
            // value, so a context with priority 1 is served before one with priority 5.
            _RequestQueue = new IntervalHeap<Prio<Request>>();

            // Start keeps a single worker thread draining the queue under _RequestQueueLock. A later
            // call replaces the worker only after the previous one has ended.
            Start();

            this.RetryDelay = 20;

            _Tasks = new List<SOLRELIOTask>();

            _CacheMap = new CachedParameterCollection();

        }

        public DataSource(IDPIApplication application, ILogger logger)
            : this(logger)
        {
            _SOLRELIOApplication = application;
            _Log = logger;

        }


        public DataSource(NamedProperties connectionProperties, IDPIApplication solrelioApplication, ILogger logger)
            : this(solrelioApplication, logger)
        {
            ConnectionProperties = connectionProperties;
            _Log = logger;

        }
        #endregion

        #region private/protected methods


        /// <summary>
        /// To execute Request
        /// Work flow:
        /// -Call Read method
        /// - Raise Callback Method from readRequest Object
        /// </summary>
        /// <param name="readRequest"></param>
        protected void ExecuteRequest(ReadRequest readRequest)
        {
            ItemValueResultCollection collection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;

            StatusCode statusCode = StatusCode.Bad;

            if (readRequest == null) return;

            // The device read runs even if cancellation is requested while it is in flight.
            // Cancellation can only replace the result that is reported, not stop the I/O.
            statusCode = Read(readRequest.Context, readRequest.ItemsToRead, out collection, out diagnosticInfoCollection);

            ReadResponse readResponse = null;

            // CancelRequest is checked after the read has finished. A cancel that arrives during
            // the read turns real data into the default Bad response with null collections.
            if (readRequest.AsyncResult.CancelRequest == false)
            {
                readResponse = new ReadResponse(statusCode, collection, diagnosticInfoCollection);
                readRequest.Callback(readResponse);
                return;
            }

            readResponse = GetDefaultReadResponse();
            readRequest.Callback(readResponse);
            return;

        }


        /// <summary>
        /// To execute Request
        /// Work flow:
        /// -Call Write method
        /// - Raise Callback Method from WriteRequest Object
        /// </summary>
        /// <param name="writeRequest"></param>
        protected void ExecuteRequest(WriteRequest writeRequest)
        {
            ItemResultCollection collection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;

            // This initial Good is always overwritten by the result of Write below. The read path
            // starts from Bad instead, which makes no difference for the same reason.
            StatusCode statusCode = StatusCode.Good;

            if (writeRequest == null) return;

            // As with reads, the write is carried out on the device before cancellation is
            // checked. A cancelled write may still have changed the device even though the caller
            // receives Bad.
            statusCode = Write(writeRequest.Context, writeRequest.ItemsToWrite, out collection, out diagnosticInfoCollection);

            WriteResponse writeResponse = null;

            if (writeRequest.AsyncResult.CancelRequest == false)
            {
                writeResponse = new WriteResponse(statusCode, collection, diagnosticInfoCollection);
                writeRequest.Callback(writeResponse);
                return;
            }

            writeResponse = GetDefaultWriteResponse();
            writeRequest.Callback(writeResponse);
            return;


        }

        /// <summary>
        /// To write a parameter to Device/Instrument/Mixer
        /// Here Result collection can have more than one result .
        /// 
        /// Work flow:
        ///  - Loads FDA Configuration file if any
        ///  - From device configuation file search for the VariableSection and load all the variables
        ///  define in the section.
        ///  - From the variable section search for the given variable and get its address and size etc
        ///  - From variable address and size construct the data string to be written
        ///  - Write the data string to device
        ///  - Get the response from device
        ///  - Get return/response string from the device's response
        ///  - Pass return strings to the result class
        ///  - Set result class values to out variable 
        /// </summary>
        /// <param name="context">This will be used by device class to get the session id of the client,
        /// which is useful to cancel write to device</param>
        /// <param name="collection">ItemValueCollection: contains 1 item for each paramter to be written</param>
        /// <param name="resultCollection">ItemResults : an out variable which will have information about 
        ///write results</param>
        /// <param name="diagnosticInfoCollection">DiagnosticInfo : an out variable which has status of write for each parameter</param>
        /// <returns>StatusCode : to indicate the status of Write</returns>
        public virtual StatusCode Write(OperationContext context,
                                    ItemValueCollection itemsToWrite,
                                    out ItemResultCollection resultCollection,
                                    out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode statusCode = StatusCode.Good;

            diagnosticInfoCollection = new DiagnosticInfoCollection();

            resultCollection = new ItemResultCollection();

            // Both arrays are sized to the item count and handed by ref to the array overload of
            // Write. Any slot that overload leaves unset is copied into the collections as null,
            // because, unlike Read, no null filtering is done here.
            ItemResult[] results = new ItemResult[itemsToWrite.Count];

            DiagnosticInfo[] diagnosticInfos = new DiagnosticInfo[itemsToWrite.Count];

            // itemsToWrite must not be null. Its Count is dereferenced above, before any check.
            statusCode = Write(context, itemsToWrite, ref results, ref diagnosticInfos);

            foreach (ItemResult result in results)
            {
                resultCollection.Add(result);
            }

            foreach (DiagnosticInfo diagnostic in diagnosticInfos)
            {
                diagnosticInfoCollection.Add(diagnostic);
            }

            return statusCode;
        }


        /// <summary>
        /// Writes the items, one result and one diagnostic slot per item. The data sources of the
        /// drivers override this form or the collection form.
        /// </summary>
        public virtual StatusCode Write(OperationContext context,
                                    ItemValueCollection itemsToWrite,
                                    ref ItemResult[] results,
                                    ref DiagnosticInfo[] diagnosticInfos)
        {
            ItemResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticCollection = null;

            StatusCode statusCode = Write(context, itemsToWrite, out resultCollection, out diagnosticCollection);

            if (resultCollection != null)
            {
                results = resultCollection.ToArray();
            }

            if (diagnosticCollection != null)
            {
                diagnosticInfos = diagnosticCollection.ToArray();
            }
            return statusCode;
        }

        /// <summary>
        /// Load FDA configuration information from the configuration xml file
        /// 
        /// Work flow:
        /// Get the path of the xml file from devicedefinition object
        /// Load the xml data using xmlparser into a DataTable
        /// Create DeviceConfiguration objects(variable/settings/commands) based from the DataTable
        /// </summary>
        protected void LoadFDAConfiguration()
        {
            if (this.Identity != null)
            {
                if (this.DeviceDefinition == null)
                {
                    // Resolve goes through SOLRELIOApplication.Container, so the application must
                    // be set before this runs whenever DeviceDefinition is still null.
                    var deviceRegistry = this.SOLRELIOApplication.Container.Resolve<DeviceRegistry>();
                    this.DeviceDefinition = deviceRegistry.GetDeviceDefinition(this.Identity);
                }

                // A new, empty configuration object replaces any earlier one each time this runs.
                // If the conditions below fail, DeviceConfiguration stays empty rather than null.
                this.DeviceConfiguration = new FDADeviceConfiguration(SOLRELIOApplication.TypeLoader, _Log);

                if (this.DeviceDefinition != null && this.SOLRELIOApplication != null && this.SOLRELIOApplication.Device != null)
                {
                    // For device software versions above 17, every '0' character in the whole path
                    // is changed to '1', not just one digit. For example, "cfg10.xml" becomes
                    // "cfg11.xml", and any '0' in a folder name changes too.
                    string configPath = (this.SOLRELIOApplication.Device.SoftwareVersion > 17) ? this.DeviceDefinition.ClientDeviceDefinition.ConfigurationPath.Replace('0', '1') : this.DeviceDefinition.ClientDeviceDefinition.ConfigurationPath;
                    // Load is reached only when a definition, the application and its Device are
                    // all present. Otherwise the configuration object created above is left
                    // unloaded.
                    this.DeviceConfiguration.Load(configPath);
                }
            }
        }


        /// <summary>
        /// To return the communication status of the datasource
        /// </summary>
        /// <returns>an int which is based on the CommunicationStatus</returns>
        public virtual int GetCommunicationStatus()
        {
            return _CommunicationStatus;
        }


        /// <summary>
        /// To set the communication status of the datasource
        /// </summary>
        /// <param name="status">Should be one of the CommunicationStatus value -  Good/Bad</param>
        public virtual void SetCommunicationStatus(int status)
        {
            _CommunicationStatus = status;
        }

        /// <summary>
        /// This can be used to initialize any objects related to data source operation
        /// </summary>
        /// <param name="definition"></param>
        public virtual void Initialize(DeviceDefinition definition)
        {
            DeviceDefinition = definition;

        }




        /// <summary>
        /// To set the connection parameters which are used during connect operation
        /// call by Channel Class
        /// </summary>
        /// <param name="properties"></param>
        public virtual void SetConnectionParameters(NamedProperties properties)
        {
            ConnectionProperties = properties;
        }


        /// <summary>
        /// To Start the thread which does the data read/write operation 
        /// asynchronous
        /// </summary>
        public void Start()
        {
            if (_ReadWriteThread == null || !_ReadWriteThread.IsAlive || _Isstopped)
            {
                if (_ReadWriteThread != null && _ReadWriteThread != Thread.CurrentThread)
                {
                    _ReadWriteThread.Join();
                }

                _Isstopped = false;

                // A new thread is created only when no worker is running. Stop only sets the
                // flag, so the thread ends by itself on its next pass through the loop.
                var thread = new Thread(AsyncReadWrite);
                // The GUID suffix gives every worker a distinct name, which helps tell them apart in a
                // debugger or log when several data sources are running.
                thread.Name = "ReadWriteThread:" + Guid.NewGuid().ToString();

                _ReadWriteThread = thread;
                thread.Start();
            }

            /// <summary>
            /// This will open/allocate a communication channel.
            /// May not be useful in the case of device which has 
            /// no separated connection and device communication
            /// </summary>
            if (_Channel != null)
            {
                _Channel.Start();
            }
        }

        /// <summary>
        /// To Stop the read/write data loop
        /// Clears the RequestQueue
        /// Stop the Channel Thread
        /// </summary>
        public void Stop()
        {

            // Setting the flag first keeps the worker from taking new requests while the queue is
            // being cleared. A request it has already dequeued still runs to completion.
            _Isstopped = true;
            // Cleared requests are marked completed and cancelled, but their callbacks are not
            // invoked, so callers of the async methods get no response for them.
            ClearRequestQueue();

            if (_Channel != null)
            {
                /// <summary>
                /// Stop the thread
                /// </summary>
                _Channel.Stop();
            }

        }

        /// <summary>
        /// To get the first element from RequestQueue after delete it
        /// </summary>
        /// <returns></returns>
        private Prio<Request> GetNextRequest()
        {
            Prio<Request> request = null;
            /// <summary>
            /// Lock the RequestQueue and take the first item
            /// </summary>
            lock (_RequestQueueLock)
            {
                // An empty queue yields null. The worker treats this as "nothing to do" and goes
                // back to sleep.
                if (_RequestQueue != null && _RequestQueue.Count > 0)
                {
                    request = _RequestQueue.DeleteMin();
                }

            }
            return request;
        }

        /// <summary>
        /// This will be called in a thread
        /// Thread loop will continue until the _Isstopped variable is set to true
        /// 
        /// Read write operations goes through this Q
        /// </summary>
        private void AsyncReadWrite()
        {
            // _Isstopped is read here without a lock. Stop and Disconnect set it from other
            // threads, so the loop can finish its current request and one more sleep before it
            // exits.
            while (!_Isstopped && Thread.CurrentThread == _ReadWriteThread)
            {
                // The 5 ms sleep makes this a polling loop. An idle worker wakes about 200 times a
                // second, and a newly queued request waits up to 5 ms before it is picked up.
                Thread.Sleep(5);

                // The request is removed from the heap under the lock, but it is executed outside
                // the lock. Callers can therefore keep enqueuing while a slow device call is in
                // progress.
                var request = GetNextRequest();

                if (request != null)
                {
                    Request rd = request.data;

                    // A request without an AsyncResult is dropped silently. Its callback is never
                    // invoked and it is not executed.
                    if (rd != null && rd.AsyncResult != null)
                    {
                        // A request cancelled while it waited in the queue is never sent to the
                        // device. Its callback still fires, with the default Bad response, so the
                        // caller always gets exactly one answer.
                        if (rd.AsyncResult.CancelRequest == true)
                        {
                            // IsCompleted is set before the callback here. On the normal path
                            // below it is set only after the callback has returned.
                            rd.AsyncResult.IsCompleted = true;

                            if (rd is ReadRequest)
                            {
                                ReadRequest rq = rd as ReadRequest;
                                var readResponse = GetDefaultReadResponse();
                                rq.Callback(readResponse);
                            }
                            else if (rd is WriteRequest)
                            {
                                WriteRequest rq = rd as WriteRequest;
                                var writeResponse = GetDefaultWriteResponse();
                                rq.Callback(writeResponse);

                            }

                        }
                        else
                        {
                            if (rd is ReadRequest)
                            {
                                ReadRequest rq = rd as ReadRequest;
                                ExecuteRequest(rq);

                            }
                            else if (rd is WriteRequest)
                            {
                                WriteRequest rq = rd as WriteRequest;
                                ExecuteRequest(rq);
                            }


                            // Completion is flagged after ExecuteRequest returns, so a caller
                            // polling IsCompleted sees true only once the callback has already
                            // run.
                            if (rd != null && rd.AsyncResult != null)
                                rd.AsyncResult.IsCompleted = true;
                        }


                    }
                }
            }
        }

        #endregion

        #region public methods - IDataSource

        /// <summary>
        /// Disconnect the communication channel
        /// </summary>
        public virtual void Disconnect()
        {
            // Disconnect hands the channel back and stops the worker, but it does not clear the
            // queue. Requests still queued stay there without being answered until Stop or Dispose
            // clears them.
            if (_Channel != null)
            {
                _Channel.ReleaseChannel(this);
            }

            // The stop flag is set after the channel is released, so the worker may still pick up
            // one request while the channel is being released.
            _Isstopped = true;


        }


        /// <summary>
        /// To Read values from device
        /// Returns ItemValueResultCollection
        /// 
        /// Work flow:
        ///  - Loads FDA Configuration file if any
        ///  - From device configuation file search for the VariableSection and load all the variables
        ///  define in the section.
        ///  - From the variable section search for the given variable and get its address and size etc
        ///  - From variable address and size construct the data string to be sent
        ///  - Write the data string to device
        ///  - Get the response from device
        ///  - Get return/response string from the device's response
        ///  - Pass return strings to the result class
        ///  - Set result class values to out variable 
        /// </summary>
        /// <param name="context">This will be used by device class to get the session id of the client,
        /// which is useful to cancel write to device</param>
        /// <param name="collection">ItemValueCollection: contains 1 item for each paramter to be written</param>
        /// <param name="values">an out variable which will have information about 
        ///read results</param>
        /// <param name="diagnosticInfoCollection">DiagnosticInfo : an out variable which has status of read for each parameter</param>
        /// <returns></returns>
        public virtual StatusCode Read(OperationContext context,
                                        ItemCollection itemsToRead,
                                        out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode statusCode = StatusCode.Bad;

            ItemValueResult[] results = null;
            DiagnosticInfo[] diagnosticInfos = null;

            // This delegates to the array overload. The results are copied into collections
            // without null entries, so the counts returned can be smaller than the number of items
            // asked for.
            statusCode = Read(context, itemsToRead, out results, out diagnosticInfos);

            /// <summary>
            /// Initialize the out collection
            /// </summary>
            values = new ItemValueResultCollection();

            /// <summary>
            /// By copying here there won't be null values in the collection 
            /// which will cause problems in client side
            /// </summary>
            foreach (ItemValueResult value in results)
            {
                // Because null results are dropped, index i of the returned collection does not
                // always correspond to item i of the request.
                if (value != null)
                    values.Add(value);
            }

            ///Same as value
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            foreach (DiagnosticInfo diagnostic in diagnosticInfos)
            {
                if (diagnostic != null)
                    diagnosticInfoCollection.Add(diagnostic);
            }
            return statusCode;
        }

        /// <summary>
        /// To add a request to Request queue
        /// All reads and writes go through this Queue
        /// </summary>
        /// <param name="queueItem"></param>
        /// <returns></returns>
        private IPriorityQueueHandle<Prio<Request>> AddRequest(Prio<Request> queueItem)
        {
            // The handle starts as null and stays null if the heap refuses the item. Callers use
            // that null to detect a failed enqueue.
            IPriorityQueueHandle<Prio<Request>> queueHandle = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Add(ref queueHandle, queueItem))
                {
                    // The handle is stored on the item itself so that DeleteRequest can later find
                    // and remove this exact entry. Requests taken from GetRequests carry no other
                    // link back into the heap.
                    queueItem.Handle = queueHandle;
                }

            }
            return queueHandle;
        }

        /// <summary>
        /// To read values from Device
        /// 
        /// Work flow:
        ///  - Create ReadRequest Instance
        ///  - Set the ItemCollection and Context to this instance
        ///  - Set Result of Read Operation to this object(we can get ref and out 
        ///       Parameters this stage)
        ///  - Create new Prio<Request> instance and pass ReadRequest object
        ///      Set queue Handle to Null
        ///  - Add this object to RequestQeue
        ///  
        ///  This function won't wait for the operation to complete since we use
        ///  asynchronous mechanism.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToRead"></param>
        /// <returns></returns>
        public virtual IAsyncResult ReadAsync(OperationContext context,
                                            ItemCollection itemsToRead,
                                            DeviceReadCallback deviceReadcallback)
        {
            DeviceReadWriteAsyncResult asyncResult = new DeviceReadWriteAsyncResult();

            // An empty or null item list completes synchronously, and the callback is never
            // invoked. Callers must check IsCompleted rather than wait for the callback.
            if (itemsToRead == null || itemsToRead.Count() <= 0)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }

            ReadRequest readRequest = new ReadRequest()
            {
                Context = context,
                ItemsToRead = itemsToRead,
                Callback = deviceReadcallback,
                AsyncResult = asyncResult
            };

            IPriorityQueueHandle<Prio<Request>> queueHandle = null;
            // Context must not be null, because its Priority is read to order the request in the
            // heap.
            Prio<Request> queueItem = new Prio<Request>(readRequest, readRequest.Context.Priority);
            queueHandle = AddRequest(queueItem);

            // If the enqueue fails, the callback is invoked synchronously on the caller's thread
            // with the default Bad response. The returned async result is never marked completed
            // in that case.
            if (queueHandle == null)
            {
                var readResponse = GetDefaultReadResponse();
                deviceReadcallback(readResponse);
            }

            return asyncResult;
        }

        /// <summary>
        /// To construct a default readResponse
        /// It fills read StatusCode to bad
        /// 
        /// Note: This function should only be used to intialize ReadResponse object.
        /// </summary>
        /// <returns></returns>
        private ReadResponse GetDefaultReadResponse()
        {

            var readResponse = new ReadResponse(StatusCode.Bad, null, null);
            return readResponse;
        }

        /// <summary>
        /// To construct a default writeResponse
        /// It fills write StatusCode to bad
        /// 
        /// Note: This function should only be used to intialize WriteResponse object.
        /// </summary>
        /// <returns></returns>
        private WriteResponse GetDefaultWriteResponse()
        {
            var writeResponse = new WriteResponse(StatusCode.Bad, null, null);
            return writeResponse;
        }



        /// <summary>
        /// To read values from device
        /// 
        /// Work flow:
        ///  - Loads FDA Configuration file if any
        ///  - From device configuation file search for the VariableSection and load all the variables
        ///  define in the section.
        ///  - From the variable section search for the given variable and get its address and size etc
        ///  - From variable address and size construct the data string to be sent
        ///  - Write the data string to device
        ///  - Get the response from device
        ///  - Get return/response string from the device's response
        ///  - Pass return strings to the result class
        ///  - Set result class values to out variable 
        /// </summary>
        /// <param name="context">This will be used by device class to get the session id of the client,
        /// which is useful to cancel write to device</param>
        /// <param name="itemsToRead">ItemCollection: contains 1 item for each paramter to be written</param>
        /// <param name="values">an out variable which will have information about 
        ///read of parameters</param>
        /// <param name="diagnosticInfos">DiagnosticInfo : an out variable which has status of read for each parameter</param>
        /// <returns></returns>
        public virtual StatusCode Read(OperationContext context,
                                ItemCollection itemsToRead,
                                out ItemValueResult[] values,
                                out DiagnosticInfo[] diagnosticInfos)
        {
            values = null;
            diagnosticInfos = null;

            StatusCode statusCode = StatusCode.Bad;

            if (context == null)
            {
                _Log.Error("DataSource::Read: context Pointer is NULL,Returning Bad StatusCode");
                return statusCode;
            }

            if (itemsToRead == null)
            {
                _Log.Error("DataSource::Read: Couldn't get any items to Read, itemsToRead Pointer is NULL,Returning Bad StatusCode");
                return statusCode;
            }

            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticCollection = null;

            statusCode = Read(context, itemsToRead, out resultCollection, out diagnosticCollection);

            if (resultCollection != null)
            {
                values = resultCollection.ToArray();
            }
            else
            {
                _Log.Error("DataSource::Read: Failed to intialize resultCollection, resultCollection Pointer is NULL");
            }

            if (diagnosticCollection != null)
            {
                diagnosticInfos = diagnosticCollection.ToArray();
            }
            else
            {
                _Log.Error("DataSource::Read: Failed to intialize diagnosticCollection, diagnosticCollection Pointer is NULL");
            }
            return statusCode;
        }

        /// <summary>
        /// To read single parameter from device
        /// 
        /// Work flow:
        ///  - Loads FDA Configuration file if any
        ///  - From device configuation file search for the VariableSection and load all the variables
        ///  define in the section.
        ///  - From the variable section search for the given variable and get its address and size etc
        ///  - From variable address and size construct the data string to be sent
        ///  - Write the data string to device
        ///  - Get the response from device
        ///  - Get return/response string from the device's response
        ///  - Pass return strings to the result class
        ///  - Set result class values to out variable 
        /// </summary>
        /// <param name="context">This will be used by device class to get the session id of the client,
        /// which is useful to cancel write to device</param>
        /// <param name="itemsToRead">The Item which needs to be read(most of the cases device variable/paramter name is enough</param>
        /// <param name="resultValue">an out variable which will have information about 
        ///read of parameters</param>
        /// <param name="diagnosticInfo">DiagnosticInfo : an out variable which has status of read for each parameter</param>
        /// <returns></returns>
        public virtual StatusCode Read(OperationContext context,
                                 Item itemToRead,
                                 out ItemValueResult resultValue,
                                out DiagnosticInfo diagnosticInfo)
        {
            StatusCode statusCode = StatusCode.Bad;

            resultValue = null;
            diagnosticInfo = null;

            if (itemToRead == null)
            {
                _Log.Error("DataSource::Read: Couldn't get any items to Read, itemsToRead Pointer is NULL, Returning Bad StatusCode");
                return statusCode;
            }

            if (context == null)
            {
                _Log.Error("DataSource::Read: context Pointer is NULL, Returning Bad StatusCode");
                return statusCode;
            }

            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticCollection = null;

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(itemToRead);

            statusCode = Read(context, itemCollection, out resultCollection, out diagnosticCollection);

            if (resultCollection != null)
            {
                resultValue = resultCollection.FirstOrDefault();
            }
            else
            {
                _Log.Error("DataSource::Read: Failed to intialize resultCollection, resultCollection Pointer is NULL");
            }

            if (diagnosticCollection != null)
            {
                diagnosticInfo = diagnosticCollection.FirstOrDefault();
            }
            else
            {
                _Log.Error("DataSource::Read: Failed to intialize diagnosticCollection, diagnosticCollection Pointer is NULL");
            }
            return statusCode;
        }

        /// <summary>
        ///  To read a single item from device
        ///  
        /// Work flow:
        /// Create an instance of ItemCollection
        /// Add passed in Item to the collection
        /// Call read function
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToRead"></param>
        /// <returns></returns>
        public virtual IAsyncResult ReadAsync(OperationContext context,
                                             Item itemToRead,
                                            DeviceReadCallback deviceReadcallback)
        {
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(itemToRead);

            return ReadAsync(context, itemsToRead, deviceReadcallback);

        }


        /// <summary>
        /// To write a parameter to device
        /// 
        /// Work flow:
        ///  - Loads FDA Configuration file if any
        ///  - From device configuation file search for the VariableSection and load all the variables
        ///  define in the section.
        ///  - From the variable section search for the given variable and get its address and size etc
        ///  - From variable address and size construct the data string to be written
        ///  - Write the data string to device
        ///  - Get the response from device
        ///  - Get return/response string from the device's response
        ///  - Pass return strings to the result class
        ///  - Set result class values to out variable 
        /// </summary>
        /// <param name="context">This will be used by device class to get the session id of the client,
        /// which is useful to cancel write to device</param>
        /// <param name="collection">ItemValueCollection: contains 1 item for each paramter to be written</param>
        /// <param name="resultCollection">ItemResults : an out variable which will have information about 
        ///write results</param>
        /// <param name="diagnosticInfo">DiagnosticInfo : an out variable which has status of write for each parameter</param>
        /// <returns>StatusCode : to indicate the status of Write</returns>
        public virtual StatusCode Write(OperationContext context,
                                    ItemValue itemToWrite,
                                     out ItemResult result,
                                    out DiagnosticInfo diagnosticInfo)
        {
            StatusCode statusCode = StatusCode.Bad;

            result = null;
            diagnosticInfo = null;

            if (context == null)
            {
                _Log.Error("DataSource::Write: context Pointer is NULL,Returning Bad StatusCode");
                return statusCode;
            }

            if (itemToWrite == null)
            {
                _Log.Error("DataSource::Write: Couldn't get any items to Write, itemToWrite Pointer is NULL, Returning Bad StatusCode");
                return statusCode;
            }

            ItemValueCollection collection = new ItemValueCollection();

            collection.Add(itemToWrite);

            ItemResult[] results = new ItemResult[] { new ItemResult(new ItemIdentifier(itemToWrite.Name)) };

            DiagnosticInfo[] diagnosticInfos = new DiagnosticInfo[1];

            statusCode = Write(context, collection, ref results, ref diagnosticInfos);

            if (results != null)
            {
                result = results.FirstOrDefault();
            }
            else
            {
                _Log.Error("DataSource::Write: Failed to intialize resultCollection, resultCollection Pointer is NULL");
            }

            if (diagnosticInfos != null)
            {
                diagnosticInfo = diagnosticInfos.FirstOrDefault();
            }
            else
            {
                _Log.Error("DataSource::Write: Failed to intialize diagnosticCollection, diagnosticCollection Pointer is NULL");
            }
            return statusCode;
        }


        /// <summary>
        /// To write values to device
        /// 
        /// Work flow:
        ///  Put the passed in ItemValueCollection and Context to a WriteRequest Object
        ///  Put this object in Prio<Request> and also pass queue handle which we got from
        ///  the Queue
        ///  Add this object to the Queue ( where write read operation queue exists)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToRead"></param>
        /// <returns></returns>
        public IAsyncResult WriteAsync(
                                OperationContext context,
                                ItemValueCollection itemsToWrite,
                                DeviceWriteCallback deviceWritecallback)
        {
            DeviceReadWriteAsyncResult asyncResult = new DeviceReadWriteAsyncResult();

            // As with ReadAsync, nothing to write means immediate synchronous completion with no
            // callback.
            if (itemsToWrite == null || itemsToWrite.Count <= 0)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }

            WriteRequest writeRequest = new WriteRequest()
            {
                Context = context,
                ItemsToWrite = itemsToWrite,
                Callback = deviceWritecallback,
                AsyncResult = asyncResult
            };


            IPriorityQueueHandle<Prio<Request>> queueHandle = null;
            // Reads and writes share one heap, so a write is ordered against queued reads purely
            // by its context Priority.
            Prio<Request> queueItem = new Prio<Request>(writeRequest, writeRequest.Context.Priority);
            queueHandle = AddRequest(queueItem);
            if (queueHandle == null)
            {
                // Unlike ReadAsync, a failed enqueue passes null to the write callback instead of
                // a default Bad response, so callbacks must handle null.
                deviceWritecallback(null);
            }

            return asyncResult;

        }

        /// <summary>
        /// To write single values to device
        /// 
        /// Work flow:
        ///  Create ItemValue collection and add itemToWrite to it
        ///  Call WriteAsync function
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToRead"></param>
        /// <returns></returns>
        public IAsyncResult WriteAsync(
                                OperationContext context,
                                ItemValue itemToWrite,
                                DeviceWriteCallback deviceReadcallback)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);

            return WriteAsync(context, itemsToWrite, deviceReadcallback);

        }

        /// <summary>
        /// To cancel an asynchronous operation
        /// 
        /// Work flow:
        /// Get AsyncResult object and cast it to DeviceReadWriteAsyncResult object
        /// if successful mark the cancel operation boolean to true
        /// </summary>
        /// <param name="result"></param>
        public void CancelRequest(IAsyncResult result)
        {
            // Cancellation only sets a flag. The request stays in the queue until the worker
            // dequeues it and answers it with the default Bad response. Results of other
            // IAsyncResult types are ignored.
            DeviceReadWriteAsyncResult deviceResult = result as DeviceReadWriteAsyncResult;

            if (deviceResult != null)
            {
                deviceResult.CancelRequest = true;
            }
        }

        /// <summary>
        /// To get all the Requests from RequestQueue for a particular session
        /// </summary>
        /// <param name="sessionID"></param>
        /// <returns></returns>
        private List<Prio<Request>> GetRequests(string sessionID)
        {
            List<Prio<Request>> requests = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null)
                    requests = (from R in _RequestQueue where R.data.Context.SessionID == sessionID select R).ToList<Prio<Request>>();
            }

            return requests;
        }

        /// <summary>
        /// To Get all the requests from the queue
        /// </summary>
        /// <returns></returns>
        private List<Prio<Request>> GetRequests()
        {
            List<Prio<Request>> requests = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null)
                    requests = (from R in _RequestQueue select R).ToList<Prio<Request>>();
            }

            return requests;
        }

        /// <summary>
        /// To delete a request from request Queue
        /// Delete Async result;
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="sessionID"></param>
        private void DeleteRequest(IPriorityQueueHandle<Prio<Request>> handle)
        {
            try
            {
                lock (_RequestQueueLock)
                {
                    if ((_RequestQueue != null) && (handle != null))
                    {
                        Prio<Request> request = null;
                        // Find is checked first because the handle may already be gone. The worker
                        // may have dequeued the request in the meantime, or an earlier clear may
                        // have deleted it, and Delete on a stale handle would fail.
                        bool success = _RequestQueue.Find(handle, out request);

                        if (success == false)
                        {
                            return;
                        }

                        // The request is removed here while still under the lock, so the worker
                        // cannot dequeue it at the same moment.
                        _RequestQueue.Delete(handle);

                        if (request != null && request.data != null && request.data.AsyncResult != null)
                        {
                            var asyncResult = request.data.AsyncResult;
                            if (asyncResult != null)
                            {
                                // The request is marked both completed and cancelled, but no
                                // callback is invoked. A caller waiting only for its callback gets
                                // no answer for a request removed here.
                                asyncResult.IsCompleted = true;
                                asyncResult.CancelRequest = true;


                            }
                        }

                        request = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// This will cancel all the client requests.
        /// For comamnd will not cancel the operation from client side
        /// 
        /// Works flow:
        /// 1. Get all the requestes which matches the given sessionid
        /// 2. Delete all the requests
        /// 3. Also cancel and channel operations for this particular session
        /// </summary>
        /// <param name="sessionID"></param>
        public virtual void CancelRequests(string sessionID)
        {
            var requests = GetRequests(sessionID);

            if (requests != null)
            {

                foreach (var request in requests)
                {
                    // Queued writes are deliberately left in the queue, so they still reach the
                    // device after the session is cancelled. Only reads and other request types
                    // are removed.
                    if (request != null && request.data != null && (!(request.data is WriteRequest)))
                    {
                        // Requests already taken by the worker are not in the snapshot. They keep
                        // running, and DeleteRequest quietly ignores handles that have gone stale.
                        DeleteRequest(request.Handle);
                    }
                }
            }

            if (Channel != null)
            {
                // The channel is asked to cancel too, so session work already handed to the
                // channel is covered as well as the queue here.
                Channel.CancelRequests(sessionID);
            }

        }

        /// <summary>
        /// To Get all the traffic data from channel object
        /// </summary>
        /// <param name="position"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public virtual List<DataAccess.IOBuffer> GetChannelTrafficData(int position, int count)
        {
            List<IOBuffer> channelTrafficData = null;
            if (_Channel != null)
            {
                // Null is returned when there is no channel. An empty list means the channel has
                // no traffic in that range.
                channelTrafficData = _Channel.GetChannelTrafficData(position, count);
            }
            return channelTrafficData;
        }

        /// <summary>
        /// To Get the Channel traffic data using start and end times
        /// </summary>
        /// <param name="startTicks"></param>
        /// <param name="endTicks"></param>
        /// <returns></returns>
        public List<IOBuffer> GetChannelTrafficData(long startTicks, long endTicks)
        {
            List<IOBuffer> channelTrafficData = null;
            if (_Channel != null)
            {
                // Same rule as the position-based overload: null without a channel.
                channelTrafficData = _Channel.GetChannelTrafficData(startTicks, endTicks);
            }
            return channelTrafficData;
        }


        #endregion

        #region Tasks functions/operations

        /// <summary>
        /// To execute Task
        /// Derived class or Addin writer should implement these methods
        /// Example of Addin: SaveFlowTask, BasicFlow impl: CalificationTask
        /// </summary>
        /// <param name="taskName">Addin task name: For example "SaveFlowsTask"</param>
        /// <returns></returns>
        public virtual DiagnosticInfo ExecuteTask(string taskName)
        {
            // This base implementation does nothing and returns null. Derived data sources
            // override these task members.
            return null;
        }

        /// <summary>
        /// This function should/can implemented by derived class or Addin writer
        /// This will have all the logic to execute a calibration/test etc.,
        /// </summary>
        /// <param name="taskName">Addin Name/TaskName: Example: SaveFlowsTask</param>
        /// <returns></returns>
        public virtual object GetData(string taskID)
        {
            return null;
        }
        #endregion

        #region SOLRELIOTask operations(Task=Calibration)

        /// <summary>
        /// To find if a particular SOLRELIOTask has been exceuted or not
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>        
        public virtual SOLRELIOTaskStatus GetTaskStatus(string taskID)
        {
            return SOLRELIOTaskStatus.NotExist;
        }

        /// <summary>
        /// To get the SOLRELIOTask object given its id
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public virtual SOLRELIOTask GetTask(string taskID)
        {
            return null;
        }

        /// <summary>
        /// To cancel a task if it is open
        /// </summary>
        /// <param name="taskID">The id of the task which is unique in a session</param>
        /// <returns></returns>
        public virtual bool CloseTask(string taskID)
        {
            // The base implementation has no tasks to close, so it reports success.
            return true;
        }

        #endregion


        #region IDispose

        /// <summary>
        /// Implementation of the IDispose pattern
        /// To dispose of the managed and un-managed resources
        /// 
        /// NOTE: should be called with true to release both the resources
        /// </summary>
        public void Dispose()
        {

            this.Dispose(true);
            GC.SuppressFinalize(this);
        }



        /// <param name="disposing">if true, the method has been called directly or indirectly by                 
        ///   a user's code. Managed and unmanaged resources can be disposed.                
        ///  If disposing equals false, the method has been called by the runtime from inside
        ///  the finalizer and you should not reference other objects.Only unmanaged resources can be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            /// <summary>
            /// If disposing equals true, dispose all managed  and unmanaged resources.
            /// </summary>
            if (disposing)
            {
                // Disconnect runs first so the worker stops taking requests before the queue is
                // cleared and the channel is disposed below.
                Disconnect();

                ClearRequestQueue();

                // FDAConfiguration is DeviceConfiguration cast to FDADeviceConfiguration, so for
                // an FDA configuration both of these blocks act on the same object.
                if (FDAConfiguration != null)
                {
                    FDAConfiguration.Dispose();
                }

                if (DeviceConfiguration != null)
                {
                    DeviceConfiguration.Dispose();
                    DeviceConfiguration = null;
                }

                if (_Tasks != null)
                {
                    _Tasks.Clear();
                    _Tasks = null;
                }


                if (DeviceDefinition != null)
                {
                    DeviceDefinition.Dispose();
                    DeviceDefinition = null;
                }

                if (DataSourceDefinition != null)
                {
                    DataSourceDefinition.Dispose();
                    DataSourceDefinition = null;
                }

                // The channel is disposed after it has been released in Disconnect and after the
                // queue has been emptied.
                if (_Channel != null)
                {
                    _Channel.Dispose();
                    _Channel = null;
                }

                if (ConnectionProperties != null)
                {
                    ConnectionProperties.Dispose();
                    ConnectionProperties = null;
                }
            }
        }

        /// <summary>
        /// To clear all the Requests in the Queue
        /// 
        /// Queue asyncRead/asyncWrite operations
        /// </summary>
        private void ClearRequestQueue()
        {
            var requests = GetRequests();
            if (requests == null)
                return;

            foreach (var request in requests)
            {
                // Only entries whose handle was recorded by AddRequest can be deleted. An entry
                // without a handle would stay in the heap.
                if (request != null && request.Handle != null)
                {
                    DeleteRequest(request.Handle);
                }
            }
            requests.Clear();
        }

        /// <summary>
        /// To get the variable definition from variable sectionof the configuration xml
        /// 
        /// Work flow:
        /// Make sure name is valid
        /// Check FDA configuration is available or not
        /// Get the Variable section from FDA configuration
        /// Make sure the section is not null
        /// Get variable defintion for the given variableName 
        /// 
        /// return variabledefinition.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected VariableDefinition GetVariableDefinition(string name)
        {
            // An empty or null name is rejected before any lookup.
            Guard.StringNotNullOrEmpty(name, "name");

            if (FDAConfiguration == null)
            {
                _Log.Error("DeviceBase :: GetVariableDefinition : Failed to get variable definition, FDADeviceConfiguration is null");
                return null;
            }

            // Variable definitions are looked up in the section named "variableSection". A
            // configuration without that section makes every variable non-cacheable.
            Section variableSection = FDAConfiguration.GetSection("variableSection");

            if (variableSection == null)
            {
                _Log.Error(string.Format("DeviceBase :: GetVariableDefinition : Failed to get variable definition for variable {0}, dataItemSection is null or not in xml", name));
                return null;
            }
            IConfigurationElement configElem = variableSection.GetElement(name);

            // An element with this name that is not a VariableDefinition is treated the same as a
            // missing one. An error is logged and null is returned.
            if (configElem == null || !(configElem is VariableDefinition))
            {
                _Log.Error(string.Format("DeviceBase :: GetVariableDefinition : Failed to get variable definition for variable {0}, failed to create Configuration element", name));
                return null;
            }

            return configElem as VariableDefinition;
        }

        /// <summary>
        /// To get all the non-cached paramters from the itemCollection passed
        /// </summary>
        /// <param name="itemsToRead"></param>
        /// <returns></returns>
        protected ItemCollection GetNonCachedParameters(ItemCollection itemsToRead)
        {
            // Together with GetCachedParameters this splits the non-null items into two groups.
            // Each item lands in exactly one group: an item goes here if it has no definition, is
            // not cacheable, or has no fresh cache entry.
            ItemCollection nonCachedParameters = new ItemCollection();

            if (itemsToRead == null)
                return nonCachedParameters;

            // GetVariableDefinition is called for every item, so an item with a null or empty name
            // stops the split.
            foreach (Item item in itemsToRead)
            {
                if (item != null)
                {
                    /// <summary>
                    /// Check whether this parameter is cachable or not
                    /// </summary>                
                    VariableDefinition varDef = GetVariableDefinition(item.Name);

                    // Names that are unknown to the configuration are always read from the device.
                    if (varDef == null)
                    {
                        nonCachedParameters.Add(item);
                        continue;
                    }

                    if (!varDef.IsCacheable)
                    {
                        nonCachedParameters.Add(item);
                        continue;
                    }

                    // An item with no cache entry yet counts as expired, so its first read always
                    // goes to the device.
                    bool isExpired = IsCachedParameterExpired(item.Name);

                    if (isExpired)
                    {
                        nonCachedParameters.Add(item);
                    }
                }
            }
            return nonCachedParameters;
        }

        /// <summary>
        /// To get the cached parameters ItemCollection for the passed in itemCollection
        /// </summary>
        /// <param name="itemsToRead"></param>
        /// <returns></returns>
        protected ItemCollection GetCachedParameters(ItemCollection itemsToRead)
        {
            ItemCollection cachedParameters = new ItemCollection();
            if (itemsToRead == null)
                return cachedParameters;

            foreach (Item item in itemsToRead)
            {
                if (item != null)
                {
                    /// <summary>
                    /// Check whether this parameter is cachable or not
                    /// </summary>                
                    VariableDefinition varDef = GetVariableDefinition(item.Name);


                    // Only cacheable variables whose entry exists and has not expired are served
                    // from the cache.
                    if (varDef != null && varDef.IsCacheable)
                    {

                        bool isExpired = IsCachedParameterExpired(item.Name);

                        /// <summary>
                        /// if We have data for this parameter avaible in Cache and 
                        /// its not expired then we don't need to read this paramter from device
                        /// </summary>
                        if (!isExpired)
                        {
                            cachedParameters.Add(item);
                        }

                    }
                }

            }

            return cachedParameters;
        }

        /// <summary>
        /// To get CachedParamter object using its name
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        private ICachedParameter GetCacheParameter(string parameterName)
        {
            ICachedParameter cachedParameter = null;

            if (_CacheMap == null)
                return cachedParameter;

            // A name with no entry yields null, and callers treat that as expired or as having no
            // data.
            if (!_CacheMap.Contains(parameterName))
            {
                return cachedParameter;
            }

            cachedParameter = _CacheMap[parameterName];
            return cachedParameter;

        }

        /// <summary>
        /// To find if a particular cached paramter is expired or not
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        private bool IsCachedParameterExpired(string parameterName)
        {
            // The default is true, so a missing cache entry means "read from the device".
            bool isExpired = true;

            ICachedParameter cachedParameter = GetCacheParameter(parameterName);

            if (cachedParameter != null)
            {
                /// <summary>
                /// Update is called case by case basis for each paramter by the caller
                /// </summary>
                isExpired = cachedParameter.IsExpired;
            }

            return isExpired;
        }

        /// <summary>
        /// To get an object with cached value for a particular parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        protected object GetCachedParameterData(string parameterName)
        {
            // A null result can mean either that there is no entry or that the cached value itself
            // is null. IsCachedParameterExpired is what tells these apart.
            object data = null;

            ICachedParameter cachedParameter = GetCacheParameter(parameterName);

            if (cachedParameter != null)
            {
                data = cachedParameter.Value;
            }

            return data;
        }

        /// <summary>
        /// To add new parameter value to cache map for a particular paramter
        /// 
        /// Work flow:
        /// Get CacheParamater Object
        /// If its doesn't exist we need to create a new one
        ///   -Get the VariableDefinition
        ///   -Check whether this variable is cacheable or not
        ///   - if its cacheable then create a new CachedParamter class object
        ///   - add it to the collection
        /// if it exist:
        ///  - just update its value and set cachedtime to current time
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="value"></param>
        protected void SetCachedParameterData(string parameterName, object value)
        {

            /// <summary>
            /// Get CacheParamater Object
            /// </summary>
            ICachedParameter cachedParameter = GetCacheParameter(parameterName);

            // Entries are created only for variables the configuration marks as cacheable. Values
            // for any other name are discarded silently.
            if (cachedParameter == null)
            {
                VariableDefinition varDef = GetVariableDefinition(parameterName);
                if (varDef == null || !varDef.IsCacheable)
                {
                    return;
                }
                cachedParameter = new CachedParameter(varDef);
                _CacheMap.Add(cachedParameter);
            }

            // An existing entry is updated without checking its definition again. The new value
            // replaces the old one and the entry is refreshed.
            cachedParameter.Update(value);

        }

        /// <summary>
        /// Update the cache paramter value for passed in paramter collection
        /// </summary>
        /// <param name="itemsToWrite"></param>
        protected void UpdataCacheParameterValues(ItemValueCollection itemsToWrite)
        {
            // itemsToWrite must not be null. Null items inside it are skipped.
            foreach (ItemValue item in itemsToWrite)
            {
                if (item != null)
                {
                    SetCachedParameterData(item.Name, item.Value);
                }
            }
        }

        /// <summary>
        /// Expire all the cached parameters in the cacheMap
        /// Called typically when there is an issue in communication with the device
        /// 
        /// Note: Cache map values won't be cleared but IsCached flag will be set to false
        /// So always call IsValid method of ICachedPArameter interface to check whether cached parameter
        /// is valid or not
        /// </summary>
        public void ExpireAllCachedData()
        {
            // Entries are invalidated but not removed, so later reads see them as expired until
            // SetCachedParameterData stores a new value.
            if (_CacheMap != null)
            {
                (from CM in _CacheMap
                 select CM).ToList().ForEach(CM =>
                 {
                     CM.InValidate();
                 });
            }
        }

        /// <summary>
        /// Expire only a selected input cached parameters
        /// </summary>
        /// <param name="parameters"></param>
        public void ExpireCachedData(string[] parameters)
        {
            if (parameters == null)
                return;

            foreach (string parameter in parameters)
            {
                if (String.IsNullOrEmpty(parameter))
                    continue;

                // Names are matched exactly. A name that has no cache entry is ignored.
                ICachedParameter paramData = (from C in _CacheMap
                                              where C.Name == parameter
                                              select C).FirstOrDefault<ICachedParameter>();

                if (paramData != null)
                {
                    paramData.InValidate();
                }
            }
        }


        #endregion

    }




}
