/*
 * Runs a subclass's Execute on a background STA thread and sets a manual-reset event when it ends,
 * which StartAndWait blocks on. A failed Execute is retried once after a one-second pause unless
 * RethrowOnFailure is set. If that retry also fails, the first exception is shown.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
    internal abstract class BackgroundTask
    {
        internal bool rethrowOnFailure;
        internal ManualResetEvent done = new ManualResetEvent(false);

        protected BackgroundTask()
        {
        }

        public void Start()
        {
            System.Threading.Thread thread = new System.Threading.Thread(ThreadMain);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Name = this.ToString();
            thread.Start();
        }

        public void StartAndWait()
        {
            Start();
            done.WaitOne();
        }

        private void ThreadMain()
        {
            try
            {
                try
                {
                    Execute();
                }
                catch (Exception c)
                {
                    // With rethrow set, the exception leaves the thread's entry method, after the
                    // finally below has set the event.
                    if (rethrowOnFailure)
                        throw;
                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                        Execute();
                    }
                    catch
                    {
                        MessageBoxEx.ShowException(c);
                    }
                }
            }
            finally
            {
                // The event is set in finally so that waiters also wake on failure. It is never
                // reset, so a later StartAndWait on the same instance does not wait.
                done.Set();
            }
        }

        protected abstract void Execute();

        public bool RethrowOnFailure
        {
            set { rethrowOnFailure = value; }
            get { return rethrowOnFailure; }
        }
    }
}
