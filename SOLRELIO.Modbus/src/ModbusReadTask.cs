/*
 * Reads a fixed set of Modbus variables on a background thread until stopped, keeping only the
 * last values. Start builds the item list from the children of this task's definition and starts
 * the loop. Stop sets a flag and waits for the thread to end. GetData returns the newest result.
 */
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// A task of the taskSection: reads the variables named by the children of its definition
    /// again and again until it is closed. GetData gives the values of the last read.
    /// </summary>
    public class ModbusReadTask : SOLRELIOTask
    {
        /// <summary>
        /// Pause between two reads, in milliseconds.
        /// </summary>
        private const int ReadInterval = 100;

        private readonly IModbusDataSource _DataSource;

        /// <summary>
        /// Volatile so that the reading thread sees the flag Stop sets.
        /// </summary>
        private volatile bool _Stopping;

        private Thread _Thread;

        /// <summary>
        /// Replaced whole after each read, and null until the first read ends.
        /// </summary>
        private ItemValueResultCollection _Values;

        public ModbusReadTask(string taskName, IModbusDataSource dataSource)
            : base(taskName)
        {
            _DataSource = dataSource;
            _Status = SOLRELIOTaskStatus.Pending;
        }

        public override bool Start()
        {
            base.Start();
            var itemsToRead = new ItemCollection();
            foreach (IConfigurationElement variable in _DataSource.ModbusConfiguration.GetTaskDefinition(Name).Children)
                itemsToRead.Add(new Item(variable.Name));

            _Stopping = false;
            _Status = SOLRELIOTaskStatus.InProgress;
            // A background thread does not keep the process running if Stop is never called.
            _Thread = new Thread(() => ReadUntilStopped(itemsToRead)) { IsBackground = true, Name = "ModbusReadTask " + Name };
            _Thread.Start();
            return true;
        }

        private void ReadUntilStopped(ItemCollection itemsToRead)
        {
            while (!_Stopping)
            {
                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnosticInfos;
                // The status and diagnostics are not kept, so values from a failed read also
                // replace the last ones.
                _DataSource.Read(new OperationContext(), itemsToRead, out values, out diagnosticInfos);
                _Values = values;
                Thread.Sleep(ReadInterval);
            }
        }

        public override bool Stop()
        {
            _Stopping = true;
            // Join may wait for one read in progress plus up to 100 ms of sleep.
            if (_Thread != null)
                _Thread.Join();
            return base.Stop();
        }

        public override object GetData()
        {
            return _Values;
        }

        public override SOLRELIOTaskStatus GetTaskStatus()
        {
            return _Status;
        }
    }
}
