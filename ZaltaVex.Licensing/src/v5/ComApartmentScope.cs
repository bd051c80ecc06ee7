/*
 * Provides a disposable scope and a helper for STA threads. When we.bya is true, the scope passes
 * the handle field to we.byb on construction and to we.byf on Dispose. The helper runs a delegate
 * on a new STA thread and blocks until it ends.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
    internal class ComApartmentScope : IDisposable
    {
        internal IntPtr handle;

        public ComApartmentScope()
        {
            handle = IntPtr.Zero;

            if (we.bya)
                Enter();
        }

        public void Dispose()
        {
            if (we.bya)
                Leave();
        }

        private void Enter()
        {
            we.byb(ref handle);
		}

        private void Leave()
        {
            we.byf(handle);
        }

        public static void RunOnStaThread(MethodInvoker action)
        {
            Exception failure = null;
            System.Threading.Thread thread = new System.Threading.Thread(delegate()
            {
                try
                {
                    action();
                }
                catch (Exception x)
                {
                    // The exception is stored and rethrown on the caller's thread after Join.
                    // Rethrowing it with throw resets its stack trace.
                    failure = x;
                }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (null != failure)
                throw failure;

        }
    }
}
