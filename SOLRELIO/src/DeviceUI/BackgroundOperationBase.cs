/*
 * Runs an operation's work on a BackgroundWorker: Execute builds a fresh worker with progress and
 * cancellation enabled, wires it to three virtual handlers that subclasses override, starts it and
 * returns true at once, before the work has run.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.ComponentModel;
namespace SOLRELIO.DeviceUI
{
    public class BackgroundOperationBase : OperationBase
    {
        protected BackgroundWorker _Worker;

        public BackgroundOperationBase(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Declared virtual rather than override, so this hides OperationBase.Execute, and a call
        /// through an OperationBase reference runs the base version. Each call replaces _Worker
        /// without stopping the one it held.
        /// </summary>
        public virtual bool Execute()
        {
            _Worker = new BackgroundWorker();
            _Worker.WorkerReportsProgress = true;
            _Worker.WorkerSupportsCancellation = true;

            _Worker.ProgressChanged += new ProgressChangedEventHandler(_Worker_ProgressChanged);
            _Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted);
            _Worker.DoWork += new DoWorkEventHandler(_Worker_DoWork);


            _Worker.RunWorkerAsync();

            return true;

        }
        /// <summary>
        /// Runs on a thread-pool thread; the two other handlers are raised through the
        /// synchronization context current when RunWorkerAsync was called.
        /// </summary>
        protected virtual void _Worker_DoWork(object sender, DoWorkEventArgs e)
        {
        }
        protected virtual void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        protected virtual void _Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
    }
}
