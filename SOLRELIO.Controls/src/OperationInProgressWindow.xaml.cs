/*
 * A progress window driven by a BackgroundWorker: once AttachWorker runs, progress reports update
 * the bar and status text, and completion closes the window with AutoClose set. BackgroundWorker
 * raises these events on the synchronization context that started the worker, so the handlers use
 * UI elements directly.
 */
namespace SOLRELIO.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OperationInProgressWindow.xaml
    /// </summary>
    public partial class OperationInProgressWindow : Window
    {
        public bool AutoClose = false;
        private BackgroundWorker _Worker;

        public OperationInProgressWindow()
        {
            InitializeComponent();
        }

        public void AttachWorker(BackgroundWorker worker)
        {
            this._Worker = worker;
            this._Worker.ProgressChanged += this.ProgressChanged;
            this._Worker.RunWorkerCompleted += this.WorkerCompleted;
        }

        void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Set before Close, so AutoClose is already true while the window's closing events
                // run.
                AutoClose = true;
                this.Close();
            }
            catch (System.Exception ex)
            {
                Log.Error("progress windows error",ex);
            }
            
        }

        public void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                this.Progress.Value = e.ProgressPercentage;
                // Only string UserState values are shown; any other payload leaves the status text
                // as it was.
                if (e.UserState != null && e.UserState is string)
                {
                    this.Status.Text = e.UserState as string;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("Error while print", ex);
            }

           

        }
    }
}
