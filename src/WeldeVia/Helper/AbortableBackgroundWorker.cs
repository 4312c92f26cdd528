using System.ComponentModel;
using System.Threading;

namespace WeldeVia.Helper
{
    /// <summary>
    /// This worker can abort the thread executing BackgroundWorker.DoWork() simply by calling its Abort() method.
    /// </summary>
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// Non-null only while DoWork is running on this worker.
        /// </summary>
        private Thread workerThread;

        public bool IsAbort { get; private set; }

        public void Abort()
        {
            // Calling Abort outside DoWork does nothing and leaves IsAbort false.
            if (this.workerThread != null)
            {
                // Set before the abort, so IsAbort is already true by the time the worker reports
                // its result.
                IsAbort = true;
                this.workerThread.Abort();
                this.workerThread = null;
            }

            
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Captures the pool thread that runs DoWork, which is the thread Abort targets.
            this.workerThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                // With the abort reset, RunWorkerCompleted then reports Cancelled instead of an
                // error.
                e.Cancel = true; //We must set Cancel property to true!
                Thread.ResetAbort(); //Prevents ThreadAbortException propagation
            }
            finally
            {
                // Cleared even on normal completion, so a later Abort cannot hit the pool thread
                // after it moves on to other work.
                this.workerThread = null;
            }
        }
    }
}
